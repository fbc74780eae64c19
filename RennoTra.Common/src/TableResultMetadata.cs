/*
 * Holds a table's metadata as a read-only copy of the name/value pairs passed in. Lookups return
 * null for unknown names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace RennoTra.Common
{
    /// <summary>
    /// Метаданные таблицы ITableResult
    /// </summary>
    [Description(@"Метаданные универсальной таблицы")]
    [Guid("CB79FC88-0636-4F35-B240-1081746AC4E8")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class TableResultMetadata : ITableResultMetadata
    {
        private readonly Dictionary<string, string> _items;

        internal TableResultMetadata(Dictionary<string, string> items)
        {
            // The pairs are copied, so later changes to the caller's dictionary do not reach this
            // object. A null argument gives empty metadata.
            _items = items != null ? new Dictionary<string, string>(items) : new Dictionary<string, string>();
        }

        [Description(@"Количество элементов")]
        public int Count => _items.Count;

        [Description(@"Названия величин")]
        public string[] Keys => _items.Keys.ToArray();

        [Description(@"Возвращает запись по названию")]
        public string Item(
            [Description(@"Название")] string key)
        {
            // A missing key leaves ret null instead of throwing. A null key still throws, as
            // Dictionary requires.
            _items.TryGetValue(key, out string ret);
            return ret;
        }
    }
}
