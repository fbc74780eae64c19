/*
 * Contract for types that hold a settable NetOffice Excel Worksheet reference.
 */
using NetOffice.ExcelApi;

namespace RennoTra.UI
{
    interface IWorksheet
    {
        Worksheet Worksheet { get; set; }
    }
}
