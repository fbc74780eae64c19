namespace BridaZo.Common.Enums
{
    /// <summary>
    /// Условные обозначения базиса расчета процентов по облигации
    /// </summary>
    public enum BasisKind
    {
        /// <summary>
        /// неизвестные обозначения
        /// </summary>
        Unknown,

        /// <summary>
        /// 30/360 (корп. обл-ции)
        /// </summary>
        Basis30over360,

        /// <summary>
        /// 30/360 (Европа, Евробонды) E — Eurobond
        /// </summary>
        Basis30Eover360,

        /// <summary>
        /// 30/360 (Германия)
        /// </summary>
        Basis30over360German,

        /// <summary>
        /// Факт/Факт (гособлигации)
        /// </summary>
        ActAct,

        /// <summary>
        /// Факт/360 (корп. обл-ции)
        /// </summary>
        Act360,

        /// <summary>
        /// Факт/365 (корп. обл-ции)
        /// </summary>
        Act365,

        /// <summary>
        /// 365/366 (Факт/366, основной базис для корп.облигаций РФ)
        /// </summary>
        Act366,

        /// <summary>
        /// Факт/365 L корректируется в високосных годах
        /// </summary>
        Act365L,

        /// <summary>
        /// Факт/Факт корп. облигации метод ISDA (International Swaps Dealers Association).
        /// </summary>
        ActActISDA,

        /// <summary>
        /// NL 365 период купона не учитывает 29 февраля (корректируется при расчете).
        /// </summary>
        NL365
    }
}
