/*
 * Turns a given array of scale ratios into value and text choices, copied once into an array at
 * construction.
 */
using System.Collections.Generic;
using System.Linq;
using RennoTra.Models;

namespace RennoTra.Providers.ControlInitializers
{
    public class ScaleRatioInitializer : IValueTextInitializer
    {
        private readonly IEnumerable<GenericComboRefItem> _items;
        public ScaleRatioInitializer(ScaleRatio[] scaleRatios) =>
            _items = scaleRatios.Select(v => new GenericComboRefItem { Text = v.Text, Value = v.Value }).ToArray();

        public IEnumerable<IComboRefItem> Items => _items;

        /// <summary>
        /// Searches linearly and returns the first item whose Value equals the argument, or null
        /// when none does.
        /// </summary>
        public IComboRefItem ItemByValue(string value) => _items.FirstOrDefault(v => v.Value == value);
    }
}
