using System.Collections.Generic;
using System.Linq;
using Common;
using RennoTra.Models;
using NetOffice.ExcelApi;
using System;

namespace RennoTra.Commands
{
    internal static class CommandsExt
    {
        // The tables' bindings are saved under their commands' full names.
        private static readonly string INSTRUMENTS_DATA_SOURCE = typeof(SearchHandler.ReferenceParams).FullName;
        private static readonly string COMPANIES_DATA_SOURCE = typeof(SearchHandler.Companies).FullName;
        
        public static ListObjectUpdateOptions GetCommonOptions<TFields, TData>(this IEnumerable<TFields> allFields,
            IEnumerable<TData> data, IFullHeader settings)
            where TFields : BaseColumns, new()
        {
            return GetCommonOptions<TData>(
                GetSelectedTuple(allFields.GetSelected(settings.SelectedFields),
                    settings.HeaderType), data, settings);
        }

        /// <summary>
        /// Получить значения полей выбранных колонок.
        /// </summary>
        /// <typeparam name="T">Тип выбранного поля.</typeparam>
        /// <param name="allData">Все поля (доступные пользователю в этой команде).</param>
        /// <param name="selectedCodes">Коды выбранных полей.</param>
        /// <param name="header">Тип заголовка колонки для вытаскивания из данных.</param>
        /// <returns>Определенные для библиотеки характеристики выбранных колонок.</returns>
        public static SelectedTuple GetSelectedTuple<T>(this IEnumerable<T> allData, IEnumerable<string> selectedCodes, 
            HeaderTypes? header = HeaderTypes.WithUnits)
            where T : BaseColumns, new()
        {
            //параметры, задаваемые для библиотеки
            return GetSelectedTuple(allData.GetSelected(selectedCodes), header);
        } 
        
        /// <summary>
        /// Получить значения полей выбранных колонок.
        /// </summary>
        /// <typeparam name="T">Тип выбранного поля.</typeparam>
        /// <param name="selected">Выбранные колонки.</param>
        /// <param name="header">Тип заголовка колонки для вытаскивания из данных.</param>
        /// <returns>Определенные для библиотеки характеристики выбранных колонок.</returns>
        public static SelectedTuple GetSelectedTuple<T>(this IEnumerable<T> selected, HeaderTypes? header = HeaderTypes.WithUnits)
            where T : BaseColumns, new()
        {
            // Null entries give a null caption here, but the tooltip and later lines dereference v
            // and would throw.
            var captions = (from v in selected
                select v?.GetHeader(header)).ToArray();
            // With no tooltip, the field code is shown instead.
            var tooltips = (from v in selected
                select v.GetToolTip(header) ?? v.Code).ToArray();
            var formats = (from v in selected
                select v.NumberFormat).ToArray();
            var codes = (from v in selected
                select v.Code).ToArray();
            // DbColumn overrides the code as the data member name when set.
            var modelFields = (from v in selected
                select v.DbColumn ?? v.Code).ToArray();
            var widths = (from v in selected
                select v.Width).ToArray();

            // All arrays keep the order of the selection, so the entries at the same index
            // describe the same column.
            return new SelectedTuple
            {
                Captions = captions,
                Tooltips = tooltips,
                Formats = formats,
                Codes = codes,
                ModelFields = modelFields,
                Widths = widths
            };
        }
        /// <summary>
        /// Получить базовые характеристики колонок по умолчанию.
        /// </summary>
        /// <typeparam name="T">Тип колонок.</typeparam>
        /// <param name="selected">Характеристики выбранных полей.</param>
        /// <param name="data">Отображаемые данные.</param>
        /// <param name="settings">Настройки.</param>
        /// <returns></returns>
        public static ListObjectUpdateOptions GetCommonOptions<T>(this SelectedTuple selected,
            IEnumerable<T> data, IFullHeader settings)
        {
            // Null data gives options with columns only and no rows.
            var options = new ListObjectUpdateOptions(data != null ? data.Cast<object>() : null)
            {
                Fields = selected.ModelFields, // возвращаемый в библиотеку код
                FieldsWidth = selected.Widths, // ширина
                Formats = selected.Formats, // формат
                Captions = selected.Captions, // заголовок
                Tooltips = selected.Tooltips, // тултип
                TooltipsUsage = settings != null ? settings.GetTooltipsUsage() : DataUsage.None,
                HeaderType = settings?.HeaderType ?? default(HeaderTypes),
                DataType = typeof(T), // тип данных
            };
            // The start cell is copied only when the settings implement IOutput.
            if (settings is IOutput output)
                options.FirstCellAddress = output.FirstCellAddress;
            return options;
        }
        
        
        /// <summary>
        /// Получить базовые характеристики колонок по умолчанию.
        /// </summary>
        /// <typeparam name="T">Тип колонок.</typeparam>
        /// <param name="selected">Характеристики выбранных полей.</param>
        /// <param name="settings">Настройки.</param>
        /// <returns></returns>
        public static ListObjectUpdateOptions GetCommonOptions<T>(this SelectedTuple selected, 
             IFullHeader settings)
        {
            return selected.GetCommonOptions<T>(null, settings);
        }

        /// <summary>
        /// Получить базовые характеристики колонок по умолчанию.
        /// </summary>
        /// <typeparam name="T">Тип колонок.</typeparam>
        /// <param name="data">Отображаемые данные.</param>
        /// <param name="selected">Характеристики выбранных полей.</param>
        /// <returns></returns>
        public static ListObjectUpdateOptions GetCommonOptions<T>(this SelectedTuple selected, IEnumerable<T> data)
        {
            return selected.GetCommonOptions(data, null);
        }

        public static DataUsage GetTooltipsUsage(this IDefaultHeaderSettings settings)
        {
            
            // A null WithTooltips counts as off.
            return settings.WithTooltips is true 
                ? DataUsage.Add 
                : DataUsage.None;
        }

        /// <summary>
        /// Получить типизированные идентификаторы инструментов выбранных в связанном диапазоне.
        /// Если связанного диапазона нет, то возвращает null.
        /// </summary>
        public static TypedId[] GetSelectedInstruments(this Worksheet ws)
        {
            // Returns null when the sheet has no instruments table.
            if (ws.GetListObjectBinding(INSTRUMENTS_DATA_SOURCE) == null) return null;
            var selected = EfirCommands.GetSelectedInstruments(ws.Application);

            return selected?.ToTypedIds();
        }

        /// <summary>
        /// Получить типизированные идентификаторы компаний выбранных в связанном диапазоне.
        /// Если связанного диапазона нет, то возвращает null.
        /// </summary>
        public static TypedId[] GetSelectedCompanies(this Worksheet ws)
        {
            // Same as above, for a companies table.
            if (ws.GetListObjectBinding(COMPANIES_DATA_SOURCE) == null) return null;
            var selected = EfirCommands.GetSelectedCompanies(ws.Application);

            return selected?.ToTypedIds();
        }

        #region Types

        /// <summary>
        /// Parallel sequences with one entry per selected column.
        /// </summary>
        internal class SelectedTuple
        {
            public IEnumerable<string> Captions { get; set; }
            public IEnumerable<string> Tooltips { get; set; }
            public IEnumerable<string> Formats { get; set; }
            public IEnumerable<string> Codes { get; set; }
            public IEnumerable<string> ModelFields { get; set; }
            public IEnumerable<double?> Widths { get; set; }
        }
        #endregion
    }
}
