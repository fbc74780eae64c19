/*
 * Exposes Basel III bank classification over COM through two lookups, one keyed by fininstIds and
 * one by codes. Each takes a required DateTime range and an optional filter string that defaults
 * to null.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using RennoTra.Common;
 
namespace RennoTra
{
    [ComVisible(true), Guid("9860a4d4-1a74-11ea-88a1-186024a4f1ba")]
    public interface IBankBaselComApi
    {
        [Description("Получить классификацию банков по классам Базель III")]
        ITableResult GetBankBaselClassByIds(object fininstIds, DateTime dateFrom, DateTime dateTo, [Optional] [DefaultParameterValue(null)] string filter);

        [Description("Получить классификацию банков по классам Базель III")]
        ITableResult GetBankBaselClassByCodes(object codes, DateTime dateFrom, DateTime dateTo, [Optional] [DefaultParameterValue(null)] string filter);

        ITemplatesTelemetry TemplatesTelemetry { get; }
    }
}
