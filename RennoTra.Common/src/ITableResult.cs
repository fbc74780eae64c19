/*
 * Defines the COM-visible contract for a universal result table: column descriptions, rows
 * addressed by index or column name, errors, metadata, and operations that export, sort and join
 * tables. A table exposes its Columns collection, and each row resolves a key through it to a
 * column whose Ordinal indexes the row's stored values. TableColumnType classifies each column's
 * data. A column of type TableResult holds another table, so tables can nest. Fixed Guid
 * attributes keep each interface's COM identity stable across builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace RennoTra.Common
{
    /// <summary>
    /// Read-only key/value pairs attached to a table; Item looks up a value by one of the names in
    /// Keys.
    /// </summary>
    [Guid("8DDC1933-9D8F-4B42-A2CF-8EDEB4B5BF80"), ComVisible(true)]
    public interface ITableResultMetadata
    {
        [Description(@"Количество элементов")]
        int Count { get; }

        [Description(@"Названия величин")]
        string[] Keys { get; }

        [Description(@"Возвращает запись по названию")]
        string Item(string key);
    }

    /// <summary>
    /// Values are set explicitly, so reordering members does not change them. Guid, nested tables
    /// and primitive arrays use 100 to 102, which sets them apart from the scalar types.
    /// </summary>
    [Description(@"Тип данных")]
    [ComVisible(true)]
    [Serializable]
    public enum TableColumnType
    {
        String = 18,
        Byte = 6,
        SByte = 5,
        Int32 = 9,
        Int64 = 11,
        UInt32 = 10,
        UInt64 = 12,
        Single = 13,
        Double = 14,
        Bool = 3,
        DateTime = 16,
        Decimal = 15,
        Short = 7,
        UShort = 8,
        Guid = 100,
        /// <summary>
        /// Marks a column whose cells are themselves tables, built from enumerable property values.
        /// </summary>
        TableResult = 101,
        /// <summary>
        /// Marks a single-dimension array whose elements are not reference types, such as int[].
        /// </summary>
        Array = 102
    }

    [Guid("0646AF23-E4E2-48D3-9FCC-E89FD27D18F8"), ComVisible(true)]
    public interface ITableResultColumn
    {
        [Description(@"Название колонки")]
        string Name { get; }

        /// <summary>
        /// Rows use this ordinal as the index into their stored values, so it must match the
        /// column's position.
        /// </summary>
        [Description(@"Индекс колонки в таблице (от 0)")]
        int Ordinal { get; }

        [Description(@"Тип данных, хранящихся в колонке")]
        TableColumnType Type { get; }

        [Description(@"Может ли колонка быть NULL")]
        bool IsNullable { get; }

        [Description(@"Описание колонки")]
        string Description { get; }

        [Description(@"Формат колонки")]
        string Format { get; }
    }

    [Guid("9245f78e-c5da-11ea-8d9e-00155d642227"), ComVisible(true)]
    public interface ITableResultErrorCollection : IEnumerable
    {
        [Description(@"Количество элементов")]
        int Count { get; }

        /// <summary>
        /// Redeclared with new so the member, with its description, appears on this COM interface
        /// itself and not only on the inherited IEnumerable.
        /// </summary>
        [Description(@"Возвращает объект Enumerator")]
        new IEnumerator GetEnumerator();

        [Description(@"Возвращает текст ошибки по индексу")]
        string Item(int ordinal);
    }

    [Guid("9245f790-c5da-11ea-8d9e-00155d642227"), ComVisible(true)]
    public interface ITableResultColumnCollection : IEnumerable
    {
        [Description(@"Количество элементов")]
        int Count { get; }

        /// <summary>
        /// The key may be an integer index or a column name. Row lookups rely on this dual form.
        /// </summary>
        [Description(@"Возвращает описание колонки по индексу или названию")]
        ITableResultColumn Item(object key);

        [Description(@"Возвращает объект Enumerator")]
        new IEnumerator GetEnumerator();
    }

    [Guid("9245f793-c5da-11ea-8d9e-00155d642227"), ComVisible(true)]
    public interface ITableResultRowCollection : IEnumerable
    {
        [Description(@"Количество элементов")]
        int Count { get; }

        [Description(@"Возвращает запись по индексу")]
        ITableResultRow Item(int ordinal);

        [Description(@"Возвращает объект Enumerator")]
        new IEnumerator GetEnumerator();
    }

    [Guid("BF5C220E-774E-4729-BC1A-10DE66F51A58"), ComVisible(true)]
    public interface ITableResultRow : IEnumerable
    {
        /// <summary>
        /// The column is resolved through the parent table's column collection, so either an index
        /// or a name works.
        /// </summary>
        [Description(@"Возвращает значение по индексу или названию колонки")]
        object Item(object column);

        [Description(@"Возвращает объект Enumerator")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Header choice for exporting data: no header, column names only, or a fuller table header.
    /// </summary>
    [ComVisible(true)]
    public enum HeaderType
    {
        None,
        Colnames,
        Table,
    }

    [Guid("964413C6-8108-4EAC-AB52-861E09040C47"), ComVisible(true)]
    public interface ITableResult
    {
        [Description(@"Описания колонок")]
        ITableResultColumnCollection Columns { get; }

        [Description(@"Имя таблицы")]
        string Name { get; set; }

        [Description(@"Записи таблицы")]
        ITableResultRowCollection Rows { get; }

        [Description(@"Коды с ошибками")]
        ITableResultRowCollection CodesErrors { get; }

        [Description(@"Вспомогательная информация")]
        ITableResultMetadata Metadata { get; }

        /// <summary>
        /// Exposes the table's rows as a plain object sequence.
        /// </summary>
        IEnumerable<object> GetSource();

        [Description(@"Возвращает все данные в виде двумерного массива")]
        object[,] GetDataArray(bool withHeader = false);

        [Description(@"Возвращает выбранные поля в виде двумерного массива")]
        object[,] GetFieldsArray(object fields, bool withHeader = false);

        [Description(@"Коллекция ошибок, возникших при получении данных")]
        ITableResultErrorCollection Errors { get; }

        /// <summary>
        /// The optional arguments let a caller pass just a starting cell, with no header, all
        /// fields and no formatting.
        /// </summary>
        [Description(@"Выводит массив на лист с указанной ячейки")]
        object PutDataArray(object cell, HeaderType headerType = HeaderType.None, object fields = null, bool useFormatting = false);

        [Description(@"Производит сортировку TableResult по указанным полям")]
        ITableResult Sort(object columns);

        /// <summary>
        /// Keeps every row of this table, adding matching right rows by the on columns. A left row
        /// with no match still appears, with its right-side values empty.
        /// </summary>
        [Description(@"Формирует новую таблицу, присоединяя к исходной таблице справа вторую таблицу по заданным признакам")]
        ITableResult LeftJoin(ITableResult right, object on, object rightOn = null);
    }
}
