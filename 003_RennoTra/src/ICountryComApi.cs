/*
 * Exposes country and currency reference lists over COM. Both lookups accept an optional codes
 * filter, and the currency list also takes an optional date and an addKKV flag that defaults to
 * true.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using RennoTra.Common;
 
namespace RennoTra
{
    [ComVisible(true), Guid("0AA8E56E-1569-4982-8E9F-30AD0BC6748D")]
    public interface ICountryComApi
    {
        [Description("Возвращает список стран")]
        ITableResult GetCountries([Optional] [DefaultParameterValue(null)] object codes);

        [Description("Возвращает список валют")]
        ITableResult GetCurrencies([Optional] [DefaultParameterValue(null)] object codes, [Optional] [DefaultParameterValue(null)] object date, [Optional] [DefaultParameterValue(true)] bool addKKV);

        ITemplatesTelemetry TemplatesTelemetry { get; }
    }
}
