using Efir.DataHub.Models.Requests.V2.Bond;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    /// <summary>
    /// Провайдер для работы с расчетом бонда
    /// </summary>
    public interface IBondCalcProvider
    {
        /// <summary>
        /// Функция BridaZoApi.GetBondCalc
        /// </summary>
        /// <param name="id">код фин. инструмента, требуемый для расчета параметр, содержащий типизированные данные</param>
        /// <param name="date">дата расчета</param>
        /// <param name="value">значение для расчета</param>
        /// <param name="valueType">тип значения: 0 - цена 1 - доходность 2 - объем вложений</param>
        /// <param name="rateNew">процентная ставка для облигаций с плавающей ставкой</param>
        /// <param name="fields">массив выходных полей.
        /// Имена полей должны быть из списка: EventDate, PayDate, Coupons, Face, YieldEffective, Current, AccInt, Cost
        /// </param>
        /// <param name="periods">определяет будущие события, которые надо учитывать
        /// null -  все будущие события до погашения включительно;
        /// forecast - только те события, для которых указаны ставки или ставки не требуются(купоны с фиксированной ставкой) + погашение;
        /// all - только те события, для которых указаны ставки или ставки не требуются(купоны с фиксированной ставкой)
        /// </param>
        /// <param name="couponForecast">массив ставок для выплат с плавающей ставкой,
        /// если указано значение "all" в параметре periods, тогда может быть пустым</param>
        /// <param name="couponBinding">привязка задаваемых ставок кол-ву купонных выплат.
        /// в виде массива {стандартная ставка},{размер купонного периода в днях}
        /// например, {50,364}
        /// возможно задание величины {50,364} - 50% годовых, для купонной выплаты, сделанной после 364 дней пользования облигацией.</param>
        /// <returns>Значения полей запрошенных в fields, или котируемые характеристики облигации</returns>
        [Obsolete("До удаления BridaZoApi.GetBondCalc")]
        Task<object[,]> GetBondCalcAsync(string id, DateTime date, decimal value, CalculateBondValueType valueType,
            decimal? rateNew, string[] fields, CalculateBondPeriods periods, double[] couponForecast, object[] couponBinding);

        /// <summary>
        /// Функция BridaZoApi.GetBondCalcAdv
        /// </summary>
        /// <param name="id">код фин. инструмента, требуемый для расчета параметр, содержащий типизированные данные</param>
        /// <param name="date">дата расчета</param>
        /// <param name="value">значение для расчета</param>
        /// <param name="valueType">тип значения: 0 - цена 1 - доходность 2 - объем вложений</param>
        /// <param name="rateNew">процентная ставка для облигаций с плавающей ставкой</param>
        /// <param name="fields">массив выходных полей.
        /// Имена полей должны быть из списка: EventDate, PayDate, Coupons, Face, YieldEffective, Current, AccInt, Cost</param>
        /// <param name="periods">определяет будущие события, которые надо учитывать
        /// null -  все будущие события до погашения включительно;
        /// forecast - только те события, для которых указаны ставки или ставки не требуются(купоны с фиксированной ставкой) + погашение;
        /// all - только те события, для которых указаны ставки или ставки не требуются(купоны с фиксированной ставкой)</param>
        /// <param name="couponForecast">массив ставок для выплат с плавающей ставкой,
        /// если указано значение "all" в параметре periods, тогда может быть пустым</param>
        /// <param name="couponBinding">привязка задаваемых ставок кол-ву купонных выплат.
        /// в виде массива {стандартная ставка},{размер купонного периода в днях}
        /// например, {50,364}
        /// возможно задание величины {50,364} - 50% годовых, для купонной выплаты, сделанной после 364 дней пользования облигацией.</param>
        /// <param name="usePayDate">использовать дату поступления средств по оферте или моменту досрочного погашения для расчета количества дней, прошедших с момента выплаты последнего купона до расчетной даты для определения НКД и СЧ.
        /// Если true, то для расчета НКД и СЧ в качестве последнего для расчетной даты купета будет браться дата выполнения оферты или досрочного погашения.
        /// Имеет смысл указывать, когда расчетная дата меньше даты выполнения оферты или досрочного погашения.
        /// По умолчанию false.
        /// </param>
        /// <param name="isCloseRegister">учитывать ли закрытие реестра: true, если закрытие реестра учитывается в массиве 'dividends'.</param>
        /// <param name="taxModel">Модель налогообложения</param>
        /// <param name="commission">Брокерская комиссия (0..1), null = комиссия не учитывается</param>
        /// <returns>Значения полей запрошенных в fields, или котируемые характеристики облигации</returns>
        [Obsolete("До удаления BridaZoApi.GetBondCalcAdv")]
        Task<object[,]> GetBondCalcAdvAsync(string id, DateTime date, decimal value, CalculateBondValueType valueType,
            decimal? rateNew, string[] fields, CalculateBondPeriods periods, double[] couponForecast, object[] couponBinding,
            bool usePayDate, bool isCloseRegister, int taxModel, int? commission);

        /// <summary>
        /// Функция GetUniversalBondCalc
        /// </summary>
        /// <param name="id">код фин. инструмента, требуемый для расчета параметр, содержащий типизированные данные</param>
        /// <param name="date">дата расчета</param>
        /// <param name="value">значение для расчета</param>
        /// <param name="valueType">тип значения: 0 - цена 1 - доходность 2 - объем вложений</param>
        /// <param name="rateNew">процентная ставка для облигаций с плавающей ставкой</param>
        /// <param name="periods">определяет будущие события, которые надо учитывать
        /// 0 - все будущие события до погашения включительно
        /// 3 - только те события, для которых указаны ставки или ставки не требуются(купоны с фиксированной ставкой) + погашение
        /// 1 - только те события, для которых указаны ставки или ставки не требуются(купоны с фиксированной ставкой)
        /// </param>
        /// <param name="couponForecast">массив ставок для выплат с плавающей ставкой,
        /// если указано значение "all" в параметре periods, тогда может быть пустым</param>
        /// <param name="couponBinding">привязка задаваемых ставок кол-ву купонных выплат.
        /// в виде массива {стандартная ставка},{размер купонного периода в днях}
        /// например, {50,364}
        /// возможно задание величины {50,364} - 50% годовых, для купонной выплаты, сделанной после 364 дней пользования облигацией.</param>
        /// <param name="usePayDate">использовать дату поступления средств по оферте или моменту досрочного погашения для расчета количества дней, прошедших с момента выплаты последнего купона до расчетной даты для определения НКД и СЧ.
        /// Если true, то для расчета НКД и СЧ в качестве последнего для расчетной даты купета будет браться дата выполнения оферты или досрочного погашения.
        /// Имеет смысл указывать, когда расчетная дата меньше даты выполнения оферты или досрочного погашения.
        /// По умолчанию false.
        /// </param>
        /// <param name="isCloseRegister">учитывать ли закрытие реестра: true, если закрытие реестра учитывается в массиве 'dividends'.</param>
        /// <param name="taxModel">Модель налогообложения</param>
        /// <param name="commission">Брокерская комиссия (0..1), null = комиссия не учитывается</param>
        /// <returns>Перечень расчетных значений и котируемых характеристик облигации</returns>        
        Task<IEnumerable<CalculateBondExFieldsNoError>> GetUniversalBondCalcAsync(TypedId id, DateTime date, decimal value, CalculateBondValueType valueType,
                decimal? rateNew, CalculateBondPeriods periods, double[] couponForecast, object[] couponBinding,
                bool usePayDate, bool isCloseRegister, int taxModel, int? commission);

        /// <summary>
        /// Функция GetBondCalcMulti
        /// </summary>
        /// <param name="instrumentTypedIds">Код фин. инструмента, требуемый для расчета параметр, содержащий типизированные данные</param>
        /// <param name="date">дата расчета</param>
        /// <param name="value">Значение для расчета</param>
        /// <param name="valueType">Тип значения входного параметра value</param>
        /// <param name="periods">Определяет будущие события, которые надо учитывать</param>
        /// <param name="usePayDate">Использовать дату поступления средств по оферте или моменту досрочного погашения для расчета количества дней, прошедших с момента выплаты последнего купона до расчетной даты для определения НКД и СЧ</param>
        /// <param name="couponRates">Реальные ставки купонов. Можно перекрывать только ставки купонов с плавающей ставкой, остальные ставки не следует перекрывать.</param>
        /// <param name="couponDates">Даты реальных ставок, для каждой ставки должна быть указана дата в этом массиве, элементы couponDates должны соответствовать элементам couponRates массиву ставок</param>
        /// <param name="isCloseRegister">Учитывать ли закрытие реестра</param>
        /// <param name="taxModel">Модель налогообложения</param>
        /// <param name="commission">Брокерская комиссия (0..1), null = комиссия не учитывается</param>
        /// <returns>Перечень расчетных значений и котируемых характеристик облигации</returns>
        Task<IEnumerable<CalculateBondFieldsEx>> GetBondCalcMultiAsync(TypedId[] instrumentTypedIds, DateTime date, decimal value, CalculateBondValueType valueType, CalculateBondPeriods periods,
            decimal[] couponRates, DateTime[] couponDates, bool usePayDate, bool isCloseRegister, int taxModel, int? commission);
    }
}
