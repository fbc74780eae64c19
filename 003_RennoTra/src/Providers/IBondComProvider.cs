using BondCalculator.AccruedInterest.Models;
using Efir.DataHub.Models;
using RennoTra.ElrolorFunctions;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    /// <summary>
    /// Провайдер для работы с рыночными данными облигаций
    /// </summary>
    public interface IBondComProvider
    {
        /// <summary>
        /// Ковенанты инструментов
        /// </summary>
        /// <param name="instrumentsTypedIds">Массив идентификаторов инструментов</param>
        /// <param name="covenantTypes">Массив с типами ковенант 0 - Ограничения, 1 - Обязательства - заголовки таблицы ограничения
        /// и обязательств, null - выводится и ограничения, и обязательства</param>
        /// <param name="covenantIds">Массив с кодами ковенант, по умолчанию 0 - все ковенанты выбранного типа</param>
        Task<IEnumerable<CovenantCom>> GetCovenantsAsync(TypedId[] instrumentsTypedIds, int[] covenantTypes, int[] covenantIds);

        /// <summary>
        /// Функция GetPrograms Биржевые программы
        /// </summary>
        /// <param name="instrumentCode">Код значения инструмента</param>
        /// <returns>Данные easydata - Биржевые программы</returns>
        Task<IEnumerable<BondProgramsEx>> GetProgramsAsync(TypedId instrumentCode);

        /// <summary>
        /// Справочник значений аукционов
        /// </summary>
        /// <param name="beginDate">Дата начала периода</param>
        /// <param name="endDate">Дата окончания периода</param>
        /// <returns></returns>
        Task<IEnumerable<AuctionDataFieldsEx>> AuctionDataAsync(DateTime beginDate, DateTime? endDate = null);

        /// <summary>
        /// Кривая доходности ОФЗ
        /// </summary>
        /// <param name="beginDate">Дата начала периода</param>
        /// <param name="endDate">Дата окончания периода</param>
        Task<IEnumerable<GCurveOFZResponseEx>> GetGCurvePeriodAsync(DateTime? beginDate = null, DateTime? endDate = null);

        /// <summary>
        /// Параметры реестра бумаг с переменными параметрами погашения.
        /// </summary>
        /// <param name="instrumentIds">Финансовые инструменты</param>
        /// <param name="date">Дата котировок, по умолчанию текущая</param>
        /// <param name="showFuturePeriods">Признак отображения будущих периодов, по умолчанию true</param>
        /// <returns>Параметры реестра бумаг с переменными параметрами погашения</returns>
        Task<IEnumerable<BondFloaterData>> GetFloaterDataAsync(TypedId[] instrumentIds, DateTime date, bool showFuturePeriods = true);

        /// <summary>
        /// Дефолтные эвенты для инструментов Облигации(в Единых настройках) / Договоры кредитного дефолтного свопа
        /// </summary>
        /// <param name="instrumentIds">Перечень финансовых инструментов</param>
        /// <param name="startDate">Дата начала выгружаемых данных (при отсутствии возвращаются исторические дефолтные эвенты)</param>
        /// <param name="endDate">Дата окончания выгружаемых данных</param>
        /// <returns>Дефолтные эвенты для инструментов Облигации(в Единых настройках) / Договоры кредитного дефолтного свопа</returns>
        Task<IEnumerable<DefaultsTableFieldsEx>> GetDefaultsAsync(TypedId[] instrumentIds, DateTime? startDate = null, DateTime? endDate = null);

        /// <summary>
        /// Функция GetAccruedInterestOnDate
        /// </summary>
        /// <param name="instrumentCodes">Перечень кодов инструментов</param>
        /// <param name="cashFlowCalcDate">дата расчета, по умолчанию текущий день</param>
        /// <param name="shiftDays">кол-во дней отсрочки</param>
        /// <param name="shiftTypeSource">Источник календаря отсрочки</param>
        /// <param name="typeCurrency">валюта</param>
        /// <param name="useRounding">флаг, определяющий необходимость округления выходного значения</param>
        /// <returns>Данные Accrued Interest</returns>
        Task<IEnumerable<AccruedInterestRecordEx>> GetAccruedInterestOnDateAsync(TypedId[] instrumentCodes, DateTime? cashFlowCalcDate = null, int shiftDays = 0, CalendarSource shiftTypeSource = default(CalendarSource), string typeCurrency = null, bool useRounding = true);

        /// <summary>
        /// Календарь денежных потоков. Показывает поток денег, который получает или тратит инвестор в течение дня от владения ценной бумагой.
        /// </summary>
        /// <param name="instrumentCodes">Перечень финансовых инструментов</param>
        /// <param name="eventTypes">Типы событий. WD(Выкуп), CL(Закрытие реестра), CP(Купон), FAN(Преждевременный платёж), НАЧФИН(НАЧФИН), ВАРФИН(ВАРФИН), ИЗМФИН(ИЗМФИН), GIV(Выплата права), FND(Место исполнения, непредвиденное событие), AV(Погашение), RMP(Досрочный платеж), MP(Регулярный платеж), VR(Выплата права, получение бездокументарных прав), OF(Оферта), RD(Рекомендации по решению корпоративных действий), LEGACY(Извещения о корпоративном действии, состава перечня данных и/или наборе условий исполнения корпоративного действия, которые были обозначены ранее), BRGN(Процедуры), DIV(Выплата дивидендов), PD(Прекращение дохода), VOTE(Голосование), MEET(Общие собрания акционеров), ERR(Поправка к предыдущему корпоративному действию), AGM (Годовое собрание акционеров), ANN (Объявление), CALMTR (Аннулирование погашения), COMP (Компенсация), CONSD (Списание), DVCA (Имущество), DVOP (Опции), ENT (Вход), EXT (Исчерпанный), INT (Процентные выплаты), LAW (Суд), LIQ (Ликвидация), MCALL (Отзыв долгосрочных расходов), ODLT (Удаление скоросрочных ресурсов), ODLTE (Исчерпание скоросрочных ресурсов), OFFR (Предложить дебитору выкупить долг), PDEF (Платежный дефолт), PPMT (Выплата принципа), PRED (Предварительное размещение), PRII (Обязательное предварительное уведомление о размещении), PRIO (Размещение), PRIR (Обязательное начальное размещение), RDEM (Отзыв), RDMT (Аннулирование), REDM (Погашение), REOR (Реорганизация), RHDI (Перемещение), RHPP (Перемещение основного договора), RHTS (Обмен прав), RINP (Права на внесение), RMET (Разрешить расширенный календарь), RMRK (Примечания к прочему), RSPR (Размер права на внесение), RTND (Изменены сроки и оцениваемая доходность), SHHM (Хозяйственные собрания), SOFF (Специальная выплата), SOPR (Опционы на участие по специальной выплате), SPLR (Специальное распределение), SSPI(Происшествие после последнего одобрения события корпоративных действий, требующее внесения изменений в ранее напечатанную информацию в извещении клиентов об остатках по счетам), TEND (Тендерное предложение), TREC (Входящие удержанные права дебитора), TRF (Передача), TREC (Входящие удержанные права дебитора), TRF (Передача), UNCL(Случай не указан выше), VOLRN (Новативная форма согласия), VOLR (Государственная форма согласия), WARMBR (Отзыв безотзывной документации о выплате), WHAR(Выбор участия в корпоративном действии), WTCH(Отзыв)</param>
        /// <param name="zeroPaymentAfterDefault">выводить нулевые выплаты после дефолта</param>
        /// <param name="startDate">необходимый для выгрузки период, дата от которой выводятся данные (при отсутствии возвращаются исторические финансовые инструменты)</param>
        /// <param name="endDate">необходимый для выгрузки период, дата до которой выводятся данные</param>
        /// <param name="dateType">Тип даты</param>
        /// <param name="cashFlowDate">дата на которую выгружается календарь денежных потоков</param>
        /// <param name="isShowDefault">флаг, если true, то выводятся выплаты до дефолта эмитента, false - выводятся выплаты, сгенерированные после дефолта эмитента</param>
        /// <returns>Информация о денежных выплатах</returns>
        Task<IEnumerable<CashFlowCalendarFieldsEx>> GetCashFlowCalendarAsync(
            TypedId[] instrumentCodes,
            string[] eventTypes = null,
            bool zeroPaymentAfterDefault = true,
            DateTime? startDate = null,
            DateTime? endDate = null,
            string dateType = "EventDate",
            DateTime? cashFlowDate = null,
            bool isShowDefault = true);

        /// <summary>
        /// Поручители и Гаранты по эмиссии - Бонды
        /// </summary>
        /// <param name="instrumentIds">Код финансового инструмента (Бонда)</param>
        /// <param name="date">Дата значения</param>
        Task<IEnumerable<OfferorsGuarantsFieldsEx>> GetOfferorsGuarantsAsync(TypedId[] instrumentIds, DateTime? date = null);

        /// <summary>
        /// Функция GetAccruedInterestOnPeriod
        /// </summary>
        /// <param name="instrumentCodes">Массив кодов инструментов</param>
        /// <param name="cashFlowCalcDate">расчетная дата</param>
        /// <param name="endPeriodDate">Дата окончания периода расчета</param>
        /// <param name="shiftDays">кол-во дней отсрочки</param>
        /// <param name="shiftTypeSource">Источник календаря отсрочки</param>
        /// <param name="typeCurrency">валюта (код валюты по ISO)</param>
        /// <param name="useRounding">флаг, определяющий необходимость округления выходного значения</param>
        Task<IEnumerable<AccruedInterestRecordEx>> GetAccruedInterestOnPeriodAsync(TypedId[] instrumentCodes, DateTime endPeriodDate, DateTime? cashFlowCalcDate = null, int shiftDays = 0, CalendarSource shiftTypeSource = default(CalendarSource), string typeCurrency = null, bool useRounding = true);

        /// <summary>
        /// Справочник выкупов/погашений (офертов)
        /// </summary>
        /// <param name="instrumentCodes">Массив кодов инструментов</param>
        /// <param name="filter">Поисковый запрос по любому полю таблицы</param>
        /// <returns></returns>
        Task<IEnumerable<OffersFieldsEx>> GetOffersAsync(TypedId[] instrumentCodes = null, string filter = null);

        /// <summary>
        /// Функция GetDateOffers
        /// </summary>
        /// <param name="instrumentsTypedIds">Перечень финансовых инструментов</param>
        /// <param name="date">дата, по умолчанию текущий день</param>
        /// <param name="dateType">тип даты</param>
        /// <param name="typeOperation">тип операции (Покупка или продажа)</param>
        /// <returns>Дата выкупа или погашения облигации</returns>
        Task<IEnumerable<BondDateOfferFields>> GetDateOffersAsync(TypedId[] instrumentsTypedIds, DateTime? date, BondDateOffersType dateType, string typeOperation);

        /// <summary>
        /// Аналоги
        /// </summary>
        /// <param name="instrumentTypedIds">код фин. инструмента</param>
        /// <param name="calcDate">дата расчета, по умолчанию текущий день</param>
        /// <param name="searchParams">список параметров поиска, по умолчанию NULL</param>
        /// <returns>Список аналогов</returns>
        Task<IEnumerable<ListAnalogFieldsEx>> SearchAnalogsAsync(TypedId[] instrumentTypedIds, DateTime? calcDate, Dictionary<string, object> searchParams = null);

        /// <summary>
        /// Функция GetCurveRatesExt
        /// </summary>
        /// <param name="date">желаемая дата выводимых данных</param>
        /// <param name="curveCode">код кривой ставок</param>
        /// <param name="numDecimals">число знаков после запятой</param>
        /// <param name="pointType">тип выводимых значений, если TRUE - период времени, если FALSE - способ начисления процентов в точке(Future CPN - будущие ставки по купонам для фьючерсов ОФЗ)</param>
        /// <param name="curveType">A - ликвидные точки кривой, B - неликвидные точки кривой.</param>
        /// <param name="terms">точки кривой в формате {n|nM}{...|Aug|Sep|...} относительно даты на которую выводятся данные. Для ставок по Futures ОФЗ "1","2","3","4","5"</param>
        Task<IEnumerable<CurveRatesEx>> GetCurveRatesExtAsync(DateTime date, CurveType curveCode, double[] terms, int numDecimals = 4, bool pointType = true, bool curveType = true, RiskDateType dateType = default(RiskDateType));

        /// <summary>
        /// Функция GetAccruedInterestFloatersOnPeriod
        /// </summary>
        /// <param name="instrumentTypedIds">массив кодов инструментов</param>
        /// <param name="endDate">дата окончания периода расчета</param>
        /// <param name="beginDate">Дата начала периода расчета</param>
        /// <param name="cashFlowCalcDate">расчетная дата</param>
        /// <param name="shiftDays">кол-во дней отсрочки</param>
        /// <param name="shiftTypeSource">Источник календаря отсрочки</param>
        /// <param name="typeCurrency">валюта (код валюты по ISO)</param>
        /// <param name="useRounding">флаг, определяющий необходимость округления выходного значения</param>
        /// <returns>Перечень будущих выплат/событий по бондам с плавающей ставкой</returns>
        Task<IEnumerable<FloatersOnPeriodRecordEx>> GetAccruedInterestFloatersOnPeriodAsync(TypedId[] instrumentTypedIds, DateTime? beginDate = null, DateTime? endDate = null,
            DateTime? cashFlowCalcDate = null, int shiftDays = 0, CalendarSource shiftTypeSource = default(CalendarSource), string typeCurrency = null, bool useRounding = true);
    }
}
