/*
 * Excel cell helpers: one writes a date with a month/day/year display format, the other writes a
 * centred, wrapped header.
 */
using RennoTra.Providers;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using System;

namespace RennoTra.Commands.UnloadingsHandler
{
    static class MarketActivityRangeExtensions
    {
        public static void SetDate(this Range cell, DateTime date)
        {
            cell.Value = date;
            // The format is set after the value and changes only how the date is displayed, not
            // the stored date.
            cell.NumberFormat = "m/d/yyyy";
        }
        public static void SetHeader(this Range cell, string header)
        {
            cell.Value = header;
            cell.HorizontalAlignment = NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignCenter;
            cell.VerticalAlignment = NetOffice.ExcelApi.Enums.XlVAlign.xlVAlignCenter;
            cell.WrapText = true;
        }
    }
}
