/*
 * Extended portfolio position row for COM callers. It has the basic row's position, option
 * sensitivity and currency fields, plus option type, expiry date, OTC and data-source flags and
 * base assets per future. SetPeriod turns two dates into a term in years and GetOptionBA looks up
 * an underlying code in a fixed table. Both work as in PositionReportData, except for how the last
 * year's days are counted.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    /// <summary>
    /// Строка позиции в портфеле (расширенная)
    /// </summary>
    [Description("Строка позиции в портфеле (расширенная)")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("F715C774-FD9E-4B27-92D3-605FC9621240")]
    public class PositionReportDataExtended : IPositionReportDataEx
    {
        #region Implementation of IPositionReportDataEx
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

        /// <summary>Цена спот (ТСС) базового актива</summary>
        [Description("Цена спот (ТСС) базового актива")]
        public double SpotPrice { get; set; }

        /// <summary>Количество контрактов</summary>
        [Description("Количество контрактов")]
        public int Contracts { get; set; }

        /// <summary>Код валюты</summary>
        [Description("Код валюты")]
        public string CurrencyCode { get; set; }

        /// <summary>Срок до погашения (в годах)</summary>
        [Description("Срок до погашения (в годах)")]
        public double Period { get; set; }

        /// <summary>Код валюты базового актива</summary>
        [Description("Код валюты базового актива")]
        public string BACurrencyCode { get; set; }

        /// <summary>Количество базового актива</summary>
        [Description("Количество базового актива")]
        public int Underlyings { get; set; }

        /// <summary>Код инструмента</summary>
        [Description("Код инструмента")]
        public string InstrumentCode { get; set; }

        /// <summary>Дельта опциона</summary>
        [Description("Дельта опциона")]
        public double Delta { get; set; }

        /// <summary>Коэффициент отклонения от среднего</summary>
        [Description("Коэффициент отклонения от среднего")]
        public double D1 { get; set; }

        /// <summary>Страйк</summary>
        [Description("Страйк")]
        public double Strike { get; set; }

        /// <summary>Option type (Call, Put)</summary>
        [Description("Option type (Call, Put)")]
        public string TypeOpt { get; set; }

        /// <summary>Expiration date</summary>
        [Description("Expiration date")]
        public DateTime ExpDate { get; set; }

        /// <summary>Is OTC (otherwise Exchange option)</summary>
        [Description("Is OTC (otherwise Exchange option)")]
        public bool IsOtc { get; set; }

        /// <summary>Get option data from MOEX (otherwise from CB report)</summary>
        [Description("Get option data from MOEX (otherwise from CB report)")]
        public bool IsMoex { get; set; }

        /// <summary>Количество единиц базового актива в одном фьючерсном контракте</summary>
        [Description("Количество единиц базового актива в одном фьючерсном контракте")]
        public double BaseAssetsPerFuture { get; set; }

        /// <summary>Установить свойство Period в соответствии с двумя датами - началом и концом периода</summary>
        /// <param name="dateFrom">Начальная дата</param>
        /// <param name="dateTo">Конечная дата</param>
        [Description("Установить свойство Period в соответствии с двумя датами - началом и концом периода")]
        public void SetPeriod([Description("Начальная дата")] DateTime dateFrom, [Description("Конечная дата")] DateTime dateTo)
        {
            // Sums, year by year, the covered days divided by that year's 365 or 366 days; each
            // year closed inside the loop counts both ends of its span.
            double period = 0;
            DateTime thisStart;
            DateTime thisEnd;

            thisStart = dateFrom;
            thisEnd = new DateTime(dateFrom.Year, 12, 31);
            // Each pass closes one calendar year that ends before dateTo and moves thisStart to
            // the next January 1.
            while (thisEnd < dateTo)
            {
                // Convert.ToInt32 rounds a fractional day count from time-of-day parts to a whole
                // number.
                period = period + (Convert.ToDouble(Convert.ToInt32((thisEnd - thisStart).TotalDays + 1)) / thisEnd.DayOfYear);
                thisStart = new DateTime(thisStart.Year + 1, 1, 1);
                thisEnd = new DateTime(thisStart.Year, 12, 31);
            }

            // The final segment counts dateTo minus thisStart without adding one. Example:
            // dateFrom on day 182 of a 365-day year and dateTo on day 90 of the next 365-day year
            // give 184/365 + 89/365 = 273/365, about 0.748. Two equal dates give 0, and dateTo
            // before dateFrom also gives 0.
            if (thisStart <= dateTo)
                period = period + Convert.ToDouble(Convert.ToInt32((dateTo - thisStart).TotalDays)) / new DateTime(dateTo.Year, 12, 31).DayOfYear;

            Period = period;
        }

        /// <summary>Получить двухбуквенный код базового актива опциона</summary>
        [Description("Получить двухбуквенный код базового актива опциона")]
        public string GetOptionBA()
        {
            // Isin must not be null; the upper-cased value is used for every comparison below.
            string isin = Isin.ToUpper();
            // EUR maps by CurrencyCode to ED or Eu; any other currency continues to the table.
            if (isin == "EUR")
            {
                if (CurrencyCode == "USD")
                    return "ED";
                if (CurrencyCode == "RUB")
                    return "Eu";
            }

            // The first match in the second column wins, so for a value listed twice the earlier
            // row's code is returned.
            for (int i = 0; i < _optionBasisActives.GetLength(0); i++)
            {
                if (_optionBasisActives[i, 1] == isin)
                    return _optionBasisActives[i, 0];
            }

            // Otherwise the result is the upper-cased Isin followed by BACurrencyCode, or an empty
            // string if BACurrencyCode is null or empty.
            if (!string.IsNullOrEmpty(BACurrencyCode))
                return isin + BACurrencyCode;

            return "";
        }
        #endregion

        /// <summary>
        /// Column 0 holds the returned code and column 1 the value compared with the upper-cased
        /// Isin. The rows are the same as in PositionReportData, and the array is created for each
        /// instance.
        /// </summary>
        private readonly string[,] _optionBasisActives =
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
