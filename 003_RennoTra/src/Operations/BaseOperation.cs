/*
 * Shared base for the Excel operations: it holds the IExcel, the logger and the target reference,
 * and lets a subclass's PerformOperation run either directly or queued as an Excel macro. On the
 * queued path any exception is caught and logged with the operation's type name and the
 * reference's A1 address, so it never escapes the macro.
 */
using Common;
using RennoTra.Log;
using System;
using ExcelDna.Integration;

namespace RennoTra.Operations
{
    public abstract class BaseOperation : IExcelOperation
    {
        protected readonly IExcel Excel;
        public IAddInLogger Logger { get; private set; }
        public ExcelReference Reference { get; private set; }

        protected BaseOperation(IExcel excel, IAddInLogger logger, ExcelReference reference)
        {
            Logger = logger;
            Excel = excel;
            Reference = reference;
        }

        public void PerformOperationAsMacro()
        {

            // QueueAsMacro defers the work until Excel can run macro commands, so this method
            // returns before the operation has run.
            ExcelAsyncUtil.QueueAsMacro(() =>
            {
                try
                {
                    PerformOperation();
                }
                catch (Exception e)
                {
                    Logger.ErrorException($"При выполнении операции {GetType().Name} ({(Excel as IExcelCaller).GetA1Address(Reference)}) произошла ошибка:", e);

                }
            });
        }

        public abstract void PerformOperation();
    }
}
