/*
 * Fills the generic CheckListRef with the records of an IValueTextInitializer and exposes its
 * Settings as the control's value. Setting Initializer stores any initializer, but only an
 * IValueTextInitializer loads items. The records are passed together with a VeryLightCache built
 * over their Value and Text properties and with selectors for both, so a saved entry can match
 * either one.
 */
using System;
using System.ComponentModel;
using System.Linq;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.UI.Controls.RefEdit
{
    /// <summary>
    /// Список флажков со значениями инициализатора (IValueTextInitializer) для настройки ValueAddress&lt;string[]&gt;:
    /// отмечаются записи, значение или текст которых есть в настройке.
    /// </summary>
    public class CheckListRef : CheckListRef<IComboRefItem>, IValueControl, IControlWithInitializer
    {
        private IControlInitializer _initializer;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IControlInitializer Initializer
        {
            get => _initializer;
            set
            {
                _initializer = value;
                if (!(value is IValueTextInitializer valueText))
                    return;
                // Materialized once, so the list and the cache work with the same record objects.
                var items = valueText.Items.ToArray();
                LoadItems(items,
                    new VeryLightCache<IComboRefItem>(items, new[] { nameof(IComboRefItem.Value), nameof(IComboRefItem.Text) }),
                    v => v.Value,
                    v => v.Text,
                    new Func<IComboRefItem, string>[] { v => v.Value, v => v.Text });
            }
        }

        public object GetValue() => Settings;

        /// <summary>
        /// A null value or a value of another type is replaced by an empty
        /// ValueAddress&lt;string[]&gt;, so Settings always receives an object.
        /// </summary>
        public void SetValue(object value) => Settings = value as ValueAddress<string[]> ?? new ValueAddress<string[]>();
    }
}
