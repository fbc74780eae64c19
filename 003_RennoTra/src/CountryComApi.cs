/*
 * Exposes country and currency reference lookups to COM clients. Each public method passes its own
 * reflection metadata, this instance, a provider method group and its arguments to
 * MakeComCallAsync, then converts the outcome with GetTableResult.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;
using RennoTra.Common;
using RennoTra.Helpers;

namespace RennoTra
{
    /// <summary>
    /// КОМ-API, связанное с запосами в справочники стран.
    /// </summary>
    [Description("Предоставляет доступ к справочникам стран")]
    [Guid("1D430722-F34E-4605-AE30-7897BC313D64")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CountryComApi : BaseComApi, ICountryComApi
    {
        /// <summary>
        /// Resolved in the field initializer, so this happens once per instance at construction and
        /// both methods share it.
        /// </summary>
        private readonly ICountryComProvider _provider = Container.Resolve<ICountryComProvider>();

        [Description("Возвращает список стран")]
        public ITableResult GetCountries([Optional] [DefaultParameterValue(null)] object codes)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCountriesAsync, codes).GetTableResult();

        /// <summary>
        /// When a COM caller omits addKKV it becomes true, while omitted codes and date arrive as
        /// null.
        /// </summary>
        [Description("Возвращает список валют")]
        public ITableResult GetCurrencies([Optional] [DefaultParameterValue(null)] object codes, [Optional] [DefaultParameterValue(null)] object date, [Optional] [DefaultParameterValue(true)] bool addKKV)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCurrenciesAsync, codes, date, addKKV).GetTableResult();
    }
}
