/*
 * Wraps a sequence of row objects as a table for COM callers. Constructors record the source, the
 * call's error message, the chosen field names and per-column descriptions, and build columns
 * either through InitTable or from a type's public properties. Output goes through _sourceList,
 * which GetDataArray, GetFieldsArray and PutDataArray turn into two-dimensional arrays;
 * PutDataArray also writes the array into a worksheet range with optional headers and formats.
 * Sort, LeftJoin and WithoutColumns leave this instance's data alone and build new TableResult
 * objects, reporting bad arguments by returning a table that carries an error message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Common;
using Common.RowExtensions;

using RennoTra.Models;

namespace RennoTra.Common
{
    /// <summary>
    /// Простая табличка, оптимизированная для вывода в XLS через массивы значений.
    /// </summary>
    [Description("Модель универсальной таблицы данных")]
    [ComVisible(true)]
    [Guid("FD349210-AA60-4C97-B4A7-E1FD1DEF166C")]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class TableResult : ITableResult, IParentTable
    {
        #region Private class constants/variables

        /// <summary>
        /// Property names that are skipped when columns are built from a type, and that
        /// WithoutColumns also strips from the kept field list.
        /// </summary>
        private static readonly HashSet<string> _exclude = new[] { "IsEmpty", "counter", "rn" }.ToHashSetInvariant();

        /// <summary>
        /// Row type that names the default table and lets WithoutColumns rebuild columns without
        /// data; GetDefaultTableName also copes with it being null.
        /// </summary>
        private Type _tableType;

        #endregion

        #region Private class methods

        #endregion

        #region Constructors

        public TableResult(IEnumerable<object> source, CallInfo callInfo, IEnumerable<TableResultColumn> columnsInfo = null)
        {
            InitTable(
                source: source,
                callInfo: callInfo,
                columnsInfo: columnsInfo);
        }

        public TableResult(IEnumerable<object> source, IErrorMessage callInfo, IEnumerable<string> fields, IEnumerable<TableResultColumn> columnsInfo = null)
        {
            InitTable(
                source: source,
                callInfo: callInfo,
                fields: fields,
                columnsInfo: columnsInfo);
        }

        public TableResult(IEnumerable<object> source, IErrorMessage callInfo, IEnumerable<string> fields, IEnumerable<string> captions, IEnumerable<TableResultColumn> columnsInfo = null)
        {
            InitTable(
                source: source,
                callInfo: callInfo,
                fields: fields,
                captions: captions,
                columnsInfo: columnsInfo);
        }

        public TableResult(IEnumerable<object> source, IErrorMessage callInfo, IEnumerable<TableResultColumn> columnsInfo = null)
        {
            InitTable(
                source: source,
                callInfo: callInfo,
                columnsInfo: columnsInfo);
        }

        /// <summary>
        /// Table holding only an error message, with no source, fields or columns, so Errors
        /// reports the message and PutDataArray writes it into a placeholder array.
        /// </summary>
        public TableResult(IErrorMessage callInfo)
        {
            _callInfo = callInfo;
        }

        /// <summary>
        /// Builds data-free columns from the public properties of tableType, skipping excludeFields
        /// and the fixed exclusions, and fills the field list with the same names in property
        /// order. With a null type the table keeps an empty field list and no columns.
        /// </summary>
        public TableResult(IErrorMessage callInfo, Type tableType, IEnumerable<string> excludeFields = null)
        {
            _tableType = tableType;
            _callInfo = callInfo;
            _fields = new List<string>();

            // Name becomes the type name plus "_Table", e.g. a type Order gives "Order_Table".
            _name = GetDefaultTableName();

            var type = _tableType;
            if (type == null)
                return;

            type
                .GetProperties()
                .ForEach((prop, ordinal) =>
                {
                    // The ordinal is the index ForEach supplies, taken before this skip test, so a
                    // skipped property still uses up its index and later columns keep their
                    // position among all properties.
                    if ((excludeFields?.ContainsInvariant(prop.Name) ?? false) || _exclude.Contains(prop.Name)) return;

                    // _columnsInfo is still the empty dictionary from its initializer here, so
                    // these columns get no description or format.
                    _columns.Add(CreateColumn(prop, ordinal));
                    _fields.Add(prop.Name);
                });
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Used by Sort to carry the row type over to the sorted copy; the type is stored before
        /// InitTable runs.
        /// </summary>
        private TableResult(IEnumerable<object> source, IErrorMessage callInfo, IEnumerable<string> fields, Type tableType)
        {
            _tableType = tableType;
            InitTable(source, callInfo, fields, false);
        }

        /// <summary>
        /// A caption, when given, replaces the property name as the column name, but description
        /// and format are still looked up by property name, case-insensitively through
        /// _columnsInfo's comparer; a missing entry gives null for both.
        /// </summary>
        private TableResultColumn CreateColumn(PropertyInfo prop, int index, string caption = null)
        {
            return new TableResultColumn(
                parent: this,
                name: caption ?? prop.Name,
                ordinal: index,
                type: prop.TypeToTableColumnType(),
                isNullable: prop.IsNullable(),
                description: _columnsInfo.GetValueOrDefault(prop.Name)?.Description,
                format: _columnsInfo.GetValueOrDefault(prop.Name)?.Format
                );
        }

        private string GetDefaultTableName()
        {
            // With no row type the null concatenates as empty, giving "_Table".
            return _tableType?.Name + "_Table";
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the sequence as it was passed in, not the list used for array output; LeftJoin
        /// reads the right table's rows through this.
        /// </summary>
        public IEnumerable<object> GetSource()
        {
            return _source;
        }

        [Description("Возвращает все данные в виде двумерного массива")]
        public object[,] GetDataArray([Description("Возвращать в первой строке названия колонок")] bool withHeader = false)
        {
            // _fields takes priority, and only when it is null do names come from the columns that
            // qualify for array output. The optional header row holds field names.
            return _sourceList.GetValuesArray(_fields ?? _columns.GetColumnsForArray(), withHeader ? DataUsage.WithFields : DataUsage.WithoutFields)
                .GetVb6CompatibleArray();
        }

        [Description("Возвращает выбранные поля в виде двумерного массива")]
        public object[,] GetFieldsArray([Description("Список полей, которые необходимо вернуть")] object fields, [Description("Возвращать в первой строке названия колонок")] bool withHeader = false)
        {
            // Fields given by the caller are used as they are, without a check against this
            // table's field list.
            var extractFields = fields.Parse<string[]>();
            return _sourceList.GetValuesArray(extractFields, withHeader ? DataUsage.WithFields : DataUsage.WithoutFields)
                .GetVb6CompatibleArray();
        }

        [Description("Выводит массив на лист с указанной ячейки")]
        public object PutDataArray([Description("Объект типа Range, в первую ячейку которого будет выведена таблица")] object cell, [Description("Режим вывода")] HeaderType headerType = HeaderType.None, [Description("Список полей, которые необходимо вывести")] object fields = null, [Description("Применять форматирование, по умолчанию false")] bool useFormatting = false)
        {
            // Without an explicit field list, the columns eligible for arrays decide what is
            // written, whatever _fields holds.
            var fieldsArray = fields.Parse<string[]>() ?? _columns.GetColumnsForArray().ToArray();
            // Row count of the placeholder used when there is no data: one row for the error text,
            // plus one header row when any header is requested.
            int offset = headerType == HeaderType.None ? 1 : 2;
            // With no source list the array is a placeholder of offset rows by one column; e.g.
            // HeaderType.Table gives new object[2,1].
            object[,] data = _sourceList == null
                ? new object[offset, 1]
                : _sourceList.GetValuesArray(fieldsArray, headerType == HeaderType.None ? DataUsage.WithoutFields : DataUsage.WithFields)
                    .GetWorksheetCompatibleArray(false);
            // Only the first error is shown. It goes into column 0 of row offset - 1, the first
            // row below the optional header, replacing whatever value the array held there.
            if (Errors.Count > 0)
            {
                // The header cell gets a fixed caption only on the placeholder, since a real array
                // already has field names in row 0.
                if (headerType != HeaderType.None && _sourceList == null)
                    data[0, 0] = "Ошибка";
                data[offset - 1, 0] = Errors.Item(0);
            }

            // The worksheet table name is the type-based default, not Name. Formats line up with
            // fieldsArray by position and are null for fields without column info.
            return data.SetDataToRange(
                range: cell,
                withTable: headerType == HeaderType.Table,
                tableName: GetDefaultTableName(),
                formats: useFormatting
                    ? fieldsArray.Select(f => _columnsInfo.GetValueOrDefault(f)?.Format).ToArray()
                    : null
                );
        }

        #endregion

        #region Public properties

        [Description("Описания колонок")]
        public ITableResultColumnCollection Columns => _columns;

        [Description("Записи таблицы")]
        public ITableResultRowCollection Rows => _rows;

        [Description("Коды с ошибками")]
        public ITableResultRowCollection CodesErrors => _codesErrors;

        [Description("Вспомогательная информация")]
        public ITableResultMetadata Metadata => _metadata;

        /// <summary>
        /// Defaults to "Table" from the field initializer; the type constructor overwrites it with
        /// the type-based name, and LeftJoin passes both tables' names on to the join.
        /// </summary>
        [Description("Имя таблицы")]
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        #endregion

        #region Internal methods
        internal List<string> GetFields()
        {
            return _fields;
        }
        #endregion

        #region Internal properties

        /// <summary>
        /// Columns reach the same object through IParentTable.CallInfo below.
        /// </summary>
        internal IErrorMessage CallInfo => _callInfo;

        #endregion

        #region Public fields

        /// <summary>
        /// Filled by the type constructor; GetColumnsForArray on it supplies the default field list
        /// for array output.
        /// </summary>
        private readonly TableResultColumnCollection _columns = new TableResultColumnCollection();

        private readonly TableResultRowCollection _rows = new TableResultRowCollection();

        private readonly TableResultRowCollection _codesErrors = new TableResultRowCollection();

        private readonly TableResultMetadata _metadata = new TableResultMetadata(null);

        #endregion

        #region Private fields

        /// <summary>
        /// _source is the sequence as received and is what GetSource, LeftJoin and WithoutColumns
        /// pass on; _sourceList is the list form that the array methods read and that Sort tests
        /// for null.
        /// </summary>
        private IEnumerable<object> _source;

        private List<object> _sourceList;

        /// <summary>
        /// Ordered property names that make up the table; array output prefers them over column
        /// names, and Sort accepts only names found here.
        /// </summary>
        private List<string> _fields;

        private IErrorMessage _callInfo;

        /// <summary>
        /// Column descriptions keyed by name, ignoring case; CreateColumn and PutDataArray take
        /// description and format from it, and WithoutColumns hands its values to the derived
        /// table.
        /// </summary>
        private Dictionary<string, TableResultColumn> _columnsInfo = new Dictionary<string, TableResultColumn>(StringComparer.InvariantCultureIgnoreCase);

        private string _name = "Table";

        #endregion

        #region Private properties

        #endregion

        /// <summary>
        /// Built anew on every access and holding at most one message. When _callInfo is null the
        /// comparison null == false is false, so the result is empty, as it is when IsNone holds
        /// for the message.
        /// </summary>
        [Description("Коллекция ошибок, возникших при получении данных")]
        public ITableResultErrorCollection Errors => _callInfo?.ErrorMsg.IsNone() == false
            ? new TableResultErrorCollection(new[] { _callInfo?.ErrorMsg })
            : new TableResultErrorCollection(Array.Empty<string>());

        #region Explicit interface implementations

        IErrorMessage IParentTable.CallInfo => _callInfo;

        #endregion

        [Description("Производит сортировку TableResult по указанным полям")]
        public ITableResult Sort([Description("Список полей с указанием направления")] object columns)
        {
            // Each entry is a field name optionally followed by whitespace and a direction, e.g.
            // "Name desc". An argument that cannot be parsed throws, while bad entries below come
            // back as error tables.
            if (!columns.TryParse(out string[] fullpaths))
            {
                throw new ArgumentException("Параметры для сортировки не заданы");
            }

            if (_sourceList == null)
            {
                // There is no list to sort, so the copy keeps the same null source and fields.
                return new TableResult(_sourceList, _callInfo, _fields);
            }

            // AsQueryable over the in-memory list, so ordering stays deferred until the new table
            // enumerates the result.
            var query = _sourceList.AsQueryable();

            // Keys are applied from last to first, so when each step is a full stable re-sort the
            // first listed field ends up as the primary key; e.g. {"City", "Name desc"} orders by
            // Name descending, then re-sorts by City.
            foreach (string fullpath in fullpaths.Reverse())
            {
                // A null separator array splits on whitespace, and empty pieces are dropped, so
                // "Name  desc" gives two parts.
                var arr = fullpath.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // Zero parts (a blank entry) or more than two parts stop the sort, and the
                // returned table holds the unsorted list plus the error.
                if (arr.Length > 2 || arr.Length < 1)
                {
                    return new TableResult(_sourceList, new ErrorMessage() { ErrorMsg = "Неверное число параметров для аргумента" }, _fields);
                }

                string column = arr[0];
                // One part means ascending. With two parts, anything other than "asc" counts as
                // descending here, and the check below rejects values that are neither.
                ListSortDirection direction = (arr.Length == 1 || arr[1].EqualsInvariant("asc")) ? ListSortDirection.Ascending : ListSortDirection.Descending;
                if (arr.Length > 1 && !arr[1].EqualsInvariant("asc") && !arr[1].EqualsInvariant("desc"))
                {
                    return new TableResult(_sourceList, new ErrorMessage() { ErrorMsg = "Некорректно указан параметр направления сортировки для аргумента" }, _fields);
                }

                // Column names are checked against _fields, not against Columns.
                if (_fields.FindIndex(x => x.EqualsInvariant(column)) == -1)
                {
                    return new TableResult(_sourceList, new ErrorMessage() { ErrorMsg = $"Колонка с именем {column} не найдена" }, _fields);
                }

                query = query.OrderByObject(column, direction);
            }
            
            // The private constructor keeps _tableType, so the sorted copy still takes its default
            // table name from the row type.
            return new TableResult(query.AsEnumerable(), _callInfo, _fields, _tableType);
        }

        [Description("Формирует новую таблицу, присоединяя к заданным кодам справа исходную таблицу")]
        public ITableResult LeftJoin([Description("Таблица, которую нужно присоединить к исходной справа")] ITableResult right, [Description("Названия столбцов таблиц, по равенству значений которых нужно объединять таблицы")] object on, [Description("Названия столбцов правой таблицы, по которым будет происходить соединение")] object rightOn = null)
        {
            if (!on.TryParse(out string[] onArray))
            {
                return new TableResult(new ErrorMessage() { ErrorMsg = "Некорректно задан список столбцов для соединения (on)" });
            }
            // rightOn falls back to the same names as on, so key columns with equal names need
            // only one list.
            string[] rightOnArray = onArray;
            if (rightOn != null && !rightOn.TryParse(out rightOnArray))
            {
                return new TableResult(new ErrorMessage() { ErrorMsg = "Некорректно задан список столбцов для соединения (rightOn)" });
            }
            // The join works on the raw source sequences and the element types read from them;
            // GetElementType runs outside the try, so its failures are not turned into error
            // tables.
            var firstTableData = _source;
            var secondTableData = right.GetSource();

            Type firstTableType = firstTableData.GetElementType(true);
            Type secondTableType = secondTableData.GetElementType(true);

            // Any exception from the cast to TableResult or from LeftJoinByObject comes back as an
            // empty table carrying the exception message, so the right table must be a
            // TableResult.
            try
            {
                return new TableResult(
                firstTableData.LeftJoinByObject(secondTableData,
                                          firstTableType,
                                          secondTableType,
                                          _fields, ((TableResult)right).GetFields(),
                                          Name, right.Name,
                                          onArray, rightOnArray
                                      )
                , _callInfo);
            }
            catch (Exception ex)
            {
                return new TableResult(new ErrorMessage() { ErrorMsg = ex.Message });
            }
        }

        /// <summary>
        /// Drops the named fields without touching this table; when there is no field list it
        /// returns this same instance.
        /// </summary>
        public TableResult WithoutColumns(IEnumerable<string> fields)
        {
            if (_fields != null)
            {
                // Without an error, the copy shares the source and column info and keeps every
                // field that is neither listed nor in _exclude; e.g. fields [Id, Name, rn] minus
                // [Name] leave [Id].
                if (!_callInfo.ErrorMsg.Is())
                {
                    return new TableResult(_source,
                                       _callInfo,
                                       _fields.NotIn(fields.Concat(_exclude)),
                                       _columnsInfo.Values
                                      );
                }
                else
                {
                    // возвращаем таблицу, из которой только поля, не требующие запроса
                    return new TableResult(_callInfo, _tableType, fields);
                }
            }

            //пустая таблица
            return this;
        }

        #region Nested classes

        #endregion
    }
}
