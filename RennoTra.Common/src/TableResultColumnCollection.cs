/*
 * Stores table columns three ways: a name lookup that ignores case, plus a name list and a column
 * list, both in insertion order. Add feeds all three, Item reads by name or by position, and
 * enumeration and GetColumnsForArray walk the name lookup's values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace RennoTra.Common
{
    /// <summary>
    /// Коллекция объектов TableResultColumn
    /// </summary>
    [Description("Коллекция колонок универсальной таблицы")]
    [ComVisible(true)]
    [Guid("9245f791-c5da-11ea-8d9e-00155d642227")]
    [ClassInterface(ClassInterfaceType.None)]
    public class TableResultColumnCollection : ITableResultColumnCollection, IEnumerable
    {
        #region Internal methods

        internal void Add(ITableResultColumn column)
        {
            // TryAdd keeps the first column for a repeated name while both lists still grow, so
            // Count and positional Item include the repeat but name lookup and enumeration do not.
            _itemsByName.TryAdd(column.Name, column);
            _index.Add(column.Name);
            _columns.Add(column);
        }

        internal IEnumerable<string> GetColumnsForArray()
        {
            foreach (var column in _itemsByName.Values)
            {
                // Only columns whose type value is 100 or less are returned for array output.
                if ((int)column.Type <= 100)
                    yield return column.Name;
            }
        }

        #endregion

        #region Interface ITableResultColumnCollection members

        [Description(Descriptions.ENUMERABLE_COUNT)]
        public int Count => _index.Count;

        [Description("Возвращает описание колонки по индексу или названию")]
        public ITableResultColumn Item([Description("Индекс или название колонки")] object key)
        {
            switch (key)
            {
                case string nameKey:
                    // Name lookup ignores case and yields null for an unknown name.
                    _itemsByName.TryGetValue(nameKey, out var column);
                    return column;
                default:
                    // Any non-string key is converted to int and used as a zero-based position; an
                    // index outside the list throws ArgumentOutOfRangeException.
                    var indexKey = Convert.ToInt32(key);
                    return _columns[indexKey];
            }
        }

        #endregion

        #region Interface IEnumerable members

        [Description(Descriptions.ENUMERABLE_ENUMERATOR)]
        public IEnumerator GetEnumerator() =>
            _itemsByName.Values.GetEnumerator();

        #endregion

        #region Private fields

        private readonly Dictionary<string, ITableResultColumn> _itemsByName =
            new Dictionary<string, ITableResultColumn>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Names in insertion order.
        /// </summary>
        private readonly List<string> _index = new List<string>();

        /// <summary>
        /// Columns in insertion order, giving positional access through Item.
        /// </summary>
        private readonly List<ITableResultColumn> _columns = new List<ITableResultColumn>();

        #endregion
    }
}
