/*
 * Stores one table row as an array of values positioned by column ordinal. Lookups resolve a
 * column index or name through the parent table. A row is built either by reading each column's
 * property from a source object, or from a requested code's three fields.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Models;
using System.Reflection;
using System.Collections.Generic;

namespace RennoTra.Common
{
    /// <summary>
    /// Запись в таблице TableResult
    /// Строка в таблице данных
    /// </summary>
    [Description(@"Запись данных в универсальной таблице")]
    [Guid("2CA5488B-AA56-4539-81EE-333BAD760044")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class TableResultRow : ITableResultRow
    {
        /// <summary>
        /// Index n holds the value of the column whose Ordinal is n.
        /// </summary>
        private readonly IList<object> _data;

        internal IParentTable Parent
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads each column's value by name from the source object. A TableResult column is
        /// wrapped in a nested table that shares the parent's CallInfo. If the value is not an
        /// IEnumerable&lt;object&gt;, the as cast passes null.
        /// </summary>
        internal TableResultRow(IParentTable parent, object source, Dictionary<string, PropertyInfo> properties)
        {
            Parent = parent;
            int count = parent.Columns.Count;

            _data = new object[count];
            for (int n = 0; n < count; n++)
            {
                var column = Parent.Columns.Item(n);
                var value = source.GetPropertyValue(parent.Columns.Item(n).Name, properties);
                // Значение является вложенной общей таблицей?
                _data[n] = column.Type == TableColumnType.TableResult ? new TableResult(value as IEnumerable<object>, Parent.CallInfo) : value;
            }
        }

        /// <summary>
        /// Stores three values: code, type and error. Item can only reach columns with ordinals 0
        /// to 2 for such a row.
        /// </summary>
        internal TableResultRow(IParentTable parent, IRequestedCode code)
        {
            Parent = parent;
            _data = new object[] { code.RequestedCode, code.RequestedType, code.RequestedCodeError };
        }


        [Description(@"Возвращает значение по индексу или названию колонки")]
        public object Item([Description(@"Индекс или название колонки")] object key)
        {
            // If the parent's collection returns no column for the key, the row throws
            // KeyNotFoundException instead of returning null.
            if (Parent.Columns.Item(key) is ITableResultColumn column)
                return _data[column.Ordinal];

            throw new KeyNotFoundException($"Column '{key}' was not found");
        }

        [Description(@"Возвращает объект Enumerator")]
        public IEnumerator GetEnumerator()
        {
            // Yields the values in column order, without their names.
            return _data.GetEnumerator();
        }
    }
}
