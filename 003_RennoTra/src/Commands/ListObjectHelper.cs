using Common;
using RennoTra.Forms;
using RennoTra.Models;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RennoTra.Commands
{
    /// <summary>
    /// Представляет параметры сортировки по полям для ListObject.
    /// </summary>
    class SortFieldDefinition
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SortFieldDefinition"/>.
        /// </summary>
        public SortFieldDefinition()
        {
            // Defaults match a plain ascending sort on values with top priority.
            DataOption = XlSortDataOption.xlSortNormal;
            Order = XlSortOrder.xlAscending;
            Priority = 1;
            SortOn = XlSortOn.xlSortOnValues;
        }

        /// <summary>
        /// Получает или задает имя колонки, по которой выполняется сортировка.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// Получает или задает пользовательскую логику для сортировки.
        /// </summary>
        public object CustomOrder { get; set; }

        /// <summary>
        /// Получает или задает значение, которое определяет, как текстовые данные сортируются в диапазоне.
        /// </summary>
        public XlSortDataOption DataOption { get; set; }

        /// <summary>
        /// Получает или задает порядок сортировки для поля.
        /// </summary>
        public XlSortOrder Order { get; set; }
        
        /// <summary>
        /// Получает или задает степень приоритета данного ключа сортировки по сравнению со степенями приоритета других
        /// ключей сортировки, найденных в этом диапазоне.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Получает или задает вид сортировки, выполняемый для данного ключа сортировки.
        /// </summary>
        public XlSortOn SortOn { get; set; }

        /// <summary>
        /// Получает диапазон ключа сортировки (представленный объектом <see cref="NetOffice.ExcelApi.Range"/>).
        /// </summary>
        internal Range Range { get; set; }
    }

    /// <summary>
    /// Представляет методы расширения для <see cref="NetOffice.ExcelApi.ListObject"/>.
    /// </summary>
    internal static class ListObjectHelper
    {
        /// <summary>
        /// Конвертирует <see cref="NetOffice.ExcelApi.ListObject"/> в <see cref="ListObjectDefinition"/>, содержащий свойства
        /// таблицы, в том числе правила фильтров и сортировки.
        /// </summary>
        /// <param name="listObject">Исходная таблица.</param>
        /// <returns>Свойства таблицы.</returns>
        public static ListObjectDefinition GetListObjectDefinition(this ListObject listObject)
        {
            // A null table yields a null definition, not an exception.
            if (listObject == null)
            {
                return null;
            }

            return new ListObjectDefinition
            {
                FirstCellAddress = listObject.Range.Cells[1, 1].Address,
                ShowAutoFilter = listObject.ShowAutoFilter,
                ShowHeaders = listObject.ShowHeaders,
                ShowTableStyleColumnStripes = listObject.ShowTableStyleColumnStripes,
                ShowTableStyleLastColumn = listObject.ShowTableStyleLastColumn,
                ShowTableStyleRowStripes = listObject.ShowTableStyleRowStripes,
                ShowTotals = listObject.ShowTotals,
                TableStyle = listObject.TableStyle,
                AutoFilter = GetAutoFilterCriteria(listObject),
                Sort = GetSort(listObject),
                ColWidths = listObject.ListColumns.ToDictionaryInvariant(v => v.Name, v => (double)v.Range.ColumnWidth)
            };
        }

        /// <summary>
        /// Добавляет на лист таблицу.
        /// Если таблица уже существует, изменяет её.
        /// </summary>
        /// <param name="tableRange">Ячейка, в которой будет размещена левая верхняя ячейка таблицы.</param>
        /// <param name="tableName">Имя таблицы.</param>
        /// <param name="listObjectDefinition">Свойства таблицы.</param>
        /// <returns>Таблица.</returns>
        public static ListObject AddListObject(this Range tableRange, string tableName, ListObjectDefinition listObjectDefinition = null)
        {
            var worksheet = tableRange.Worksheet;
            
            // An existing table with the same name, compared invariantly, is reused. Only its
            // parameters are restored, and screen updating and events stay unchanged on this path.
            ListObject listObject = worksheet.ListObjects.FirstOrDefault(v => v.Name.EqualsInvariant(tableName));
            if (listObject != null)
            {
                RestoreListObjectParameters(listObject, listObjectDefinition);
                return listObject;
            }

            // Screen updating and events are switched off for the creation and restored when the
            // disablers are disposed.
            using (new ScreenUpdateDisabler(() => tableRange.Application))
            using (new EventsDisabler(() => tableRange.Application))
            {
                _Application app = worksheet.Application;
                // The active sheet can be a worksheet or a chart, so at most one of these is
                // non-null. Whichever it is gets reactivated in finally.
                Worksheet activeSheet = app.ActiveSheet as Worksheet;
                Chart activeChart = app.ActiveSheet as Chart;

                //Примечание: скрытие формул при применении стилей происходит, если этот лист активный.
                try
                {
                    // The target sheet must be active while the table is created and styled.
                    worksheet.Activate();
                    // The fourth argument tells Excel whether the first row of the range holds
                    // headers.
                    listObject = worksheet.ListObjects.Add(XlListObjectSourceType.xlSrcRange, tableRange, null, 1);
                    // When no name is given, Excel's default table name is kept.
                    if (!tableName.IsNone())
                    {
                        listObject.Name = tableName;
                    }

                    RestoreListObjectParameters(listObject, listObjectDefinition);
                }
                finally
                {
                    activeSheet?.Activate();
                    activeChart?.Activate();
                }
            }

            return listObject;
        }

        /// <summary>
        /// Восстанавливает параметры <see cref="NetOffice.ExcelApi.ListObject"/>
        /// </summary>
        /// <param name="listObject">Таблица.</param>
        /// <param name="definition">Определение параметров таблицы.</param>
        /// <param name="colWidths">Определение ширины колонок таблицы.</param>
        public static void RestoreListObjectParameters(
            this ListObject listObject,
            ListObjectDefinition definition,
            Dictionary<string, double> colWidths = null)
        {
            if (listObject == null)
            {
                return;
            }

            // Восстановление ширины колонок.
            if (colWidths.HasAny())
            {
                listObject.ListColumns.ForEach(l =>
                {
                    if (colWidths.TryGetValue(l.Name, out var width))
                    {
                        l.Range.ColumnWidth = width;
                    }
                });
            }

            // Восстановление сортировки и фильтров (данные относятся к <see cref="NetOffice.ExcelApi.AutoFilter"/>).
            if (definition == null)
            {
                return;
            }

            // The header range is taken before ShowHeaders is changed, so the same cells can be
            // deleted at 205 once the header row is hidden.
            Range headerRange = listObject.HeaderRowRange;

            listObject.TableStyle = definition.TableStyle;

            // Sort and filters are applied before ShowAutoFilter takes its saved value.
            RestoreSort(listObject, definition.Sort);
            RestoreAutoFilterCriteria(listObject, definition.AutoFilter);
            
            listObject.ShowAutoFilter = definition.ShowAutoFilter;
            listObject.ShowHeaders = definition.ShowHeaders;

            listObject.ShowTableStyleColumnStripes = definition.ShowTableStyleColumnStripes;
            listObject.ShowTableStyleLastColumn = definition.ShowTableStyleLastColumn;
            listObject.ShowTableStyleRowStripes = definition.ShowTableStyleRowStripes;
            listObject.ShowTotals = definition.ShowTotals;

            if (!definition.ShowHeaders)
            {
                headerRange?.Delete();
            }
        }

        /// <summary>
        /// Выполняет сохранение состояния автофильтров.
        /// </summary>
        /// <param name="listObject">Таблица.</param>
        /// <returns>Состояние автофильтров таблицы.</returns>
        private static List<AutoFilterDefinition> GetAutoFilterCriteria(ListObject listObject)
        {
            string[] GetCriteria(object filterCriteria)
            {
                List<string> criteria = new List<string>();

                if (filterCriteria is string cr)
                {
                    criteria.Add(cr);
                }
                else if (filterCriteria is Array criteriaArray)
                {
                    // Arrays coming from COM may have a lower bound other than 0, so the loop uses
                    // the array's own bounds. Items that are not strings are added as null.
                    for (int i = criteriaArray.GetLowerBound(0); i <= criteriaArray.GetUpperBound(0); i++)
                    {
                        criteria.Add(criteriaArray.GetValue(i) as string);
                    }
                }

                return criteria.ToArray();
            }

            // The AutoFilter object is read only while the filter buttons are shown, so they are
            // turned on here and the saved value is put back at 282.
            bool initialShowAutoFilter = listObject.ShowAutoFilter;
            listObject.ShowAutoFilter = true;

            AutoFilter autoFilter = listObject.AutoFilter;
            var result = new List<AutoFilterDefinition>();
            if (autoFilter != null)
            {
                for (int i = 0; i < autoFilter.Filters.Count; i++)
                {
                    // Filters is 1-based and holds one entry per table column in order, so entry i
                    // + 1 belongs to ListColumns[i + 1].
                    var criterium = autoFilter.Filters[i + 1];
                    // Only active filters are kept, and only those whose operator comes no later
                    // than xlFilterValues in the enum.
                    if (criterium.On && criterium.Operator <= XlAutoFilterOperator.xlFilterValues)
                    {
                        string columnName = listObject.ListColumns[i + 1].Name;

                        var afd = new AutoFilterDefinition
                        {
                            ColumnName = columnName,
                            Operator = criterium.Operator,
                        };

                        // Reading Criteria1 or Criteria2 can raise COMException for some filter
                        // kinds. It is swallowed so the filter is still saved, with that criteria
                        // left null.
                        try
                        {
                            if (criterium.Criteria1 != null)
                            {
                                afd.Criteria1 = GetCriteria(criterium.Criteria1);
                            }
                        }
                        catch (COMException)
                        {
                        }

                        try
                        {
                            if (criterium.Criteria2 != null)
                            {
                                afd.Criteria2 = GetCriteria(criterium.Criteria2);
                            }
                        }
                        catch (COMException)
                        {
                        }

                        result.Add(afd);
                    }
                }
            }

            listObject.ShowAutoFilter = initialShowAutoFilter;
            return result;
        }

        /// <summary>
        /// Выполняет восстановление состояния автофильтров.
        /// </summary>
        /// <param name="listObject">Таблица.</param>
        /// <param name="filterCriteria">Состояние автофильтров таблицы.</param>
        private static void RestoreAutoFilterCriteria(ListObject listObject, IEnumerable<AutoFilterDefinition> filterCriteria)
        {
            foreach (AutoFilterDefinition filter in filterCriteria)
            {
                string columnName = filter.ColumnName;
                // Names are compared exactly here. A saved filter for a column that is no longer
                // present is ignored.
                ListColumn filterCol = listObject.ListColumns.FirstOrDefault(col => col.Name == columnName);
                
                if (filterCol != null)
                {
                    if (filter.Criteria1 != null)
                    {
                        // For top/bottom operators and for an unset operator, only Criteria1 is
                        // passed.
                        if (filter.Operator == XlAutoFilterOperator.xlTop10Items ||
                            filter.Operator == XlAutoFilterOperator.xlBottom10Items ||
                            filter.Operator == XlAutoFilterOperator.xlBottom10Percent ||
                            filter.Operator == XlAutoFilterOperator.xlTop10Percent ||
                            filter.Operator == default(XlAutoFilterOperator))
                        {
                            listObject.Range.AutoFilter(filterCol.Index, filter.Criteria1);
                        }
                        else
                        {
                            if (filter.Criteria2 != null)
                            {
                                listObject.Range.AutoFilter(filterCol.Index, filter.Criteria1, filter.Operator, filter.Criteria2);
                            }
                            else
                            {
                                listObject.Range.AutoFilter(filterCol.Index, filter.Criteria1, filter.Operator);
                            }
                        }
                    }
                    else
                    {
                        // A filter without criteria clears filtering on that column.
                        listObject.Range.AutoFilter(filterCol.Index);
                    }
                }
            }
        }

        /// <summary>
        /// Выполняет сохранение состояния сортировок.
        /// </summary>
        /// <param name="listObject">Таблица.</param>
        /// <returns>Состояние сортировок таблицы.</returns>
        private static SortDefinition GetSort(ListObject listObject)
        {
            bool initialShowAutoFilter = listObject.ShowAutoFilter;
            listObject.ShowAutoFilter = true;

            AutoFilter autoFilter = listObject.AutoFilter;
            if (autoFilter != null)
            {
                var xlSort = autoFilter.Sort;

                var result = new SortDefinition
                {
                    Header = xlSort.Header,
                    MatchCase = xlSort.MatchCase,
                    Orientation = xlSort.Orientation,
                    SortMethod = xlSort.SortMethod,
                };

                var fields = new List<SortFieldDefinition>(xlSort.SortFields.Count);
                for (int i = 0; i < xlSort.SortFields.Count; i++)
                {
                    var field = xlSort.SortFields[i + 1];
                    // Key.Column counts from the start of the sheet, so subtracting the table's
                    // first column gives a 0-based index into the table. For example, a table
                    // starting in column C (3) with its key in column E (5) gives index 2, which
                    // is ListColumns[3].
                    int index = field.Key.Column - listObject.Range.Column;

                    // DataOption values outside 0..1 are stored as 0, so only those two values
                    // reach the cast.
                    int dataOption = (int)field.DataOption;
                    if (dataOption < 0 || dataOption > 1)
                    {
                        dataOption = 0;
                    }

                    string columnName = listObject.ListColumns[index + 1].Name;

                    var item = new SortFieldDefinition
                    {
                        ColumnName = columnName,
                        CustomOrder = field.CustomOrder,
                        DataOption = (XlSortDataOption)dataOption,
                        Order = field.Order,
                        Priority = field.Priority,
                        SortOn = field.SortOn
                    };

                    fields.Add(item);
                }

                // The saved filter-button state is put back on both branches before returning.
                result.SortFields = fields.ToArray();
                listObject.ShowAutoFilter = initialShowAutoFilter;
                return result;
            }
            else
            {
                listObject.ShowAutoFilter = initialShowAutoFilter;
                return null;
            }
        }

        /// <summary>
        /// Выполняет восстановление состояния сортировок.
        /// </summary>
        /// <param name="listObject">Таблица.</param>
        /// <param name="sortDefinition">Определение состояния и параметров сортировки.</param>
        public static void RestoreSort(this ListObject listObject, SortDefinition sortDefinition)
        {
            if (listObject == null || sortDefinition == null)
            {
                return;
            }

            // The general sort settings are set before the fields are rebuilt and the sort is
            // applied.
            listObject.Sort.Header = sortDefinition.Header;
            listObject.Sort.MatchCase = sortDefinition.MatchCase;
            listObject.Sort.Orientation = sortDefinition.Orientation;
            listObject.Sort.SortMethod = sortDefinition.SortMethod;

            var sortFields = listObject.Sort.SortFields;

            // Existing sort fields are keyed by column code, and only the first field for each
            // column is kept. This stops ToDictionary from throwing on duplicate columns.
            var keys = sortFields.Select(f => f.Key.ColCode()).Distinct();
            Dictionary<string, SortFieldDefinition> existing = keys.Select(key => sortFields.First(f => f.Key.ColCode() == key)).ToDictionary(f => f.Key.ColCode(), f => new SortFieldDefinition
            {
                DataOption = f.DataOption,
                Order = f.Order,
                Priority = f.Priority,
                SortOn = f.SortOn,
                CustomOrder = f.CustomOrder,
                Range = f.Key
            });

            // A saved field replaces the existing field for the same column. Saved fields whose
            // column name no longer exists in the table are skipped.
            sortDefinition.SortFields.ForEach(f =>
            {
                ListColumn listObjectColumn = listObject.ListColumns.FirstOrDefault(col => col.Name == f.ColumnName);
                if (listObjectColumn != null)
                {
                    f.Range = listObjectColumn.Range;
                    existing[listObjectColumn.Range.ColCode()] = f;
                }
            });

            // The collection is cleared before the merged set is re-added, otherwise fields would
            // be duplicated. Priority is not passed to Add, so the order of adding decides
            // precedence.
            sortFields.Clear();
            existing.ForEach(f => sortFields.Add(f.Value.Range, f.Value.SortOn, f.Value.Order, f.Value.CustomOrder, f.Value.DataOption));

            // Nothing is reordered until Apply runs.
            listObject.Sort.Apply();
        }

        /// <summary>
        /// Выполняет пересчет индекса столбца таблицы от его адреса.
        /// </summary>
        /// <param name="range">Диапазон адреса столбца таблицы.</param>
        /// <returns>Строка с индексом столбца.</returns>
        private static string ColCode(this Range range)
        {
            // The 0-based column number is turned into a string key. The same sheet column always
            // gives the same key, which is what the sort-field merge relies on.
            return (range.Column - 1).DecimalToAny();
        }
    }

    /// <summary>
    /// Параметры обновления таблицы.
    /// </summary>
    class ListObjectUpdateOptions
    {
        private IEnumerable<string> _fields;
        private System.Type _dataType;
        string _firstCellAddress = "A1";

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ListObjectUpdateOptions"/>.
        /// </summary>
        public ListObjectUpdateOptions(IEnumerable<object> data)
        {
            // Null data becomes an empty array, so Data is non-null after construction.
            object[] items = data?.ToArray();
            if (items == null)
            {
                items = Enumerable.Empty<object>().ToArray();
            }

            Data = items;
        }

        /// <summary>
        /// Получает флаг, указывающий, была ли запись адреса первой ячейки изменена.
        /// </summary>
        public bool? FirstCellAddressSet { get; private set; }

        #region Properties

        /// <summary>
        /// Получает или задает ширину полей таблицы.
        /// </summary>
        public IEnumerable<double?> FieldsWidth { get; set; }

        /// <summary>
        /// Получает или задает поля таблицы.
        /// </summary>
        public IEnumerable<string> Fields
        {
            get { return _fields; }
            // The value must not be null, since Where is called on it. A field named "IsEmpty" is
            // always dropped.
            set { _fields = value.Where(f => f != "IsEmpty"); }
        }

        /// <summary>
        /// Получает или задает названия колонок таблицы.
        /// </summary>
        public IEnumerable<string> Captions { get; set; }

        /// <summary>
        /// Получает или задает примечания ячеек таблицы.
        /// </summary>
        public IEnumerable<string> Tooltips { get; set; }

        /// <summary>
        /// Получает или задает форматы отображения колонок таблицы.
        /// </summary>
        public IEnumerable<string> Formats { get; set; }

        /// <summary>
        /// Получает или задает способ сортировки таблицы.
        /// </summary>
        public SortDefinition Sort { get; set; }
        
        /// <summary>
        /// Получает или задает адрес первой ячейки таблицы.
        /// </summary>
        public string FirstCellAddress
        {
            get { return _firstCellAddress; }
            set
            {
                // Only the first non-empty assignment, checked by Is(), decides
                // FirstCellAddressSet. Setting "A1" first gives false, and a later "B2" leaves it
                // false.
                if (value.Is())
                {
                    // Once set, the flag is never changed again because of the ?? operator.
                    FirstCellAddressSet = FirstCellAddressSet ?? _firstCellAddress != value;
                }

                _firstCellAddress = value;
            }
        }

        /// <summary>
        /// Получает или задает параметр, указывающий,
        /// что при определении формы отображения колонок таблицы должны учитываться сложные типы данных,
        /// то есть такие типы данных, которые не поддерживает Excel, но могут отображаться, как одно вложенное свойство.
        /// </summary>
        public bool IgnoreArrayCompatibility { get; set; }

        /// <summary>
        /// Получает или задает режим совмещения с пользовательскими заголовками ячеек.
        /// </summary>
        public DataUsage? CaptionsUsage { get; set; }

        /// <summary>
        /// Получает или задает режим совмещения с пользовательскими примечаниям ячеек.
        /// </summary>
        public DataUsage TooltipsUsage { get; set; }

        /// <summary>
        /// Получает или задает способ отображения заголовков колонок.
        /// </summary>
        public HeaderCaseEnum HeaderCase { get; set; }

        /// <summary>
        /// Получает или задает способ отображения заголовков колонок.
        /// </summary>
        public HeaderTypes? HeaderType { get; set; }

        /// <summary>
        /// Получает или задает флаг, указывающий, что ширина столбцов должна подстраиваться под размер объектов.
        /// </summary>
        public bool AutoFitColumns { get; set; }
        
        /// <summary>
        /// Получает или задает действия по форматированию ячеек таблицы.
        /// </summary>
        public Action<Range> Formatting { get; set; }

        /// <summary>
        /// Получает или задает действия, выполняющиеся непосредственно после создания новой таблицы
        /// (то есть после явного вызова конструктора ListObject).
        /// </summary>
        /// <remarks>
        /// В случае, если таблица уже была создана ранее, то этот метод не будет выполнен. 
        /// </remarks>
        public Action<ListObject> NewListObjectAction { get; set; }

        /// <summary>
        /// Получает или задает действия, выполняющиеся после создания таблицы.
        /// </summary>
        public Action<ListObject> FinalAction { get; set; }
        
        /// <summary>
        /// Получает или задает действия для загрузки данных из постраничного списка.
        /// </summary>
        public Action<ListObjectBinding, ListObjectUpdateOptions, IPagingListForm> PageFetcher { get; set; }

        /// <summary>
        /// Получает или задает флаг, указывающий на то, нужно ли выполнить удаление объекта <see cref="ListObject"/>
        /// перед его добавлением (в случае его существования).
        /// </summary>
        public bool ForceRecreateListObject { get; set; }

        /// <summary>
        /// Получает или задает название новой таблицы.
        /// </summary>
        public string ListObjectName { get; set; }

        #endregion

        /// <summary>
        /// Получает или задает массив данных, указанный в параметрах обновления таблицы.
        /// </summary>
        public object[] Data { get; set; }

        /// <summary>
        /// Получает тип данных таблицы.
        /// </summary>
        public System.Type DataType
        {
            get
            {
                // The runtime type of the first item wins. With no items, the generic arguments of
                // Data's type are tried, and object[] has none, so the explicitly set type is
                // used. Empty data therefore relies on DataType having been set.
                return Data?.FirstOrDefault()?.GetType()
                    ?? Data?.GetType().GetGenericArguments().FirstOrDefault()
                    ?? _dataType;
            }

            set { _dataType = value; }
        }
    }

    /// <summary>
    /// Параметры обновления таблицы.
    /// </summary>
    class ListObjectUpdateOptions<T> : ListObjectUpdateOptions
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ListObjectUpdateOptions{T}"/>.
        /// </summary>
        public ListObjectUpdateOptions() 
            : base(new List<object>()) => DataType = typeof(T);

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ListObjectUpdateOptions{T}"/>.
        /// </summary>
        /// <param name="data">Данные, которые будут отображены в таблице.</param>
        public ListObjectUpdateOptions(IEnumerable<T> data) 
            : base(data?.Cast<object>())
            => DataType = typeof(T);
    }
}
