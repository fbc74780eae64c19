/*
 * Publishes five parameterless reference lookups to COM: the liter list, company and instrument
 * categories, and the types of those categories. Each method hands its reflection metadata, this
 * instance and one provider method group to MakeComCallAsync, then converts the result with
 * GetTableResult. Adding a lookup therefore means adding a provider method, an IDictionaryComApi
 * member and a matching one-line member here.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;
using RennoTra.Common;
using RennoTra.Helpers;

namespace RennoTra
{
    /// <summary>
    /// КОМ-API, связанное с запросами по справочнику.
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера Dictionary")]
    [Guid("06238FAC-611E-4C49-A376-43BEFDCCD3B5")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class DictionaryComApi : BaseComApi, IDictionaryComApi
    {
        /// <summary>
        /// Resolved once per instance at construction and shared by all five lookups.
        /// </summary>
        private readonly IDictionaryComProvider _provider = Container.Resolve<IDictionaryComProvider>();

        /// <summary>
        /// GetCurrentMethod yields this public method, not MakeComCallAsync, because it is
        /// evaluated before that call is made.
        /// </summary>
        [Description("Возвращает справочник литеров")]
        public ITableResult GetLiterList()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetLiterListAsync).GetTableResult();

        [Description("Возвращает категории компаний")]
        public ITableResult GetEmitentCategory()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetEmitentCategoryAsync).GetTableResult();

        [Description("Возвращает категории инструментов")]
        public ITableResult GetFintoolCategory()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetFintoolCategoryAsync).GetTableResult();

        [Description("Возвращает типы категорий компаний")]
        public ITableResult GetEmitentTypeCategory()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetEmitentTypeCategoryAsync).GetTableResult();

        [Description("Возвращает типы категорий инструментов")]
        public ITableResult GetFintoolTypeCategory()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetFintoolTypeCategoryAsync).GetTableResult();
    }
}
