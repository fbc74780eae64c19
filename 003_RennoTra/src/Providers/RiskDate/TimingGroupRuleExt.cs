/*
 * Converts the rule text of a RiskDateResponse into the TimingGroupRule enum by exact,
 * case-sensitive string matching.
 */
using Efir.DataHub.Models.Models.Risk;
using BridaZo.Common.TimingGroup;

namespace RennoTra.Providers.RiskDate
{
    internal static class TimingGroupRuleExt
    {
        public static TimingGroupRule GetRuleValue(this RiskDateResponse response)
        {
            return RuleByText(response.Rule);
        }

        /// <summary>
        /// Unknown text, different letter case, and a null rule all fall through to
        /// TimingGroupRule.Undefined without throwing. For example, "issue_rate" gives Undefined
        /// while "ISSUE_RATE" gives IssueRate. A new rule text from the service also maps to
        /// Undefined until a case is added here.
        /// </summary>
        private static TimingGroupRule RuleByText(string rule)
        {
            switch (rule)
            {
                case "ISSUE_MATURITY": return TimingGroupRule.IssueMaturity;
                case "ISSUE_RATE": return TimingGroupRule.IssueRate;
                case "ISSUE_DIVIDEND": return TimingGroupRule.IssueDividend;
                case "POSITION_MATURITY": return TimingGroupRule.PositionMaturity;
                case "AMORTISATION": return TimingGroupRule.Amortisation;
                case "ISSUE_OFFER": return TimingGroupRule.IssueOffer;
                case "OVERDUE": return TimingGroupRule.Overdue;
                case "ISSUE_FLOATINGRATE": return TimingGroupRule.IssueFloatingRate;
                case "AVERAGE_FLOATINGRATE": return TimingGroupRule.AverageFloatingRate;
                case "MBD_CBRF": return TimingGroupRule.MbdCbrf;
            }
            return TimingGroupRule.Undefined;
        }
    }
}
