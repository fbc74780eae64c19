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
        DateCriteria,
        /// <summary>
        /// The timing group (number), the function's default.
        /// </summary>
        Timing = GroupNumber,
        /// <summary>
        /// The date criterion translated into text; a custom instrument answers "custom".
        /// </summary>
        TranslatedValue = DateCriteria
    }
}
