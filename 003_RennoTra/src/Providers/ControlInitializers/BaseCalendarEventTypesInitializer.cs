/*
 * Base class for calendar event type choices. Each event type string becomes an item whose text
 * and value are that same string, and the items are indexed by value for lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoTra.Models;

namespace RennoTra.Providers.ControlInitializers
{
    abstract class BaseCalendarEventTypesInitializer
    {
        private readonly Dictionary<string, GenericComboRefItem> _events;

        public BaseCalendarEventTypesInitializer(string[] eventTypes) =>
            _events = eventTypes
                .Select(v => new GenericComboRefItem { Text = v, Value = v })
                .ToDictionaryInvariant(v => v.Value);

        public IEnumerable<IComboRefItem> Items => _events.Values;

        /// <summary>
        /// An unknown value returns null.
        /// </summary>
        public IComboRefItem ItemByValue(string value) => _events.GetValueOrDefault(value);
    }
}
