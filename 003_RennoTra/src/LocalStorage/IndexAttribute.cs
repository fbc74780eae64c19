/*
 * Marks a class with an ordered list of field names to index; since repeated use is allowed, one
 * class can declare several indexes.
 */
using System;

namespace RennoTra.LocalStorage
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IndexAttribute : Attribute
    {
        public IndexAttribute(params string[] indexFields)
        {
            IndexFields = indexFields;
        }

        /// <summary>
        /// Поля для индексации (по порядку)
        /// </summary>
        public string[] IndexFields { get; set; }
    }
}
