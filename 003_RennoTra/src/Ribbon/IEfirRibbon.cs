/*
 * Ribbon contract: leaving edit mode and inserting a named function in an Excel application passed
 * as object, plus ribbon labels keyed by string.
 */
using NetOffice.ExcelApi;
using System.Collections.Generic;

namespace RennoTra.Ribbon
{
    interface IEfirRibbon
    {
        void TurnOffEditMode(object excelApp);

        void InsertFunction(object excelApp, string functionName);

        Dictionary<string, string> RibbonLabels { get;}
    }
}
