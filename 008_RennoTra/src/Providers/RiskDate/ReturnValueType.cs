namespace RennoTra.Providers.RiskDate
{
    /// <summary>
    /// Chooses whether a risk date lookup returns the group number, group name, group date or date
    /// criteria.
    /// </summary>
    public enum ReturnValueType
    {
        GroupNumber,
        GroupName,
        GroupDate,
        DateCriteria
    }
}
