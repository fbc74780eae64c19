/*
 * Holds one portfolio position row for COM callers, with option sensitivities, strike, spot price,
 * counts, currencies and term. The row can be written to and restored from JSON with
 * Newtonsoft.Json. SetPeriod derives the term in years from two dates, and GetOptionBA maps the
 * row to an underlying code through a fixed lookup table. TryParseJSON reads into a fresh instance
 * and copies it over this one, so a failed parse leaves the current values as they were.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using RennoTra.Log;
using Newtonsoft.Json;


namespace RennoTra
{
    /// <summary>
    /// Строка позиции в портфеле
    /// </summary>
    [Description("Строка позиции в портфеле")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("CC6568CF-AE16-4E23-8B91-F2C8C6BB6FB2")]
    public class PositionReportData : IPositionReportData
    {
        #region Implementation of IPositionReportData
        /// <summary>Код инструмента</summary>
        [Description("Код инструмента")]
        public string InstrumentCode { get; set; }

        /// <summary>ISIN</summary>
        [Description("ISIN")]
        public string Isin { get; set; }

        /// <summary>Тип инструмента</summary>
        [Description("Тип инструмента")]
        public int InstrumentType { get; set; }

        /// <summary>Гамма опциона</summary>
        [Description("Гамма опциона")]
        public double Gamma { get; set; }

        /// <summary>Вега опциона</summary>
        [Description("Вега опциона")]
        public double Vega { get; set; }

        /// <summary>Сигма опциона</summary>
        [Description("Сигма опциона")]
        public double Sigma { get; set; }

        /// <summary>Дельта опциона</summary>
        [Description("Дельта опциона")]
        public double Delta { get; set; }

        /// <summary>Коэффициент отклонения от среднего</summary>
        [Description("Коэффициент отклонения от среднего")]
        public double D1 { get; set; }

        /// <summary>Страйк</summary>
        [Description("Страйк")]
        public double Strike { get; set; }

        /// <summary>Цена спот (ТСС) базового актива</summary>
        [Description("Цена спот (ТСС) базового актива")]
        public double SpotPrice { get; set; }

        /// <summary>Количество контрактов</summary>
        [Description("Количество контрактов")]
        public int Contracts { get; set; }

        /// <summary>Количество базового актива</summary>
        [Description("Количество базового актива")]
        public int Underlyings { get; set; }

        /// <summary>Код валюты</summary>
        [Description("Код валюты")]
        public string CurrencyCode { get; set; }

        /// <summary>Код валюты базового актива</summary>
        [Description("Код валюты базового актива")]
        public string BACurrencyCode { get; set; }

        /// <summary>Срок до погашения (в годах)</summary>
        [Description("Срок до погашения (в годах)")]
        public double Period { get; set; }

        /// <summary>Конвертировать объект в JSON-описание</summary>
        [Description("Конвертировать объект в JSON-описание")]
        public string GetJSON()
        {
            // Serializes every public property with default serializer settings.
            var sw = new StringWriter();
            new JsonSerializer().Serialize(sw, this);
            return sw.ToString();
        }

        /// <summary>Разобрать строку с JSON-описанием</summary>
        /// <param name="jsonValue">JSON-строка</param>
        [Description("Разобрать строку с JSON-описанием")]
        public bool TryParseJSON([Description("JSON-строка")] string jsonValue)
        {
            // Null or empty input returns false at once, with no deserialization and no logging.
            if (string.IsNullOrEmpty(jsonValue))
                return false;

            try
            {
                var sr = new StringReader(jsonValue);
                // Deserializes into a new object rather than into this one, so a failure part-way
                // leaves this instance untouched.
                var positionReportData = (PositionReportData)(new JsonSerializer()).Deserialize(sr, typeof(PositionReportData));
                // A JSON literal null yields null here and is reported as false. Any other object
                // overwrites every property, and properties absent from the JSON overwrite with
                // their default values.
                if (positionReportData != default)
                {
                    Copy(positionReportData);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // Exceptions from malformed JSON or the cast are logged as warnings and turned
                // into false, so they do not reach the caller.
                Logger.WarnException("Ошибка обработки данных из отчета по позициям", e);
                return false;
            }
        }

        /// <summary>Установить свойство Period в соответствии с двумя датами - началом и концом периода (включая концы отрезка)</summary>
        /// <param name="dateFrom">Начальная дата</param>
        /// <param name="dateTo">Конечная дата</param>
        [Description("Установить свойство Period в соответствии с двумя датами - началом и концом периода (включая концы отрезка)")]
        public void SetPeriod([Description("Начальная дата")] DateTime dateFrom, [Description("Конечная дата")] DateTime dateTo)
        {
            // Adds, for each calendar year the interval touches, the days covered in that year
            // (both ends counted) divided by that year's 365 or 366 days.
            double period = 0;
            DateTime thisStart;
            DateTime thisEnd;

            thisStart = dateFrom;
            thisEnd = new DateTime(dateFrom.Year, 12, 31);
            while (thisEnd < dateTo)
            {
                // Convert.ToInt32 rounds a fractional day count from time-of-day parts to a whole
                // day. Example: dateFrom on day 182 of a 365-day year and dateTo on day 90 of the
                // next 365-day year; the loop adds 184/365, then the tail adds 90/365, giving
                // 274/365, about 0.751.
                period = period + (Convert.ToDouble(Convert.ToInt32((thisEnd - thisStart).TotalDays + 1)) / thisEnd.DayOfYear);
                thisStart = new DateTime(thisStart.Year + 1, 1, 1);
                thisEnd = new DateTime(thisStart.Year, 12, 31);
            }

            //Это тоже верно для случая один год
            if (thisStart <= dateTo)
                period = period + (Convert.ToDouble(Convert.ToInt32((dateTo - thisStart).TotalDays + 1)) / new DateTime(dateTo.Year, 12, 31).DayOfYear);

            // Within one year only the tail runs, so two equal dates give 1/365 in a 365-day year.
            // If dateTo is before dateFrom, the tail is skipped and Period becomes 0.
            Period = period;
        }

        /// <summary>Получить двухбуквенный код базового актива опциона</summary>
        [Description("Получить двухбуквенный код базового актива опциона")]
        public string GetOptionBA()
        {
            // Isin must be set, because ToUpper on a null Isin throws; the upper-cased value is
            // used for every comparison below.
            string isin = Isin.ToUpper();
            // An EUR row is resolved by its CurrencyCode; with any other currency it falls through
            // to the table and the fallback.
            if (isin == "EUR")
            {
                if (CurrencyCode == "USD")
                    return "ED";
                if (CurrencyCode == "RUB")
                    return "Eu";
            }

            // Scans the second column and returns the first matching row's code, so for a value
            // listed twice the earlier row wins.
            for (int i = 0; i < _optionBasisActives.GetLength(0); i++)
            {
                if (_optionBasisActives[i, 1] == isin)
                    return _optionBasisActives[i, 0];
            }

            // The fallback joins the upper-cased Isin with BACurrencyCode, so Isin ab with RUB
            // gives ABRUB. With neither match, the result is an empty string.
            if (!string.IsNullOrEmpty(BACurrencyCode))
                return isin + BACurrencyCode;

            return "";
        }

        #endregion
        /// <summary>
        /// Copies all fifteen properties; a property added to the class must also be added here for
        /// TryParseJSON to restore it.
        /// </summary>
        private void Copy(PositionReportData src)
        {
            InstrumentCode = src.InstrumentCode;
            Isin = src.Isin;
            InstrumentType = src.InstrumentType;
            Gamma = src.Gamma;
            Vega = src.Vega;
            Sigma = src.Sigma;
            Delta = src.Delta;
            D1 = src.D1;
            Strike = src.Strike;
            SpotPrice = src.SpotPrice;
            Contracts = src.Contracts;
            CurrencyCode = src.CurrencyCode;
            Period = src.Period;
            BACurrencyCode = src.BACurrencyCode;
            Underlyings = src.Underlyings;
        }

        /// <summary>
        /// Static, so the logger is resolved once for the type rather than for each instance.
        /// </summary>
        private static readonly IAddInLogger Logger = Container.Resolve<IAddInLogger>();

        /// <summary>
        /// Column 0 is the returned code and column 1 the value matched against the upper-cased
        /// Isin, so column 1 entries must be upper case to match. The array is created for each
        /// instance.
        /// </summary>
        private string[,] _optionBasisActives =
        {
            { "MM",   "RU000A0JP7K5" },
            { "MX",   "RU000A0JP7K5" },
            { "RI",   "RU000A0JPEB3" },
            { "AL",   "RU0007252813" },
            { "CH",   "RU0009046510" },
            { "FS",   "RU000A0JPNN9" },
            { "GM",   "RU0007288411" },
            { "GZ",   "RU0007661625" },
            { "HY",   "RU0007661625" },
            { "LK",   "RU0009024277" },
            { "ME",   "RU000A0JR4A1" },
            { "MN",   "RU000A0JKQU8" },
            { "MT",   "RU0007775219" },
            { "NK",   "RU000A0DKVS5" },
            { "NM",   "RU0009046452" },
            { "RN",   "RU000A0J2Q06" },
            { "RT",   "RU0008943394" },
            { "SG",   "RU0009029524" },
            { "SN",   "RU0008926258" },
            { "SP",   "RU0009029557" },
            { "SR",   "RU0009029540" },
            { "TN",   "RU0009091573" },
            { "TT",   "RU0009033591" },
            { "UK",   "RU0007661302" },
            { "VB",   "RU000A0JP5V6" },
            { "Si",   "USD" },
            { "BR",   "BRO" },
            { "GD",   "GLD" },
            { "PT",   "PLT" },
            { "SV",   "SLV" },
            { "PD",   "PLD" }
        };
    }
}
