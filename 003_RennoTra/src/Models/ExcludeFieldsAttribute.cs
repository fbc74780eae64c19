/*
 * Class attribute that keeps the field names given to its constructor, readable through
 * ExcludeFields.
 */
using System;

namespace RennoTra.Models
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExcludeFieldsAttribute : Attribute
    {
        public ExcludeFieldsAttribute(params string[] excludeFields)
        {
            ExcludeFields = excludeFields;
        }

        public string[] ExcludeFields { get; }
    }
}
