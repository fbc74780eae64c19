/*
 * Validation attribute that caps the item count of a collection property or field.
 */
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;

namespace BondCalculator.AccruedInterest.Models.Attributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class MaxItemsAttribute : ValidationAttribute
    {
        readonly int _maxItemsCount;

        public MaxItemsAttribute(int maxItemsCount)
        {
            _maxItemsCount = maxItemsCount;
        }

        /// <summary>
        /// Null passes, but any other value must be an ICollection whose Count is at most the cap,
        /// so a lazy sequence fails even when short.
        /// </summary>
        public override bool IsValid(object value)
        {
            if (value != null)
            {
                var items = value as ICollection;
                return items != null && items.Count <= _maxItemsCount;
            }
            return true;
        }
    }
}
