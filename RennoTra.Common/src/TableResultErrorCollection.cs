/*
 * Read-only wrapper over error strings; Count and Item enumerate the wrapped sequence on each
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;


namespace RennoTra.Common
{
    /// <summary>
    /// Коллекция записей
    /// </summary>
    [Description("Коллекция ошибок универсальной таблицы")]
    [ComVisible(true)]
    [Guid("9245f78f-c5da-11ea-8d9e-00155d642227")]
    [ClassInterface(ClassInterfaceType.None)]
    public class TableResultErrorCollection : ITableResultErrorCollection, IEnumerable
    {
        private readonly IEnumerable<string> _errors;
        
        public TableResultErrorCollection(IEnumerable<string> errors)
        {
            _errors = errors;
        }

        #region Interface ITableResultErrorCollection members
        
        /// <summary>
        /// Counts by enumerating; TableResult.Errors supplies either one message or an empty array.
        /// </summary>
        [Description(Descriptions.ENUMERABLE_COUNT)]
        public int Count => _errors.Count();

        [Description(Descriptions.ENUMERABLE_ENUMERATOR)]
        public IEnumerator GetEnumerator() =>
            _errors.GetEnumerator();
        
        /// <summary>
        /// ElementAt walks the sequence to the zero-based ordinal and throws
        /// ArgumentOutOfRangeException when it is past the end.
        /// </summary>
        [Description("Возвращает текст ошибки по индексу")]
        public string Item(int ordinal) =>
            _errors.ElementAt(ordinal);

        #endregion
        
    }
}
