/*
 * Holds shared constants: event-code sets for calendars, highlight colors for classificators and
 * categories, and Excel number format strings.
 */
using System.Drawing;

namespace RennoTra.Models;

public static class CalendarEvents
{
    /// <summary>
    /// The array references are readonly, but any caller can still overwrite their elements, and
    /// every later reader sees the change.
    /// </summary>
    public static readonly string[] CashFlowCalendar = { "MTY", "CPN", "CALL" };
    public static readonly string[] BondCalendar = { "CPN", "MTY", "CALL", "CONV" };
    public static readonly string[] ShareCalendar = { "DIV", "CONV" };
}

public static class ClassificationColors
{
    public static readonly Color ClassificatorsColor = Color.FromArgb(red: 0, green: 192, blue: 192);
    public static readonly Color CategoriesColor = Color.FromArgb(red: 192, green: 192, blue: 0);
}

/// <summary>
/// These are plain mutable static fields, not const or readonly, so assigning one changes the
/// format for every later reader.
/// </summary>
public static class ExcelNumberFormat
{
    public static string General = "General";
    public static string NumberZeroHidden = "#";
    public static string NumberShowZero = "0;#";
    public static string Financial = "_-* #,##0.00 _?_-;-* #,##0.00 _?_-;_-* \"-\"?? _?_-;_-@_-";
    /// <summary>
    /// Differs from Financial only in the third section, for zero values, which prints blanks
    /// instead of a dash.
    /// </summary>
    public static string FinancialZeroHidden = "_-* #,##0.00 _?_-;-* #,##0.00 _?_-;_-* ?? _?_-;_-@_-";
    public static string Text = "@";
    public static string Date = "dd.MM.yyyy;@";
    public static string DateTime = "dd.MM.yyyy HH:mm;@";
    public static string DateTimeWithSeconds = "dd.MM.yyyy HH:mm:ss;@";
}
