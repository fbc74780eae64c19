/*
 * Holds three tables from a stress-test calculation for COM clients; the setters are internal, so
 * only code in this assembly fills them.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;

namespace RennoTra
{
    [Description("Результат расчета стресс-теста")]
    [Guid("7F9B69E9-73A6-4366-AAB7-D8999D20CE30")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class StressTestResult: IStressTestResult
    {
        public ITableResult Revaluation { get; internal set; }

       public ITableResult PfiRevaluation { get; internal set; }

       public ITableResult Totals { get; internal set; }
    }
}
