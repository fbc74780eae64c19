using System;
using System.Collections.Generic;
using System.Linq;
using Common;

using RennoTra.Models;

namespace RennoTra.Common
{
    public partial class TableResult
    {
        /// <summary>
        /// Заполняет таблицу: колонки по полям (или по всем свойствам типа записей), записи и коды с ошибками.
        /// </summary>
        /// <param name="source">Записи таблицы</param>
        /// <param name="callInfo">Информация о вызове, из неё берётся текст ошибки</param>
        /// <param name="fields">Поля таблицы; если не заданы - все свойства типа записей</param>
        /// <param name="detectType">Определять тип записей по первой записи; иначе остаётся заданный</param>
        /// <param name="captions">Названия колонок вместо имён полей, по порядку полей</param>
        /// <param name="columnsInfo">Описания и форматы колонок по имени поля</param>
        private void InitTable(IEnumerable<object> source, IErrorMessage callInfo, IEnumerable<string> fields = null,
            bool detectType = true, IEnumerable<string> captions = null, IEnumerable<TableResultColumn> columnsInfo = null)
        {
            _source = source;
            _sourceList = source?.ToList();
            _callInfo = callInfo;
            columnsInfo?.ForEach(v => _columnsInfo[v.Name] = v);

            if (detectType)
            {
                _tableType = _sourceList?.FirstOrDefault(v => v != null)?.GetType();
            }
            _name = GetDefaultTableName();

            var properties = _tableType?.GetPropertiesDict();
            _fields = fields?.ToList()
                ?? properties?.Keys.Where(v => !_exclude.Contains(v)).ToList();
            if (properties == null || _fields == null)
            {
                return;
            }

            var captionsList = captions?.ToList();
            _fields.ForEach((field, index) =>
            {
                if (properties.TryGetValue(field, out var prop))
                {
                    _columns.Add(CreateColumn(prop, _columns.Count, captionsList?.ElementAtOrDefault(index)));
                }
            });

            _rows.AddRange(_sourceList.Select(v => (ITableResultRow)new TableResultRow(this, v, properties)));
            _codesErrors.AddRange(_sourceList.OfType<IRequestedCode>()
                .Where(v => v.RequestedCodeError.Is())
                .Select(v => (ITableResultRow)new TableResultRow(this, v)));
        }
    }
}
