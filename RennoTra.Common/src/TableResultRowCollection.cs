/*
 * Stores table result rows in a list filled by same-assembly code through AddRange, and exposes
 * them to COM callers as a count, indexed lookup and plain enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra.Common
{
    /// <summary>
    /// ClassInterfaceType.None means COM callers see only the implemented interfaces.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("9245f794-c5da-11ea-8d9e-00155d642227")]
    [Description("Коллекция записей универсальной таблицы")]
    public class TableResultRowCollection : ITableResultRowCollection, IEnumerable
    {
        private readonly List<ITableResultRow> _items = new List<ITableResultRow>();

        internal void AddRange(IEnumerable<ITableResultRow> rows) => _items.AddRange(rows);

        [Description("Количество элементов")]
        public int Count => _items.Count;

        [Description("Возвращает запись по индексу")]
        public ITableResultRow Item([Description("Индекс записи")] int ordinal) => _items[ordinal];

        [Description("Возвращает объект Enumerator")]
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }
}
