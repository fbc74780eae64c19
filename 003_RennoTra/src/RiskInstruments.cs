using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Providers;

using Common;

namespace RennoTra
{
    /// <summary>
    /// Collection of instruments in market risk report
    /// </summary>
    [Description("Collection of instruments in market risk report")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0FF43D64-1318-4BED-AACF-0DB8AD169806")]
    [ComVisible(true)]
    public class RiskInstruments : IRiskInstruments
    {
        /// <summary>
        /// Добавить пару инструмент-дата в коллекцию. Дата может быть пустой
        /// </summary>
        /// <param name="isin">Код инструмента</param>
        /// <param name="positionDate">Дата расчета</param>
        [Description("Добавить пару инструмент-дата в коллекцию. Дата может быть пустой")]
        public bool AddOrUpdate([Description("Код инструмента")]string isin,
            [Description("Дата расчета")]object positionDate = null)
        {
            // A null or blank code is rejected before touching the dictionary, so no entry ever
            // has an empty key.
            if (isin.IsNone())
            {
                return false;
            }

            // An empty or unparsable date becomes null, and null is kept as its own member of the
            // date set.
            var date = positionDate.Parse<DateTime?>();

            // Repeated calls for the same code merge dates into one set; a duplicate date is
            // absorbed by the HashSet, and the method still returns true.
            if (_items.TryGetValue(isin, out var val))
            {
                val.Add(date);
            }
            else
            {
                _items.Add(isin, new HashSet<DateTime?> { date });
            }

            return true;
        }

        /// <summary>
        /// Проверяет наличие инструмента в коллекции
        /// </summary>
        /// <param name="isin">Код инструмента</param>
        [Description("Проверяет наличие инструмента в коллекции")]
        public bool Contains([Description("Код инструмента")]string isin)
        {
            // Guarded so a null code returns false instead of reaching ContainsKey, which throws
            // on a null key.
            return isin.Is() && _items.ContainsKey(isin);
        }

        /// <summary>
        /// Количество пар Инструмент-Даты для рассчета рыночного риска
        /// </summary>
        public int Count => _items.Count;

        /// <summary>
        /// Список пар Инструмент-Даты для рассчета рыночного риска
        /// </summary>
        public IEnumerable<RiskInstrument> Items
        {
            // Count is the number of distinct codes, not code-date pairs; one code with three
            // dates counts as one.
            get
            {
                foreach (var item in _items)
                {
                    // Each enumeration builds fresh RiskInstrument objects from the live
                    // dictionary; adding during enumeration would invalidate the iterator.
                    yield return new RiskInstrument(item.Key, item.Value);
                }
            }
        }

        private readonly Dictionary<string, HashSet<DateTime?>> _items =
            new Dictionary<string, HashSet<DateTime?>>();
    }
}
