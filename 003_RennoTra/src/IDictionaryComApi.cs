/*
 * Exposes reference dictionaries over COM through five parameterless methods, each returning one
 * ITableResult: the liter list, plus category and category-type lists for companies and for
 * instruments. The shared TemplatesTelemetry property sits alongside them.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using RennoTra.Common;
 
namespace RennoTra
{
    [ComVisible(true), Guid("731F17D6-EE5F-4723-8A7A-566A371AF8DA")]
    public interface IDictionaryComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        [Description("Возвращает справочник литеров")]
        ITableResult GetLiterList();

        [Description("Возвращает категории компаний")]
        ITableResult GetEmitentCategory();

        [Description("Возвращает категории инструментов")]
        ITableResult GetFintoolCategory();

        [Description("Возвращает типы категорий компаний")]
        ITableResult GetEmitentTypeCategory();

        [Description("Возвращает типы категорий инструментов")]
        ITableResult GetFintoolTypeCategory();
    }
}
