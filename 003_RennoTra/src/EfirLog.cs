/*
 * Exposes the add-in log to COM, forwarding each message to an IAddInLogger resolved once for the
 * class. The three methods differ only in the logger level they call.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Log;

namespace RennoTra
{
    [Guid("AB66A420-73D5-489D-8E32-021484DF2F26"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Description("Журнал надстройки")]
    public class EfirLog : IEfirLog
    {
        private static readonly IAddInLogger Logger = Container.Resolve<IAddInLogger>();

        [Description("Записывает сообщение уровня Information")]
        public void WriteError([Description("Текст сообщения")] string message)
        {
            // Every CRLF gets a space inserted before it, so "a\r\nb" is logged as "a \r\nb". A
            // null message throws from Replace.
            Logger.Error(message.Replace("\r\n", " \r\n"));
        }

        [Description("Записывает сообщение уровня Warning")]
        public void WriteInfo([Description("Текст сообщения")] string message)
        {
            Logger.Info(message.Replace("\r\n", " \r\n"));
        }

        [Description("Записывает сообщение уровня Error")]
        public void WriteWarning([Description("Текст сообщения")] string message)
        {
            Logger.Warn(message.Replace("\r\n", " \r\n"));
        }
    }
}
