/*
 * Parses Excel-style reference strings into file, workbook, worksheet and range parts, with the
 * start row, start column and size of cell ranges. FromString applies three regexes in turn, each
 * to what the previous one left: the bracketed workbook, then the sheet before "!", then the range
 * itself. IsName and IsListObject are worked out from Range and Worksheet unless a value was
 * assigned.
 */
using System;
using System.Text.RegularExpressions;

namespace Common
{
  public class Address : IEquatable<Address>
  {
    private bool? _isName;
    private bool? _isListObject;

    private static readonly Regex _fileRegex    = new Regex(@"=?'?([^\[]+)?\[([^\]]+)\](.*)", RegexOptions.Compiled);
    private static readonly Regex _sheetRegex   = new Regex(@"=?'?([^!]+)!(.*)", RegexOptions.Compiled);
    /// <summary>
    /// Matches whole rows (3 or 3:5), whole columns (A or A:C) or cells (A1 or $A$1:$C$4), with
    /// optional leading = and $ signs and letters in any case.
    /// </summary>
    private static readonly Regex _rangeRegex   = new Regex(@"^=?(?:\$?(?<row_start>\d+)(?::\$?(?<row_end>\d+))?$|\$?(?<col_start>[A-Z]{1,3})(?::\$?(?<col_end>[A-Z]{1,3}))?$|\$?(?<cell_col_start>[A-Z]{1,3})\$?(?<cell_row_start>\d+)(?::\$?(?<cell_col_end>[A-Z]{1,3})\$?(?<cell_row_end>\d+))?)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex _nameRegex    = new Regex(@"^[A-Z_][A-Z0-9_.]{0,254}$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    public string File { get; set; }
    public string Workbook { get; set; }
    public string Worksheet { get; set; }
    public string Range { get; set; }
    public int BeginRowNumber { get; set; }
    public int RowsCount { get; set; }
    public string BeginColName { get; set; }
    public int ColumnsCount { get; set; }

    public bool IsName
    {
      // An assigned value wins; otherwise "Sales_2" counts as a name, while "A1" also fits the
      // name pattern but matches the range regex first, so it does not.
      get => _isName ?? (Range.Is() && !_rangeRegex.IsMatch(Range) && _nameRegex.IsMatch(Range));
      set => _isName = value;
    }

    public bool IsListObject
    {
      get => _isListObject ?? (IsName && Worksheet.Is());
      set => _isListObject = value;
    }

    public bool IsValid => Range.Is() && (_rangeRegex.IsMatch(Range) || IsName);

    public static Address FromString(string stringAddress)
    {
      var result = new Address();

      if (stringAddress.IsNone())
        return result;

      // Without a bracketed part the match fails and Workbook and File come out empty; for
      // '[Book.xlsx]Sheet1'!A1:C4, Workbook is Book.xlsx and "Sheet1'!A1:C4" goes on to the sheet
      // regex.
      var fileMatch = _fileRegex.Match(stringAddress);
      result.Workbook = fileMatch.Groups[2].Value;
      result.File = fileMatch.Groups[1].Value + result.Workbook;

      var sheetMatch = _sheetRegex.Match(fileMatch.Success ? fileMatch.Groups[3].Value : stringAddress);
      // Quotes are stripped, so Sheet1' from the example becomes Sheet1.
      result.Worksheet = sheetMatch.Groups[1].Value.Replace("'", "");

      var rangeMatch = _rangeRegex.Match(sheetMatch.Success ? sheetMatch.Groups[2].Value : stringAddress);
      if (rangeMatch.Groups["col_start"].Success)
        result.BeginColName = rangeMatch.Groups["col_start"].Value;
      if (rangeMatch.Groups["row_start"].Success)
        result.BeginRowNumber = BaseParamsParser.Parse<int>(rangeMatch.Groups["row_start"].Value, 0);
      if (rangeMatch.Groups["cell_col_start"].Success)
        result.BeginColName = rangeMatch.Groups["cell_col_start"].Value;
      if (rangeMatch.Groups["cell_row_start"].Success)
        result.BeginRowNumber = BaseParamsParser.Parse<int>(rangeMatch.Groups["cell_row_start"].Value, 0);

      // Counts come only from a cell range with an end; A1:C4 gives RowsCount 4 - 1 + 1 = 4, while
      // single cells and row or column forms leave both counts at 1.
      result.ColumnsCount = rangeMatch.Groups["cell_col_end"].Success ? ExcelReferenceExtensions.AnyToDecimal(rangeMatch.Groups["cell_col_end"].Value, 0) - ExcelReferenceExtensions.AnyToDecimal(result.BeginColName, 0) + 1 : 1;
      result.RowsCount = rangeMatch.Groups["cell_row_end"].Success ? BaseParamsParser.Parse<int>(rangeMatch.Groups["cell_row_end"].Value, 0) - result.BeginRowNumber + 1 : 1;

      result.Range = rangeMatch.Value.Replace("=", String.Empty);
      // When the range regex fails, as for a defined name, Range keeps the raw text after "!" or
      // the whole input without "=", so IsName can still judge it.
      if (!rangeMatch.Success && stringAddress.Is())
      {
        if (sheetMatch.Success)
          result.Range = sheetMatch.Groups[2].Value;
        else
          result.Range = stringAddress.Replace("=", String.Empty);
      }

      return result;
    }

    public bool Equals(Address other)
    {
      // Workbook and File are ignored; Range and Worksheet compare case-insensitively, with null
      // treated as empty.
      return other != null &&
             EqualsWithNullOrEmpty(Range, other.Range) &&
             EqualsWithNullOrEmpty(Worksheet, other.Worksheet);
    }

    public override string ToString()
    {
      var result = "";
      if (!Workbook.IsNone())
        result += "[" + Workbook + "]";
      if (!Worksheet.IsNone())
        result += "'" + Worksheet + "'!";
      result += Range;

      return result;
    }

    private static bool EqualsWithNullOrEmpty(string s1, string s2)
    {
      s1 = s1 ?? string.Empty;
      s2 = s2 ?? string.Empty;

      return string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase);
    }
  }
}
