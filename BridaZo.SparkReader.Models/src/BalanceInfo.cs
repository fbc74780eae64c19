namespace BridaZo.SparkReader.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Built in code from parsed FinPeriod data; year and dates stay strings.
    /// </summary>
    public class BalanceInfo
    {
        /// <summary>
        /// Year
        /// </summary>
        public string Year { get; set; }

        /// <summary>
        /// DateBegin
        /// </summary>
        public string DateBegin { get; set; }

        /// <summary>
        /// DateEnd
        /// </summary>
        public string DateEnd { get; set; }

        /// <summary>
        /// Forms
        /// </summary>
        public IEnumerable<FinanceForm> Info { get; set; }
    }

    /// <summary>
    /// Typed form of a Finance String row; Code and IdFinPok are ints and Value is a decimal.
    /// </summary>
    public class FinanceForm
    {
        /// <summary>
        /// Форма
        /// </summary>
        public string Form { get; set; }

        /// <summary>
        /// Раздел
        /// </summary>
        public string Section { get; set; }

        /// <summary>
        /// Название
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Код
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// Значение
        /// </summary>
        public decimal Value { get; set; }

        /// <summary>
        /// IdFinPok
        /// </summary>
        public int IdFinPok { get; set; }
    }
}
