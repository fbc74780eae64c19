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
        ComplexSecuritization = 3
    }
}
