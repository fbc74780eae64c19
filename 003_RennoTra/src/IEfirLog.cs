/*
 * Writes messages over COM at three levels, Information, Warning and Error, with one single-string
 * method per level and no return value.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using RennoTra.Common;
 
namespace RennoTra
{
    [ComVisible(true), Guid("81B68A2C-E9BC-43F0-B685-C7DAC586EDB4")]
    public interface IEfirLog
    {
        [Description("Записывает сообщение уровня Information")]
        void WriteInfo(string message);

        [Description("Записывает сообщение уровня Warning")]
        void WriteWarning(string message);

        [Description("Записывает сообщение уровня Error")]
        void WriteError(string message);
    }
}
