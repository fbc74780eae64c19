/*
 * Combines a fintool record and a price snapshot into one read-only view of a bond. Price figures
 * pass through from BondPrice. Percentage figures are derived from them with a guard against a
 * zero divisor: a current face of 800 against a face of 1000 gives 80, and a zero face gives 0.
 * GetBasis maps the fintool's basis code string to a Basis object.
 */
using System;
using BridaZo.BondCalculator.Consts;
using BridaZo.Common;

namespace BridaZo.BondCalculator.Models
{
    /// <summary>
    ///     Облигация
    /// </summary>
    public class Bond
    {
        private readonly FintoolDto _fintool;
        /// <summary>
        /// Stored by reference and read on each property access, so later edits to this BondPrice
        /// show through the properties.
        /// </summary>
        private readonly BondPrice _price;

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="fintool">Инструмент</param>
        /// <param name="price">Цена</param>
        public Bond(FintoolDto fintool, BondPrice price)
        {
            // Price is checked before fintool, so when both are null the exception names price.
            _price = price ?? throw new ArgumentNullException(nameof(price));
            _fintool = fintool ?? throw new ArgumentNullException(nameof(fintool));
        }

        /// <summary>
        ///     Инструмент
        /// </summary>
        public FintoolDto Fintool => _fintool;

        /// <summary>
        ///     Дата расчётная
        /// </summary>
        public DateTime CalcDate => _price.Date;

        /// <summary>
        ///     Цена полная
        /// </summary>
        public double FullPrice => _price.FullPrice;

        /// <summary>
        ///     текущая непогашенная номинальная стоимость
        /// </summary>
        public double CurrentFaceValue => _price.CurrentFaceValue;

        /// <summary>
        ///     начальная номинальная стоимость
        /// </summary>
        public double FaceValue => _price.FaceValue;

        /// <summary>
        ///     Цена номинала %
        /// </summary>
        public double FaceValuePercent => Math.Abs(_price.FaceValue) > Double.Epsilon ? _price.CurrentFaceValue / _price.FaceValue * 100 : 0;

        /// <summary>
        ///     Накопленный купонный доход
        /// </summary>
        public double AccruedInterest => _price.AccruedInterest;

        /// <summary>
        ///     НКД, % к номиналу
        /// </summary>
        public double AccruedInterestPercent => Math.Abs(_price.CurrentFaceValue) > Double.Epsilon ? _price.AccruedInterest / _price.CurrentFaceValue * 100 : 0;

        /// <summary>
        ///     Получить базис для расчетов
        /// </summary>
        public Basis GetBasis()
        {
            // Codes must match the BasisConsts strings exactly, including case and spacing:
            // "act/act ISDA" maps to the ISDA basis, while "ACT/ACT" falls through to the unknown
            // basis.
            switch (_fintool.Basis)
            {
                case BasisConsts.BasisAct365:
                    return Basis.GetAct365Basis();
                case BasisConsts.Basis30Eover360:
                    return Basis.Get30Eover360Basis();
                case BasisConsts.BasisActAct:
                    // Only act/act is built from the fintool itself; every other code maps to a
                    // parameterless factory.
                    return Basis.GetActActBasis(_fintool);
                case BasisConsts.BasisAct360:
                    return Basis.GetAct360Basis();
                case BasisConsts.Basis30over360:
                    return Basis.Get30over360Basis();
                case BasisConsts.BasisActActISDA:
                    return Basis.GetActActISDABasis();
                case BasisConsts.Basis30over360German:
                    return Basis.Get30over360GermanBasis();
                case BasisConsts.BasisAct365L:
                    return Basis.GetAct365LBasis();
                case BasisConsts.BasisNL365:
                    return Basis.GetNL365Basis();
                case BasisConsts.BasisAct366:
                    return Basis.GetAct366Basis();
            }

            // Null, empty or unlisted codes reach this line and get the unknown basis rather than
            // an exception.
            return Basis.GetUnknownBasis();
        }
    }
}
