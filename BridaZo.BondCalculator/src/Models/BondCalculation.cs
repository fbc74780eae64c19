using System;
using BridaZo.BondCalculator.Extensions;
using BridaZo.Common;

namespace BridaZo.BondCalculator.Models
{
    /// <summary>
    ///     Данные для расчета
    /// </summary>
    public class BondCalculation
    {
        private readonly CalculationDto _calculation;

        private readonly string _code;

        private readonly Bond _bond;

        private readonly ReferencePoint _point;

        /// <summary>
        /// The code may be null; only the calculation, the bond and the point are checked.
        /// </summary>
        public BondCalculation(CalculationDto calculation,
            Bond bond,
            ReferencePoint point,
            string code)
        {
            _calculation = calculation ?? throw new ArgumentNullException(nameof(calculation));
            _bond = bond ?? throw new ArgumentNullException(nameof(bond));
            _point = point ?? throw new ArgumentNullException(nameof(point));
            // Stored as given and returned unchanged by EventType.
            _code = code;
        }

        /// <summary>
        ///     Доходность
        /// </summary>
        public double Yield => _calculation.Yield;

        /// <summary>
        ///     Номинальная доходность
        /// </summary>
        public double NominalYield => _calculation.NominalYield;

        /// <summary>
        ///     Текущая доходность
        /// </summary>
        public double CurrentYield => _calculation.CurrentYield;

        /// <summary>
        ///     Простая доходность
        /// </summary>
        public double SimpleYield => _calculation.SimpleYield;

        /// <summary>
        ///     Безразмерная доходность
        /// </summary>
        public double InvariantYield => Math.Log(1 + _calculation.Yield);

        /// <summary>
        ///     Квадратичная изменчивость CF
        /// </summary>
        public double CashFlowVariance => _calculation.CashFlowVariance;

        /// <summary>
        ///     G-spread
        /// </summary>
        public double Gspread => _calculation.Gspread;

        /// <summary>
        ///     Z-spread
        /// </summary>
        public double Zspread => _calculation.Zspread;

        /// <summary>
        ///     Дюрация
        /// </summary>
        public double Duration => _calculation.Duration;

        /// <summary>
        ///     Дюрация, рассчитанная по G-кривой
        /// </summary>
        public double EffectiveDuration => _calculation.EffectiveDuration;

        /// <summary>
        ///     Выпуклость
        /// </summary>
        public double Convexity => _calculation.Convexity;

        /// <summary>
        ///     Выпуклость, рассчитанная по G-кривой
        /// </summary>
        public double EffectiveConvexity => _calculation.EffectiveConvexity;

        /// <summary>
        ///     Дата события в базисе которого считается облигация
        /// </summary>
        public DateTime EventDate => _point.GetDate();

        /// <summary>
        ///     Код опорной точки расчетного события по облигации
        /// </summary>
        public string EventType => _code;

        /// <summary>
        ///     Модифицированная дюрация
        /// </summary>
        public double ModifiedDuration => Math.Abs(1 + _calculation.Yield) > Double.Epsilon ? _calculation.Duration / (1 + _calculation.Yield) : 0;

        /// <summary>
        ///     Модифицированная дюрация, рассчитанная по G-кривой
        /// </summary>
        public double ModifiedDurationGCurve => _calculation.EffectiveDuration;

        /// <summary>
        ///     Модифицированная выпуклость
        /// </summary>
        public double ModifiedConvexity => Math.Abs(1 + _calculation.Yield) > Double.Epsilon ? _calculation.Convexity / Math.Pow(1 + _calculation.Yield, 2) : 0;

        /// <summary>
        ///     Модифицированная выпуклость, рассчитанная по G-кривой
        /// </summary>
        public double ModifiedConvexityGCurve => _calculation.EffectiveConvexity;

        /// <summary>
        ///     Чистая цена, % к номиналу
        /// </summary>
        public double NetPricePercent => Math.Abs(_bond.CurrentFaceValue) > Double.Epsilon ? NetPrice / _bond.CurrentFaceValue * 100 : 0;

        /// <summary>
        ///     Грязная цена, % к номиналу
        /// </summary>
        public double FullPricePercent => Math.Abs(_bond.CurrentFaceValue) > Double.Epsilon ? FullPrice / _bond.CurrentFaceValue * 100 : 0;

        /// <summary>
        ///     Чистая цена
        /// </summary>
        public double NetPrice => _bond.FullPrice - _bond.AccruedInterest;

        /// <summary>
        ///     Грязная цена
        /// </summary>
        public double FullPrice => _bond.FullPrice;

        /// <summary>
        ///     Номинал облигации (начальный)
        /// </summary>
        public double FaceValue => _bond.FaceValue;

        /// <summary>
        ///     Цена Номинала %
        /// </summary>
        public double FaceValuePercent => _bond.FaceValuePercent;

        /// <summary>
        ///     Накопленный купонный доход % к текущему непогашенному номиналу
        /// </summary>
        public double AccruedInterestPercent => _bond.AccruedInterestPercent;

        /// <summary>
        ///     НКД, в валюте номинала
        /// </summary>
        public double AccruedInterest => _bond.AccruedInterest;
    }
}
