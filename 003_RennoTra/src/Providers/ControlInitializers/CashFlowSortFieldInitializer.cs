/*
 * Supplies sort-field choices for the cash-flow calendar, limited to fields whose column type is
 * DateTime or nullable DateTime. The list is built lazily on first access, using a fields provider
 * resolved from the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoTra.Models;

namespace RennoTra.Providers.ControlInitializers
{
    class CashFlowSortFieldInitializer : ICashFlowSortFieldInitializer
    {
        private static IUniversalFieldsProvider _fieldsProvider;
        private readonly Lazy<Dictionary<string, IComboRefItem>> _dateFields = new Lazy<Dictionary<string, IComboRefItem>>(() =>
        {
            _fieldsProvider = _fieldsProvider ?? EfirContainer.Resolve<IUniversalFieldsProvider>();
            return _fieldsProvider
                .GetFields<CashFlowCalendarFieldsEx>()
                .Where(v => v.ColumnType == typeof(DateTime) || v.ColumnType == typeof(DateTime?))
                .ToComboRefDictionary();
        });
        public IEnumerable<IComboRefItem> Items => _dateFields.Value.Values;

        /// <summary>
        /// An unknown value returns null.
        /// </summary>
        public IComboRefItem ItemByValue(string value) => _dateFields.Value.GetValueOrDefault(value);
    }
}
