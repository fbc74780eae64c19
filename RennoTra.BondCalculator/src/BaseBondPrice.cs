/*
 * Holds one immutable bond price value and its date. Subclasses supply only ValueType(), which
 * tells the calculator how to interpret Value().
 */
using System;
using System.ComponentModel;
using Common;

namespace RennoTra.BondCalculator
{
    [Description("Цена облигации")]
    public abstract class BaseBondPrice : IBondPrice
    {
        #region Constructor

        private readonly double _price;
        private readonly DateTime? _date;

        protected BaseBondPrice(double price, object date)
        {
            _price = price;
            // The date arrives as an untyped COM value and is parsed once here into a nullable
            // DateTime.
            _date = BaseParamsParser.Parse<DateTime?>(date, null);
        }

        #endregion

        [Description("Значение цены")]
        public double Value()
        {
            return _price;
        }

        [Description("Тип значения цены")]
        public abstract int ValueType();

        [Description("Дата цены")]
        public object Date()
        {
            return _date;
        }
    }
}
