/*
 * Extension methods that reshape and convert two-dimensional object arrays passed between Excel
 * and .NET code. Most conversions rewrite cells in place and return the same array: dates before
 * MinExcelDate become text, nulls become empty strings, longs become decimals, and long or
 * formula-like strings are adjusted for worksheet cells. Others build new arrays: transposing,
 * mapping rows onto model objects, padding a result with #N/A to the size of the caller's range,
 * and dropping rows that are all null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common;
using ExcelDna.Integration;

namespace Common
{
  public static class ArrayExtensions
  {
    private static readonly DateTime MinExcelDate = new DateTime(1899, 12, 30);

    public static object[,] ConvertDates(this object[,] data, string format = "dd.MM.yyyy")
    {
      // Walks the array's own bounds, so arrays that are not zero-based work too.
      for (var i = data.GetLowerBound(0); i <= data.GetUpperBound(0); i++)
      {
        for (var j = data.GetLowerBound(1); j <= data.GetUpperBound(1); j++)
        {
          if (data[i, j] is DateTime dt)
          {
            // Earlier dates become text in the given format; later ones stay DateTime.
            data[i, j] = dt < MinExcelDate ? dt.ToString(format) : (object)dt;
          }
          else if (data[i, j] == null || data[i, j] == DBNull.Value)
          {
            data[i, j] = "";
          }
        }
      }

      return data;
    }

    public static object[] GetVb6CompatibleArray(this object[] array)
    {
      if (array == null)
        return array;

      for (var i = 0; i < array.GetLength(0); i++)
        array[i] = ToVb6CompatibleNumberAndDate(array[i]);

      return array;
    }

    public static object[,] GetVb6CompatibleArray(this object[,] array)
    {
      if (array == null)
        return array;

      for (var i = 0; i < array.GetLength(0); i++)
        for (var j = 0; j < array.GetLength(1); j++)
          array[i, j] = ToVb6CompatibleNumberAndDate(array[i, j]);

      return array;
    }

    const int CELL_TEXT_MAX_LEN = 32767;

    /// <summary>
    /// Приводит массив в совместимый с паковкой в диапазон вид
    /// </summary>
    /// <param name="array">Исходный массив</param>
    /// <param name="ignoreArrayCompatibility">Если true, никаких действий не выполняется</param>
    public static object[,] GetWorksheetCompatibleArray(this object[,] array, bool ignoreArrayCompatibility = false)
    {
      // Loops run from zero, so the array is expected to be zero-based.
      if (array == null || ignoreArrayCompatibility)
        return array;

      for (var i = 0; i < array.GetLength(0); i++)
      {
        for (var j = 0; j < array.GetLength(1); j++)
        {
          if (array[i, j] is DateTime dt && dt < MinExcelDate)
          {
            array[i, j] = dt.ToString("dd.MM.yyyy");
          }
          if (array[i, j] is String str)
          {
            if (str.Length > CELL_TEXT_MAX_LEN)
            {
              array[i, j] = str.Substring(0, CELL_TEXT_MAX_LEN);
            }
            // The leading apostrophe makes the cell show the text instead of evaluating it as a
            // formula.
            if (str.StartsWith("="))
            {
              array[i, j] = "'" + str;
            }
          }
        }
      }

      return array;
    }

    private static object ToVb6CompatibleNumberAndDate(object o)
    {
      switch (o)
      {
        case DateTime dt:
          return dt < MinExcelDate ? dt.ToString("dd.MM.yyyy") : (object)dt;
        case long l:
          // Long в Excel как decimal
          return Math.Abs((long)o) > int.MaxValue ? Convert.ToDecimal(o) : (decimal)Convert.ToInt32(o);
        default:
          return o;
      }
    }

    public static object[,] Transposed(this object[,] array)
    {
      // The result is always zero-based: a 2x3 array with any bounds becomes a 3x2 array indexed
      // from 0.
      var transposed = new object[array.GetLength(1), array.GetLength(0)];
      for (var j = array.GetLowerBound(1); j <= array.GetUpperBound(1); j++)
      {
        for (var i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++)
        {
          transposed[j - array.GetLowerBound(1), i - array.GetLowerBound(0)] = array[i, j];
        }
      }

      return transposed;
    }

    public static List<T> ToModel<T>(this object[,] array, bool withHeader = false) where T : new()
    {
      if (array == null)
        return null;

      var result = new List<T>();
      var properties = typeof(T).GetProperties();
      var lowerBound = array.GetLowerBound(1);
      // Columns map to properties by position in GetProperties order; surplus columns or
      // properties are ignored.
      var minLength = Math.Min(array.GetUpperBound(1) - lowerBound + 1, properties.Length);

      for (var i = array.GetLowerBound(0) + (withHeader ? 1 : 0); i <= array.GetUpperBound(0); i++)
      {
        var item = new T();
        for (var j = lowerBound; j < minLength + lowerBound; j++)
        {
          // A cell that fails to parse leaves that property at its default instead of stopping the
          // row.
          if (BaseParamsParser.TryParse(properties[j - lowerBound].PropertyType, array[i, j], out var propValue))
          {
            properties[j - lowerBound].SetValue(item, propValue);
          }
        }

        result.Add(item);
      }

      return result;
    }

    public static object[,] ExtendArrayToRange(this object[,] srcArray, CallInfo callInfo, bool replaceNullsToEmptyString = false)
    {
      if (srcArray == null)
        return null;

      // The caller's cell address gives the target size, e.g. A1:D3 means 3 rows and 4 columns.
      var addr = Address.FromString(callInfo.Address);
      var rows = srcArray.GetLength(0);
      var cols = srcArray.GetLength(1);

      for (var i = 0; i < rows; i++)
      {
        for (var j = 0; j < cols; j++)
        {
          srcArray[i, j] = srcArray[i, j] == null & replaceNullsToEmptyString ? string.Empty : srcArray[i, j];
        }
      }

      // When the range is no larger than the data in both directions, the same array comes back
      // unpadded.
      if (addr.RowsCount <= rows && addr.ColumnsCount <= cols)
        return srcArray;

      var newRows = Math.Max(rows, addr.RowsCount);
      var newCols = Math.Max(cols, addr.ColumnsCount);
      // A 2x2 result into A1:D3 becomes 3x4, with #N/A in row 3 and in columns 3 and 4.
      var resArray = new object[newRows, newCols];
      for (var i = 0; i < rows; i++)
      {
        for (var j = 0; j < cols; j++)
        {
          resArray[i, j] = srcArray[i, j];
        }
      }
      if (newRows > rows || newCols > cols)
      {
        for (var i = 0; i < newRows; i++)
        {
          for (var j = 0; j < newCols; j++)
          {
            if (i >= rows || j >= cols)
              resArray[i, j] = ExcelError.ExcelErrorNA;
          }
        }
      }

      return resArray;
    }

    public static object[,] ExtendArrayToRange(this object[] array, CallInfo callInfo)
    {
      if (array == null)
        return null;
      // A one-dimensional array is laid out as a single row; nulls are kept, as the flag stays
      // false.
      var arr = new object[1, array.Length];
      for (var j = 0; j < array.Length; j++)
      {
        arr[0, j] = array[j];
      }

      return ExtendArrayToRange(arr, callInfo);
    }

    public static object[,] FilterNullRows(this object[,] array)
    {
      var result = new object[array.GetLength(0), array.GetLength(1)];
      var rr = 0;
      for (var i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++)
      {
        var r = 0;
        var rowIsNull = true;
        for (var j = array.GetLowerBound(1); j <= array.GetUpperBound(1); j++)
        {
          // Each row is written at rr, the next free output row; an all-null row does not advance
          // rr, so the next row overwrites it.
          result[rr, r] = array[i, j];
          if (result[rr, r] != null)
            rowIsNull = false;
          r++;
        }

        if (!rowIsNull)
          rr++;
      }

      // Rows [1,2], [null,null], [3,null] give rr = 2, so the result is [1,2], [3,null].
      return result.ResizeArray(rr, result.GetLength(1));
    }

    private static T[,] ResizeArray<T>(this T[,] original, int x, int y)
    {
      var newArray = new T[x, y];
      var minX = Math.Min(original.GetLength(0), newArray.GetLength(0));
      var minY = Math.Min(original.GetLength(1), newArray.GetLength(1));

      for (var i = 0; i < minX; i++)
        Array.Copy(original, i * original.GetLength(1), newArray, i * newArray.GetLength(1), minY);

      return newArray;
    }
  }
}
