// Stand-in for Excel-DNA's XlCall: the C API calls the add-in makes, answered from the in-memory
// Excel. xlfCaller gives the cell being calculated (the host sets it when it calls a function).
using System;
using System.Linq;
using NetOffice.ExcelApi;

namespace ExcelDna.Integration
{
    public static class XlCall
    {
        public const int xlSpecial = 0x4000;
        public const int xlSheetNm = 5 | xlSpecial;
        public const int xlfCaller = 89;
        public const int xlfReftext = 146;
        public const int xlfTextref = 147;
        public const int xlfVolatile = 237;
        public const int xlfSheet = 487;

        public enum XlReturn
        {
            XlReturnSuccess = 0,
            XlReturnAbort = 1,
            XlReturnInvXlfn = 2,
            XlReturnInvCount = 4,
            XlReturnInvXloper = 8,
            XlReturnStackOvfl = 16,
            XlReturnFailed = 32,
            XlReturnUncalced = 64
        }

        [ThreadStatic] private static ExcelReference _caller;

        /// <summary>The cell whose formula is being calculated on this thread (null outside a calculation).</summary>
        internal static ExcelReference Caller { get => _caller; set => _caller = value; }

        public static object Excel(int xlFunction, params object[] parameters)
        {
            var ret = TryExcel(xlFunction, out var result, parameters);
            if (ret != XlReturn.XlReturnSuccess) throw new XlCallException(ret);
            return result;
        }

        public static XlReturn TryExcel(int xlFunction, out object result, params object[] parameters)
        {
            result = null;
            try
            {
                result = Call(xlFunction, parameters ?? new object[0]);
                return XlReturn.XlReturnSuccess;
            }
            catch (XlCallException e)
            {
                return e.xlReturn;
            }
            catch (Exception)
            {
                return XlReturn.XlReturnFailed;
            }
        }

        private static object Call(int xlFunction, object[] p)
        {
            ExcelReference Ref(int i) => i < p.Length && p[i] is ExcelReference r ? r : Caller ?? throw new XlCallException(XlReturn.XlReturnFailed);
            // A left-out or non-bool style argument counts as A1 style in this stub, whereas
            // Excel's REFTEXT and TEXTREF take an omitted one as R1C1 style.
            bool A1Style(int i) => i >= p.Length || !(p[i] is bool b) || b;
            switch (xlFunction)
            {
                case xlfCaller:
                    return Caller ?? throw new XlCallException(XlReturn.XlReturnFailed);
                case xlfVolatile:
                    return true;
                case xlSheetNm:
                {
                    var s = Host.Sheet(Ref(0).SheetId);
                    return "[" + s.Book.Name + "]" + s.Name;
                }
                case xlfSheet:
                {
                    var s = Host.Sheet(Ref(0).SheetId);
                    return (double)(s.Book.Sheets.IndexOf(s) + 1);
                }
                case xlfReftext:
                {
                    var r = Ref(0);
                    var s = Host.Sheet(r.SheetId);
                    var areas = r.InnerReferences.Select(a => A1Style(1)
                        ? Host.Range(s, a.RowFirst, a.ColumnFirst, a.RowLast, a.ColumnLast).Address
                        : $"R{a.RowFirst + 1}C{a.ColumnFirst + 1}" + (a.RowLast == a.RowFirst && a.ColumnLast == a.ColumnFirst ? "" : $":R{a.RowLast + 1}C{a.ColumnLast + 1}"));
                    return A1.SheetPrefix(s.Book.Name, s.Name) + string.Join(",", areas);
                }
                case xlfTextref:
                {
                    var text = p.Length > 0 ? p[0] as string : null;
                    if (text == null) return ExcelError.ExcelErrorValue;
                    if (!A1Style(1)) text = A1.FromR1C1(text, 1, 1);
                    var app = (Application)ExcelDnaUtil.Application;
                    var caller = Caller;
                    var range = app.ResolveAddress(text, caller != null ? Host.Sheet(caller.SheetId) : app.D.Active?.ActiveSheet);
                    return range == null ? (object)ExcelError.ExcelErrorRef : Host.Reference(range);
                }
                default:
                    // Every C API function other than the six above fails here with
                    // XlReturnInvXlfn, though Excel runs the rest of its functions.
                    throw new XlCallException(XlReturn.XlReturnInvXlfn);
            }
        }
    }

    public class XlCallException : Exception
    {
        public XlCall.XlReturn xlReturn;
        public XlCallException(XlCall.XlReturn xlReturn) : base("Excel call failed: " + xlReturn) { this.xlReturn = xlReturn; }
    }
}
