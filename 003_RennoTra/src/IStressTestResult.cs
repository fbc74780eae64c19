/*
 * COM-visible stress test result, split into three read-only tables: revaluation, PFI revaluation
 * and totals.
 */
using System.Runtime.InteropServices;
using RennoTra.Common;

namespace RennoTra
{
    [Guid("9E32DBCF-DFCC-4F94-9F1A-E689D8D08097")]
    [ComVisible(true)]
    public interface IStressTestResult
    {
        ITableResult Revaluation { get; }
        ITableResult PfiRevaluation { get; }
        ITableResult Totals { get; }
    }
}
