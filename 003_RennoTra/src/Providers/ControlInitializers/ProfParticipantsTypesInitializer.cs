/*
 * Supplies participant type choices read from resource fields, sorted by Id, with an extra
 * catch-all item placed first. Nothing is built until Items or ItemByValue is first used.
 * ItemByValue falls back to the catch-all item for any value it cannot match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoTra.Models;

namespace RennoTra.Providers.ControlInitializers
{
    class ProfParticipantsTypesInitializer : IProfParticipantsTypesInitializer
    {
        private static IResourceFieldsProvider _fieldsProvider;

        private readonly Lazy<Dictionary<string, IComboRefItem>> _comboRefItems;

        /// <summary>
        /// The catch-all item has a null Text and, like every other item, is keyed by its Value.
        /// </summary>
        private IComboRefItem _emptyItem = new GenericComboRefItem() { Text = null, Value = "<все>" };

        public ProfParticipantsTypesInitializer()
        {
            _comboRefItems = new Lazy<Dictionary<string, IComboRefItem>>(() =>
            {
                // The resolved provider sits in a static field, so it is shared by all instances
                // once resolved.
                _fieldsProvider = _fieldsProvider ?? EfirContainer.Resolve<IResourceFieldsProvider>();
                return new IComboRefItem[] { _emptyItem}
                    .Concat(_fieldsProvider
                        .GetFields<ProfParticipantType>()
                        .OrderBy(v => v.Id)
                        .Select(v => new GenericComboRefItem() { Text = v.Name, Value = v.Id.ToString() }))
                .ToDictionaryInvariant(v => v.Value);
            });
        }

        public IEnumerable<IComboRefItem> Items => _comboRefItems.Value.Values;

        /// <summary>
        /// Unlike the other initializers, an unmatched value returns the catch-all item instead of
        /// null.
        /// </summary>
        public IComboRefItem ItemByValue(string value) => _comboRefItems.Value.GetValueOrDefault(value) ?? _emptyItem;
    }
}
