/*
 * Declares an attribute that can be applied several times to one class, each use carrying its own
 * list of field names.
 */
using System;
using JetBrains.Annotations;

namespace RennoTra.LocalStorage
{
    /// <summary>
    /// Индексация полей для ускорения выборок
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IndexAttribute : Attribute
    {
        public IndexAttribute(params string[] indexFields)
        {
            // With no arguments the params array is empty rather than null.
            IndexFields = indexFields;
        }
        [NotNull]
        public string[] IndexFields { get; set; }
    }
}
