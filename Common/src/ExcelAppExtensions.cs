/*
 * Provides helpers for reaching the running Excel through NetOffice wrappers and for common
 * workbook and sheet lookups. GetExcel wraps the ExcelDna application object and waits through
 * SystemExtensions.ComServerAwaiter. Each App* helper creates a wrapper, reads one property and
 * disposes it. Several lookup helpers catch exceptions and return null, false or a default instead
 * of throwing.
 */
using System;
using System.Linq;
using System.Reflection;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;

namespace Common
{
    public static class ExcelAppExtensions
    {

        public static Application GetExcel()
        {
            return SystemExtensions.ComServerAwaiter(() => new Application(null, ExcelDnaUtil.Application));
        }

        // ReSharper disable once UnusedMember.Global
        public static Application GetExcel(this IRibbonControl control)
        {
            // The ribbon context is read dynamically. A null context yields null instead of a
            // wrapper.
            dynamic ctx = control.Context;

            if (ctx != null)
            {
                return new Application(null, ctx.Application);
            }

            return null;
        }

        public static Workbook CastToWorkbook(this Application app, object workbook)
        {
            // A null or Missing argument falls back to the active workbook. An existing Workbook
            // wrapper is returned as it is, and any other object is wrapped as a Workbook.
            return (workbook == null || workbook is Missing)
                   ? app.ActiveWorkbook 
                   : (workbook as Workbook ?? new Workbook(null, workbook));
        }

        public static Worksheet GetWorksheet(this Application app, ref string destinationCell)
        {
            try
            {
                string sheetName = null;

                // destinationCell is rewritten in place. An empty value becomes "A1", and a sheet
                // prefix is split off with its single quotes trimmed. For example, "'Data 1'!B3"
                // gives sheet "Data 1" and leaves "B3".
                if (string.IsNullOrEmpty(destinationCell)) destinationCell = "A1";
                if (destinationCell.Contains("!"))
                {
                    var indexOf = destinationCell.IndexOf('!');
                    sheetName = destinationCell.Substring(0, indexOf).Trim(new char[] { '\'' });
                    destinationCell = destinationCell.Substring(indexOf + 1);
                }
                // Without a sheet name the active sheet is used. An unknown sheet or any other
                // failure falls into the catch and returns null.
                if (string.IsNullOrEmpty(sheetName))
                {
                    return (Worksheet)app.ActiveSheet;
                }
                else
                {
                    return (Worksheet)app.Worksheets[sheetName];
                }
            }
            catch(Exception)
            {
                return null;
            }
        }

        public static Workbook OpenWorkbook(this Application app, string fileName, out string errMessage)
        {
            errMessage = null;
            try
            {
                // Opens the workbook with UpdateLinks false and ReadOnly true. On failure, the
                // exception message goes to errMessage and null is returned.
                return app.Workbooks.Open(fileName, false, true);
            }
            catch (Exception e)
            {
                errMessage = e.Message;
                return null;
            }
        }
        
        public static T RunFunction<T>(this Application app, Func<WorksheetFunction, object> func, T defaultVal = default)
        {
            try
            {
                // BaseParamsParser.Parse converts the function's result using the same default.
                // Any exception, including one from the function itself, yields defaultVal.
                return BaseParamsParser.Parse(func(app.WorksheetFunction), defaultVal);
            }
            catch (Exception)
            {
                return defaultVal;
            }
        }

        public static Worksheet GetActiveSheet(this Application app)
        {
            return SystemExtensions.ComServerAwaiter(() => app.ActiveSheet as Worksheet);
        }

        public static Workbook GetActiveWorkbook(this Application app)
        {
            try
            {
                return app.ActiveWorkbook;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string AddinLocation => PathHelper.GetRootDir();

        public static int ExcelHwnd()
        {
            // Each of these helpers opens a fresh wrapper and disposes it once the property has
            // been read.
            using (var app = GetExcel())
                return app.Hwnd;
        }

        public static bool AppDisplayAlerts()
        {
            using (var app = GetExcel())
                return app.DisplayAlerts;
        }

        public static bool AppHasActiveBook()
        {
            using (var app = GetExcel())
                return app.ActiveWorkbook != null;
        }

        public static bool AppHasActiveSheet()
        {
            // Unlike AppHasActiveBook, any failure here is reported as false.
            try
            {
                using (var app = GetExcel())
                    return app.ActiveSheet != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
