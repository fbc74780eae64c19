using System.ComponentModel;

using Efir.DataHub.Models.Models;

namespace RennoTra.Models.SheetFunctions
{
    /// <summary>
    /// Fields of the liquidity rating parameters of a bond issue; most numbers are nullable, so a
    /// missing value stays null rather than turning into zero.
    /// </summary>
    public interface ILiqRatingParamsFields : IFields
    {
        /// <summary>
        /// ISIN-код выпуска облигаций, присваивается НДЦ
        /// </summary>
        [Description("ISIN-код выпуска облигаций, присваивается НДЦ")]
        string isincode { get; set; }

        /// <summary>
        /// Регистрационный номер выпуска облигаций
        /// </summary>
        [Description("Регистрационный номер выпуска облигаций")]
        string regcode { get; set; }

        /// <summary>
        /// Код НРД выпуска облигаций, присваивается НРД
        /// </summary>
        [Description("Код НРД выпуска облигаций, присваивается НРД")]
        string nrdcode { get; set; }

        /// <summary>
        /// Идентификатор финансового инструмента в базе Evtalioа
        /// </summary>
        [Description("Идентификатор финансового инструмента в базе Evtalioа")]
        long? fintoolid { get; set; }

        /// <summary>
        /// Краткое название облигации
        /// </summary>
        [Description("Краткое название облигации")]
        string nickname { get; set; }

        /// <summary>
        /// Полное название выпуска облигации
        /// </summary>
        [Description("Полное название выпуска облигации")]
        string fullname { get; set; }

        /// <summary>
        /// Рейтинг ликвидности: L1 … L7
        /// </summary>
        [Description("Рейтинг ликвидности: L1 … L7")]
        string liqrt { get; set; }

        /// <summary>
        /// Коэффициент «глубины» рынка
        /// </summary>
        [Description("Коэффициент «глубины» рынка")]
        decimal? mdepthcoef { get; set; }

        /// <summary>
        /// Значение экспоненциального среднего от логарифма объема, который нужно купить/продать для сдвига цены на минимальный шаг, при коэффициенте усреднения 0.94
        /// </summary>
        [Description("Значение экспоненциального среднего от логарифма объема, который нужно купить/продать для сдвига цены на минимальный шаг, при коэффициенте усреднения 0.94")]
        decimal? omegabid { get; set; }

        /// <summary>
        /// Значение экспоненциального среднего стандартной ошибки модели при коэффициенте усреднения 0.94
        /// </summary>
        [Description("Значение экспоненциального среднего стандартной ошибки модели при коэффициенте усреднения 0.94")]
        decimal? gammabid { get; set; }

        /// <summary>
        /// Индекс Херфиндаля-Хиршмана для структуры владения облигацией
        /// </summary>
        [Description("Индекс Херфиндаля-Хиршмана для структуры владения облигацией")]
        decimal? hhi { get; set; }

        /// <summary>
        /// Индекс ликвидности, показывающий средний уровень значения индекса Херфиндаля-Хиршмана в портфеле «типичного» инвестора данной облигации
        /// </summary>
        [Description("Индекс ликвидности, показывающий средний уровень значения индекса Херфиндаля-Хиршмана в портфеле «типичного» инвестора данной облигации")]
        decimal? ind_liq { get; set; }

        /// <summary>
        /// Индекс ликвидности, показывающий средний уровень для неликвидных бумаг в портфеле «типичного» инвестора данной облигации
        /// </summary>
        [Description("Индекс ликвидности, показывающий средний уровень для неликвидных бумаг в портфеле «типичного» инвестора данной облигации")]
        decimal? ind_unliq { get; set; }

        /// <summary>
        /// Активность торгов
        /// </summary>
        [Description("Активность торгов")]
        decimal? activ_m2 { get; set; }

        /// <summary>
        /// Объём выпуска в валюте номинала на указанную дату
        /// </summary>
        [Description("Объём выпуска в валюте номинала на указанную дату")]
        decimal? summarketvol { get; set; }

        /// <summary>
        /// Доверительная вероятность, константа, равна 0.95
        /// </summary>
        [Description("Доверительная вероятность, константа, равна 0.95")]
        decimal? theta { get; set; }

        /// <summary>
        /// Допустимая погрешность оценки цены (μ), константа, равна 1.5
        /// </summary>
        [Description("Допустимая погрешность оценки цены (μ), константа, равна 1.5")]
        decimal? mu { get; set; }

        /// <summary>
        /// The members from here on carry no Description attribute, unlike the fields above.
        /// </summary>
        decimal? k_theta { get; set; }

        string method { get; set; }

        decimal? sigmabid { get; set; }

        decimal? mubid { get; set; }

        decimal? issue_vol { get; set; }

        decimal? activ_m3 { get; set; }

        decimal? duration { get; set; }

        decimal? omega { get; set; }

        decimal? ro { get; set; }

        decimal? volMax { get; set; }

        /// <summary>
        /// Dlt, LiqAdjustment and V0 are double while the other numeric fields are decimal, so
        /// moving values between them needs an explicit conversion.
        /// </summary>
        double? Dlt { get; set; }

        double? LiqAdjustment { get; set; }

        /// <summary>
        /// Typed as object, so any value can be assigned and the compiler checks nothing about its
        /// shape.
        /// </summary>
        object HLQ { get; set; }

        double? V0 { get; set; }
    }
}
