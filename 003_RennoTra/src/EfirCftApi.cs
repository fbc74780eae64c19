/*
 * Exposes two COM-callable exports, calculation results to a text file and the portfolio to a CSV
 * file. Each call records a telemetry entry for the invoked method, then passes the file name
 * unchanged to the matching CftWriter routine.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using RennoTra.Helpers;

namespace RennoTra
{
    [Guid("05F7836F-4B75-4823-8E2B-77837D131F07"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Description("Exports calculation results to files")]
    public class EfirCftApi : BaseComApi, IExportCft
    {
        [Description("Exports calculation results to text file for CFT")]
        public void ExportResultCft([Description("Name of text file")] string filename)
        {
            // Telemetry is recorded before the export, so the call is logged even when the write
            // below throws.
            Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            CftWriter.ExportRiskResult(filename);
        }

        [Description("Exports portfolio to CSV file for CFT")]
        public void ExportPortfolioCft([Description("Name of text file")] string filename)
        {
            Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            CftWriter.ExportPortfolioCsv(filename);
        }
    }
}
