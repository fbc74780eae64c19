/*
 * COM-visible contract for checking repo deal limits. CheckRepoLimits takes one file name, while
 * FullCheckRepoLimits takes filenames as an object so a caller can pass several; both also need a
 * date and a portfolio.
 */
using System.Runtime.InteropServices;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("E686592D-11FC-45BA-9FF4-BF72A9D26648")]
    public interface IImportCft
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        [System.ComponentModel.Description("Проверяет лимиты по сделкам РЕПО")]
        void CheckRepoLimits(string filename, System.DateTime date, object portfolio);

        [System.ComponentModel.Description("Проверяет лимиты по сделкам РЕПО")]
        void FullCheckRepoLimits(object filenames, System.DateTime date, object portfolio);
    }
}
