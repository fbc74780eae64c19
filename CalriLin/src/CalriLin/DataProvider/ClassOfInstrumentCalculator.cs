/*
 * Classifies a security in two steps. GetParametersByData folds a cached instrument record and its
 * risk-group parameters into an InstrumentParams. GetClassOfInstrumentByParams then maps that
 * object to a class name by instrument type and, for bonds, by a ranked list of issuer and
 * security traits. Null inputs give null fields or a null class rather than an exception.
 */
using RennoTra.Models;
using RennoTra.SystemEx;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CalriLin.DataProvider
{
    /// <summary>
    /// Класс ЦБ
    /// </summary>
    public static class ClassOfInstrumentCalculator
    {
        /// <summary>
        /// Параметры
        /// </summary>
        public static InstrumentParams GetParametersByData(this SelectFintoolCacheFieldsEx fintool, IEnumerable<RiskGroupParamsFields> riskGroupParams)
        {
            // Both flags are null when no risk parameters were supplied, and false when parameters
            // exist but none match.
            bool? IsFgup() => riskGroupParams?.Any(v => v.param_name == "ISSUERLEGALFORM" && v.param == "Федеральные государственные унитарные предприятия");
            bool? IsIfo() => riskGroupParams?.Any(v => v.param_name == "ISSUERIFO" && v.param != "0");

            var instrumentParams = new InstrumentParams
            {

                IsFgup = IsFgup(),
                IsIfo = IsIfo(),
                FintoolType = fintool?.fintooltype,
                BorrowerSector = fintool?.borrowersector,
                SecurityType = fintool?.securitytype,
                Securitization = fintool?.securitization,
                FaceFtName = fintool?.faceftname,
                CountryCode = fintool?.issuercountry
            };
            if (fintool != null)
            {
                // IsRegion stays null when the source has no value; any positive value counts as a
                // region.
                if (fintool.isregion != null)
                {
                    instrumentParams.IsRegion = fintool.isregion > 0;
                }
            }
            // Only the S1251 sector is recognised; any other code leaves Sna2008 null.
            if (fintool?.sna2008 == "S1251")
            {
                instrumentParams.Sna2008 = Sna2008.S1251;

            }

            return instrumentParams;
        }

        /// <summary>
        /// Классифация в соответствии с параметрами
        /// </summary>
        public static string GetClassOfInstrumentByParams(this InstrumentParams param)
        {
            if (param == null)
            {
                return null;
            }

            // Arms are tried top to bottom and the first match wins, so the bond rules form a
            // priority order: a bond with IsIfo true and mortgage securitization becomes ЦБ МФО.
            // Take a bond with IsIfo false, no securitization, no S1251 sector, IsFgup false,
            // SecurityType containing Муни, country RU and IsRegion true. It reaches the municipal
            // arm and yields Облигации субъектов РФ; with IsRegion null that arm is skipped. Types
            // matched by no arm give null.
            return param.FintoolType switch
            {
                "Прочие активы" => "Фонд",
                "Ипотечный сертификат" => "ИСУ",
                "Фонд" => "Прочие активы",
                "Акция" => "Акции",
                "Выпуск акции" => "Акции",
                "Депозитарная расписка" => "Акции",
                "Облигация" when param.IsIfo == true => "ЦБ МФО",
                "Облигация" when param.Securitization == "Портфель ипотеки" => "Облигации с ипотечным покрытием",
                "Облигация" when param.Sna2008 == Sna2008.S1251 => "Облигации государственных корпораций",
                "Облигация" when param.IsFgup == true => "Облигации федеральных государственных унитарных предприятий",
                "Облигация" when param.SecurityType != null && param.SecurityType.Contains("Корп") => "Облигации корпоративные",
                "Облигация" when param.SecurityType != null && param.SecurityType.Contains("Муни") && param.CountryCode == "RU" && param.IsRegion != null =>  param.IsRegion == true ? "Облигации субъектов РФ" : "Облигации муниципальные",
                "Облигация" when param.SecurityType != null && param.SecurityType.Contains("Гос") && param.CountryCode == "RU" && param.FaceFtName == "RUB" => "ГЦБ РФ",
                "Облигация" when param.BorrowerSector == "Государственные" => "ОВОЗ",
                _ => null
            };

        }
    }

}
