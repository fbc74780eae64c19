using System;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// Number serves as a zero-based field index when CsvReader reads rows. Property must be set
    /// before then.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExcelColumnAttribute : Attribute
    {
        /// <summary>
        /// Указания на колонку словом в ряду заголовков (в верхнем регистре)
        /// </summary>
        /// <example>ПЕРЕДАЧА</example>
        public string Name { get; }

        /// <summary>
        /// Указание на номер колонки в том порядке, в котором колонки перечислены
        /// </summary>
        public int Number { get; }

        public int RealNumber { get; set; }

        public PropertyInfo Property { get; set; }

        /// <summary>
        /// This constructor leaves Number at 0.
        /// </summary>
        public ExcelColumnAttribute(string name)
        {
            Name = name;
        }

        public ExcelColumnAttribute(int number, string name)
        {
            Number = number;
            Name = name;
        }
    }
}
