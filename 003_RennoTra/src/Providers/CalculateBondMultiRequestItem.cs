/*
 * Plain data holders for a group bond calculation request: each item carries an instrument id, an
 * input value with its type, coupon forecasts as date and rate pairs, flags, a tax model and a
 * commission.
 */
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Requests.V2.Bond;

namespace RennoTra.Providers
{
    /// <summary>
    /// Инструмент запроса группового расчета облигаций (CalculateBondMultiRequest.items)
    /// </summary>
    public class CalculateBondMultiRequestItem
    {
        public string id { get; set; }
        public decimal value { get; set; }
        public CalculateBondValueType valueType { get; set; }
        public IEnumerable<CalculateBondMultiForecast> couponForecasts { get; set; }
        public bool usePayDate { get; set; }
        public bool isCloseRegister { get; set; }
        public int taxModel { get; set; }
        /// <summary>
        /// Nullable, so an item may leave the commission unset.
        /// </summary>
        public decimal? commission { get; set; }
    }

    /// <summary>
    /// Прогноз купона: дата и ставка
    /// </summary>
    public class CalculateBondMultiForecast
    {
        public DateTime couponDate { get; set; }
        /// <summary>
        /// Nullable, so a forecast may give a coupon date without a rate.
        /// </summary>
        public decimal? couponRate { get; set; }
    }
}
