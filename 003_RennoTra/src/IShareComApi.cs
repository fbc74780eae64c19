/*
 * Declares a COM-visible contract with a telemetry property and MoexDividendYield, which takes
 * codes as an untyped object.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;
using RennoTra.Models;
using System.Runtime.Versioning;
using Newtonsoft.Json.Linq;

namespace RennoTra
{
    /// <summary>
    /// COM clients bind to this fixed identifier, so keep it unchanged.
    /// </summary>
    [Guid("2CB1E1AB-04FF-43B5-AE84-E575C0C687AC")]
    [ComVisible(true)]
    public interface IShareComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>Возвращает сведения о дивидендной доходности, получаемые с Московской Биржи</summary>
        [Description("Возвращает сведения о дивидендной доходности, получаемые с Московской Биржи")]
        ITableResult MoexDividendYield(object codes);
    }
}
