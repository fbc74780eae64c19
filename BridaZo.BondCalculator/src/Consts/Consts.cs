namespace BridaZo.BondCalculator.Consts
{
    /// <summary>
    ///     Коды базисов расчета по облигациям.
    /// </summary>
    public static class BasisConsts
    {
        /// <summary>
        ///     365/365 (Факт/365)
        /// </summary>
        public const string BasisAct365 = "act/365";

        /// <summary>
        ///     30/360 (Европа, Евробонды) E — Eurobond
        /// </summary>
        public const string Basis30Eover360 = "30E/360";

        /// <summary>
        ///     Факт/Факт (гособлигации)
        /// </summary>
        public const string BasisActAct = "act/act";

        /// <summary>
        ///     Факт/360 (корп. обл-ции)
        /// </summary>
        public const string BasisAct360 = "act/360";

        /// <summary>
        ///     30/360 (корп. обл-ции)
        /// </summary>
        public const string Basis30over360 = "30/360";

        /// <summary>
        ///     Факт/Факт (корп. облигации)метод ISDA (International Swaps Dealers Association)
        /// </summary>
        public const string BasisActActISDA = "act/act ISDA";

        /// <summary>
        ///     30/360 (Германия)
        /// </summary>
        public const string Basis30over360German = "30/360 German";

        /// <summary>
        ///     Факт/365L корректируется в високосных годах
        /// </summary>
        public const string BasisAct365L = "act/365L";

        /// <summary>
        ///     NL/365 период купона не учитывает 29 февраля (корректируется при расчете)
        /// </summary>
        public const string BasisNL365 = "NL/365";

        /// <summary>
        ///     Факт/366 (Россия)
        /// </summary>
        public const string BasisAct366 = "act/366";
    }

    /// <summary>
    /// Compared by exact string against the maturity group.
    /// </summary>
    public static class MaturityGroup
    {
        /// <summary>
        ///     Группа бессрочных облигаций
        /// </summary>
        public const string Perpetual = "Бессрочные";
    }

    /// <summary>
    /// Event type codes in the schedule. Sell events are not read by GetEventTypeOrder, so they
    /// sort last.
    /// </summary>
    public static class EventType
    {
        /// <summary>
        ///     Погашение
        /// </summary>
        public const string Maturity = "MTY";

        /// <summary>
        ///     Купонное погашение
        /// </summary>
        public const string Coupon = "CPN";

        /// <summary>
        ///     Отзывная оферта
        /// </summary>
        public const string Call = "CALL";
        
        /// <summary>
        ///     Продажа
        /// </summary>
        public const string Sell = "SELL";
    }

    /// <summary>
    ///     Буквы, которыми обозначаются выплаты, для формирования хеш-кода расчетного графика.
    /// </summary>
    public static class ReferencePointLetter
    {
        /// <summary>
        ///     Оферта
        /// </summary>
        public const char Offer = 'O';

        /// <summary>
        ///     Call
        /// </summary>
        public const char Call = 'E';

        /// <summary>
        ///     Изменение ставки
        /// </summary>
        public const char Rate = 'F';

        /// <summary>
        ///     Погашение
        /// </summary>
        public const char Maturity = 'M';

        /// <summary>
        ///     Продажа (погашение)
        /// </summary>
        public const char Sell = 'S';

    }

    /// <summary>
    /// Single-letter codes. The shown extensions use "O", "C", "M", "A", "V", "N", "CM" and "OM".
    /// "O" is compared as a literal there, not through Offer.
    /// </summary>
    public static class TypeOperation
    {
        /// <summary>
        ///     Оферта
        /// </summary>
        public const string Offer = "O";

        /// <summary>
        ///     Полное погашение HTDO_M_0000879: Полное погашение в случае отсутствия Call/Sell/Defolt
        /// </summary>
        public const string MaturityNoCall = "OM";

        /// <summary>
        ///     Полное погашение HTDO_M_0000701: Полное погашение по фиксированной ставке
        /// </summary>
        public const string MaturityByCall = "CM";

        /// <summary>
        ///     Call
        /// </summary>
        public const string CallOption = "C";

        /// <summary>
        ///     Полное погашение HTDO_M_0005695: Полное досрочное погашение
        /// </summary>
        public const string Agreement = "A";

        /// <summary>
        ///     Досрочное полное погашение по инициативе эмитента
        /// </summary>
        public const string EarlyRedemptionByIssuer = "M";

        /// <summary>
        ///     Полное досрочное погашение HTDO_M_0005028 '(V) Полное досрочное погашение в случае дефолта/дестабилизации в соответствии с перечнем в проспекте эмиссии
        /// </summary>
        public const string EarlyRedemptionByCovenant = "V";

        /// <summary>
        ///     Полное досрочное погашение по треблванию владельцев HTDO_M_0004692 Полное досрочное погашение по треблванию владельцев
        /// </summary>
        public const string EarlyRedemptionByOwners = "N";

        /// <summary>
        ///     Продажа (погашение) по цене для выплаты П.1 промежуточному владельцу Облигации или Налоговому агенту в отношении
        /// лица, являющегося налоговым резидентом в некоторых юрисдикциях или имеющим в них постоянное установление HTDO_M_0000761
        /// (S) Продажа (погашение) по цене для выплаты П.1 промежуточному владельцу Облигации или Налоговому агенту в
        /// отношении лица, являющегося налоговым резидентом в некоторых юрисдикциях или имеющим в них постоянное установление,
        /// в соответствии с Условиями Эмиссии
        /// </summary>
        public const string Sell = "S";
    }
}
