/*
 * Non-modal MSFO report settings form with a read-only report type and a fields dictionary
 * callback.
 */
namespace RennoTra.Forms
{
    public interface IMsfoReportSettingsForm : INonModalForm<Models.MSFOReportSettings>, IFieldsDictionary
    {
        Models.MSFOReportType ReportType { get; }
    }
}
