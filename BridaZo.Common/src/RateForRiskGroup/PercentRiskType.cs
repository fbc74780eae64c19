namespace BridaZo.Common.RateForRiskGroup
{
    /// <summary>
    /// Признак принадлежности облигации к секьюритизациям по справочнику
    /// </summary>
    public enum PercentRiskType
    {
        NoPercentRisk = 0,
        NoSecuritization = 1,
        SimpleSecuritization = 2,
        ComplexSecuritization = 3,

        // Levels of the HasRisk answer that the risk functions read: no risk, a yield-type risk,
        // full risk, no answer for the date, no instrument given.
        Zero = NoPercentRisk,
        noTyping = NoPercentRisk,
        Yield = 4,
        Hundred = 100,
        NotAvailable = -2,
        None = -1
    }
}
