/*
 * Holds timing-group display names; so far only the NoPercentRisk text.
 */
namespace RennoTra.Providers.RiskDate
{
    public static class TimingGroupName
    {
        public static string NoPercentRisk = "нет ОПР";
    }
}
