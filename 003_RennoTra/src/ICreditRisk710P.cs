/*
 * A read-only COM view of a credit-risk result: a single RiskValue plus a Groups table.
 */
using System;
using System.Runtime.InteropServices;
using RennoTra.Common;
 
namespace RennoTra
{
    [ComVisible(true), Guid("C64B8DD7-DA9E-4579-AACB-9C63B972A671")]
    public interface ICreditRisk710P
    {
        double RiskValue { get; }

        ITableResult Groups { get; }
    }
}
