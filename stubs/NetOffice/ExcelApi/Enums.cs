// Stand-in for NetOffice.ExcelApi.Enums: the Excel enumerations the add-in uses, with Excel's values.
namespace NetOffice.ExcelApi.Enums
{
    /// <summary>
    /// Each enum here holds only some of the members of the matching enum in NetOffice, with the
    /// same values; NetOffice's enums also hold the rest, such as xlCellTypeBlanks, so a member the
    /// add-in starts to use must be added here.
    /// </summary>
    public enum XlAutoFillType { xlFillDefault = 0, xlFillCopy = 1 }
    public enum XlAutoFilterOperator { xlAnd = 1, xlOr = 2, xlTop10Items = 3, xlBottom10Items = 4, xlTop10Percent = 5, xlBottom10Percent = 6, xlFilterValues = 7 }
    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135, xlCalculationSemiautomatic = 2 }
    public enum XlCellType { xlCellTypeVisible = 12 }
    public enum XlColorIndex { xlColorIndexAutomatic = -4105, xlColorIndexNone = -4142 }
    public enum XlDeleteShiftDirection { xlShiftToLeft = -4159, xlShiftUp = -4162 }
    public enum XlInsertShiftDirection { xlShiftToRight = -4161, xlShiftDown = -4121 }
    public enum XlDirection { xlDown = -4121, xlToLeft = -4159, xlToRight = -4161, xlUp = -4162 }
    public enum XlErrorChecks { xlEvaluateToError = 1 }
    public enum XlFindLookIn { xlFormulas = -4123, xlValues = -4163 }
    public enum XlHAlign { xlHAlignGeneral = 1, xlHAlignCenter = -4108, xlHAlignLeft = -4131, xlHAlignRight = -4152 }
    public enum XlVAlign { xlVAlignBottom = -4107, xlVAlignCenter = -4108, xlVAlignTop = -4160 }
    public enum XlInsertFormatOrigin { xlFormatFromLeftOrAbove = 0, xlFormatFromRightOrBelow = 1 }
    public enum XlListObjectSourceType { xlSrcRange = 1 }
    public enum XlLookAt { xlWhole = 1, xlPart = 2 }
    public enum XlPattern { xlPatternNone = -4142, xlPatternSolid = 1 }
    public enum XlRgbColor { rgbOrange = 42495, rgbPowderBlue = 15130800, rgbYellow = 65535 }
    public enum XlSheetType { xlWorksheet = -4167 }
    public enum XlSortDataOption { xlSortNormal = 0, xlSortTextAsNumbers = 1 }
    public enum XlSortMethod { xlPinYin = 1, xlStroke = 2 }
    public enum XlSortOn { xlSortOnValues = 0 }
    public enum XlSortOrder { xlAscending = 1, xlDescending = 2 }
    public enum XlSortOrientation { xlSortRows = 2, xlSortColumns = 1 }
    public enum XlTableStyleElementType { xlWholeTable = 0, xlHeaderRow = 1, xlTotalRow = 2, xlFirstColumn = 3, xlLastColumn = 4, xlFirstRowStripe = 5, xlSecondRowStripe = 6 }
    public enum XlYesNoGuess { xlGuess = 0, xlYes = 1, xlNo = 2 }
    public enum XlLineStyle { xlContinuous = 1, xlLineStyleNone = -4142 }
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }
}
