/*
 * Opens the log viewer form without blocking Excel.
 */
using Autofac;
using RennoTra.Forms;
using RennoTra.UI;
using NetOffice.ExcelApi;
using ILoggerForm = RennoTra.Forms.ILoggerForm;

namespace RennoTra.Commands.HelpHandler
{
    internal class LogWindow : BaseNonmodalSystemCommand
    {
        private readonly IEfirAddin _efirAddin;

        public LogWindow(IEfirAddin efirAddin)
        {
            _efirAddin = efirAddin;
        }

        public override void ShowForm(Worksheet worksheet)
        {
            var loggerForm = Container.Resolve<ILoggerForm>();
            // A form with the same type and caption that is already loaded stops a second copy
            // from opening.
            if (FormsController.IsFormLoaded(loggerForm.GetType(), loggerForm.Text))
                return;
            // The form gets the add-in's cache-clearing method as a delegate, so it can clear
            // caches itself.
            loggerForm.ClearCache = _efirAddin.ClearCaches;
            loggerForm.ShowForm(worksheet.Application.Hwnd);
        }
    }
}
