/*
 * Wraps one schedule event as a reference point of a given type, producing its short code and the
 * date it is evaluated at. The date comes from a field chosen by type or from the selector passed
 * in, and Price is fixed at construction with a default of zero.
 */
using System;
using BridaZo.BondCalculator.Consts;
using BridaZo.BondCalculator.Models;
using BridaZo.Common.Enums;

namespace BridaZo.BondCalculator {
    public class ReferencePoint {

        /// <summary>
        /// GetDate uses this only for types other than Sell and Rate.
        /// </summary>
        private readonly Func<TimeTableFieldsDto, DateTime?> _payDateSelector;
        private readonly double _price;

        /// <summary>
        /// Создаёт объект <c>ReferencePoint</c> с заданными свойствами.
        /// </summary>
        /// <param name="timeTableEvent">Соответствующее событие ТГП.</param>
        /// <param name="eventType">Тип отсчётной точки-события.</param>
        /// <param name="payDateSelector">Функция выбора даты выплаты события.</param>
        /// <param name="price">Цена.</param>
        public ReferencePoint(
            TimeTableFieldsDto timeTableEvent,
            ReferencePointType eventType,
            Func<TimeTableFieldsDto, DateTime?> payDateSelector,
            double price = 0d
            ) {
            Event = timeTableEvent;
            Type = eventType;
            _payDateSelector = payDateSelector;
            _price = price;
        }
        public TimeTableFieldsDto Event { get; private set; }
        public ReferencePointType Type { get; private set; }

        public double Price { get { return _price; } }

        /// <summary>
        /// Создаёт приставку кода точки. Например: 'F2'.
        /// </summary>
        /// <param name="number">Порядковый номер точки в группе.</param>
        /// <returns></returns>
        internal string GetPointCode(int number) {
            // Call, Offer and Rate append the ordinal number to their letter; Mty and Sell ignore
            // number and give the letter alone; None and any other value give an empty string.
            switch (Type) {
                case ReferencePointType.None:
                    return string.Empty;
                case ReferencePointType.Call:
                    return $"{ReferencePointLetter.Call}{number}";
                case ReferencePointType.Offer:
                    return $"{ReferencePointLetter.Offer}{number}";
                case ReferencePointType.Rate:
                    return $"{ReferencePointLetter.Rate}{number}";
                case ReferencePointType.Mty:
                    return $"{ReferencePointLetter.Maturity}";
                case ReferencePointType.Sell:
                    return $"{ReferencePointLetter.Sell}";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Возвращает дату события рассчётной точки.
        /// </summary>
        public DateTime GetDate() {
            // Each branch reads a nullable date with .Value, so a missing date in the chosen
            // source throws InvalidOperationException rather than returning a default.
            if (Type == ReferencePointType.Sell)
                return Event.EventDate.Value;
            if (Type == ReferencePointType.Rate)
                return Event.RateDate.Value;
            return _payDateSelector.Invoke(Event).Value;
        }
    }
}
