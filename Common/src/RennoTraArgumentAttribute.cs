/*
 * Extends the ExcelDna argument attribute with a type, a default and acceptable values. A Default
 * of int.MinValue means none was given, so IsDefaultSet stays false.
 */
using ExcelDna.Integration;
using System;

namespace Common
{
    public class RennoTraArgumentAttribute : ExcelArgumentAttribute
    {
        public Type Type;
        public object Default;
        public object[] Acceptable;

        public RennoTraArgumentAttribute()
        {
            Default = int.MinValue;
        }
        public bool IsDefaultSet => !(Default is int j && j == int.MinValue);
    }
}
