/*
 * COM-visible contract for CFT export: both methods take a target file name and return nothing, so
 * their output is the written file.
 */
using System.Runtime.InteropServices;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("547F4A43-9279-4BAE-A999-E9367C500312")]
    public interface IExportCft
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        [System.ComponentModel.Description("Exports calculation results to text file for CFT")]
        void ExportResultCft(string filename);

        [System.ComponentModel.Description("Exports portfolio to CSV file for CFT")]
        void ExportPortfolioCft(string filename);
    }
}
