/*
 * Supplies the sort-field choices for archive history settings: every field of the full history
 * row type except those named like IRequestedCode properties. The list is built lazily on first
 * use and then served from a dictionary keyed by value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoTra.Models;

namespace RennoTra.Providers.ControlInitializers
{
    class ArchiveHistorySettingsSortFieldInitializer : IArchiveHistorySettingsSortFieldInitializer
    {
        private static IUniversalFieldsProvider _fieldsProvider;
        private static readonly HashSet<string> _requestedFields = typeof(IRequestedCode).GetPropertyNames().ToHashSetInvariant();
        private readonly Lazy<Dictionary<string, IComboRefItem>> _comboRefItems = new Lazy<Dictionary<string, IComboRefItem>>(() =>
        {
            // The resolved provider sits in a static field, so after the first resolve it is
            // shared by all instances.
            _fieldsProvider = _fieldsProvider ?? EfirContainer.Resolve<IUniversalFieldsProvider>();
            return _fieldsProvider
                .GetFields<HistoryFullFieldsEx>()
                .Where(v => !_requestedFields.Contains(v.Code))
                .ToComboRefDictionary();
        });
        public IEnumerable<IComboRefItem> Items => _comboRefItems.Value.Values;

        public IComboRefItem ItemByValue(string value) => _comboRefItems.Value.GetValueOrDefault(value);
    }
}
