namespace BridaZo.Common.RateForRiskGroup
{
    /// <summary>
    /// Negative values mark groups outside the normal scale. Numbers 8 and 9 are unused, and
    /// securitisation groups start at 10.
    /// </summary>
    public enum RiskGroup
    {
        /// <summary>
        /// Золото и валюта
        /// </summary>
        GoldAndCurrencies = -2,
        /// <summary>
        /// Неприменимо
        /// </summary>
        Unapplyable = -1,
        /// <summary>
        /// Решение при CalcStatus/Code=0
        /// </summary>
        InvalidGroup = 0,
        /// <summary>
        /// Рублевые облигации эмитентов с рейтингом A
        /// </summary>
        NoRisk = 1,
        /// <summary>
        /// Облигации с лимитом вложений не менее 5%УК Рублевые облигации эмитентов с рейтингом BBB
        /// </summary>
        LowLess6Months = 2,
        /// <summary>
        /// Еврооблигации эмитентов с рейтингом BBB-
        /// </summary>
        Low6to24Months = 3,
        /// <summary>
        /// Облигации с лимитом менее 5% УК
        /// </summary>
        LowMore24Months = 4,
        /// <summary>
        /// Облигации с лимитом на отдельную выпускную ценную бумагу, но не более 3% УК
        /// </summary>
        Medium = 5,
        /// <summary>
        /// Облигации c лимитом на отдельную выпускную ценную бумагу, но не более 1% УК
        /// </summary>
        High = 6,
        /// <summary>
        /// с амортизацией
        /// </summary>
        LowAmortisation = 7,
        /// <summary>
        /// Номер группы с амортизацией
        /// </summary>
        Group7 = LowAmortisation,



        /// <summary>
        /// Секьюритизации
        /// </summary>
        LowSecuritisation = 10,
        /// <summary>
        /// Секьюритизации ниже среднего
        /// </summary>
        BelowMediumSecuritisation = 11,
        /// <summary>
        /// Секьюритизации средние
        /// </summary>
        MediumSecuritisation = 12,
        /// <summary>
        /// Секьюритизации выше среднего
        /// </summary>
        AboveMediumSecuritisation = 13,
        /// <summary>
        /// Секьюритизации высокие
        /// </summary>

        HighSecuritisation = 14
    }
}
