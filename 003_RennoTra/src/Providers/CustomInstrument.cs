/*
 * Wraps one user-defined instrument read from a workbook and answers the add-in's risk queries for
 * it, mostly by switching on the instrument type text against the FintoolType constants. Each
 * query returns object so the result can go straight into a cell: a 1 or 0 flag, a rate, -1, an
 * empty string, or "#ERROR" when the type text matches none of the handled constants, null
 * included. Only the debt-like types (preferred shares and their receipts, bonds, deposit
 * certificates) use the stored risk group, date and coupon yield; the other types get fixed
 * answers. All values are set once in the constructor and never changed afterwards.
 */
using System;
using RennoTra.SystemEx;
using BridaZo.Common.TimingGroup;

namespace RennoTra.Providers
{
    internal class CustomInstrument
    {
        /// <summary>
        /// Passed to TimingGroupCalculator in EfirTimingGroup; the provider fills it from settings
        /// and uses true when settings are absent.
        /// </summary>
        private readonly bool _actualDaysInMonth;

        private const decimal EquityRiskRate = 0.08M;

        /// <summary>
        /// The only row value exposed as a public property; the others are reached through the
        /// query methods.
        /// </summary>
        public string NominalCurrency { get; private set; }
        private string FinToolType { get; set; }
        private string ShortName { get; set; }
        private string Issuer { get; set; }
        /// <summary>
        /// Holds a risk date, not a group number: EfirTimingGroup feeds it to the calculator, using
        /// DateTime.MinValue when it is null.
        /// </summary>
        private DateTime? TimingGroup { get; set; }
        private int? RiskGroup { get; set; }
        private decimal? CouponYield { get; set; }

        public CustomInstrument(bool actualDaysInMonth, string finToolType, string shortName, string issuer, string nominalCurrency, DateTime? timingGroup, int? riskGroup, decimal? couponYield)
        {
            _actualDaysInMonth = actualDaysInMonth;
            FinToolType = finToolType;
            ShortName = shortName;
            Issuer = issuer;
            NominalCurrency = nominalCurrency;
            TimingGroup = timingGroup;
            RiskGroup = riskGroup;
            CouponYield = couponYield;
        }

        /// <summary>
        /// Matches paramName case-insensitively by upper-casing it, so a null name throws
        /// NullReferenceException. Unknown names and null stored values both give an empty string.
        /// </summary>
        public object GetInstrumentParam(string paramName)
        {
            switch (paramName.ToUpper())
            {
                case "FINTOOLTYPE":
                    return FinToolType ?? "";
                case "ISSUER":
                    return Issuer ?? "";
                case "FINTOOLSHORTNAMERUS":
                    return ShortName ?? "";
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns 1 for ordinary shares, their receipts and indices, and 0 for the other known
        /// types; null or unknown type text falls through to "#ERROR".
        /// </summary>
        public object EfirHasFondRisk()
        {
            switch (FinToolType)
            {
                case FintoolType.ShareOrdinary:
                case FintoolType.DepositaryReceiptShareOrdinary:
                case FintoolType.Index:
                    return 1;

                case FintoolType.SharePref:
                case FintoolType.Etf:
                case FintoolType.Pif:
                case FintoolType.DepositaryReceiptSharePref:
                case FintoolType.Commodity:
                case FintoolType.Bond:
                case FintoolType.CertificateOfDeposit:
                    return 0;
            }
            return "#ERROR";
        }

        /// <summary>
        /// Returns 1 for preferred shares, their receipts, bonds and deposit certificates. ETF, PIF
        /// and commodities get 0 here, as they do in EfirHasFondRisk.
        /// </summary>
        public object EfirHasPercentRisk()
        {
            switch (FinToolType)
            {
                case FintoolType.ShareOrdinary:
                case FintoolType.Etf:
                case FintoolType.Pif:
                case FintoolType.DepositaryReceiptShareOrdinary:
                case FintoolType.Index:
                case FintoolType.Commodity:
                    return 0;

                case FintoolType.SharePref:
                case FintoolType.DepositaryReceiptSharePref:
                case FintoolType.Bond:
                case FintoolType.CertificateOfDeposit:
                    return 1;
            }
            return "#ERROR";
        }

        public object EfirHasCommodityRisk()
        {
            // Unlike the other flags, this never returns "#ERROR": any type other than Commodity,
            // null included, gives 0.
            return FinToolType == FintoolType.Commodity ? 1 : 0;
        }

        public object EfirRateForEquityRisk()
        {
            switch (FinToolType)
            {
                case FintoolType.ShareOrdinary:
                case FintoolType.DepositaryReceiptShareOrdinary:
                case FintoolType.Index:
                    return EquityRiskRate;

                case FintoolType.SharePref:
                case FintoolType.Etf:
                case FintoolType.Pif:
                case FintoolType.DepositaryReceiptSharePref:
                case FintoolType.Commodity:
                case FintoolType.Bond:
                case FintoolType.CertificateOfDeposit:
                    return 0M;
            }
            return "#ERROR";
        }

        /// <summary>
        /// The stored group is returned only when fundingFlag is exactly 1, and a missing group
        /// then yields an empty string. Any other flag value yields -1. Example: a bond with
        /// RiskGroup 3 returns 3 when fundingFlag is 1 and -1 when it is 0.
        /// </summary>
        public object EfirRiskGroup(int fundingFlag)
        {
            switch (FinToolType)
            {
                case FintoolType.ShareOrdinary:
                case FintoolType.Etf:
                case FintoolType.Pif:
                case FintoolType.DepositaryReceiptShareOrdinary:
                case FintoolType.Index:
                case FintoolType.Commodity:
                    return -1; //#Н/Д
                case FintoolType.SharePref:
                case FintoolType.DepositaryReceiptSharePref:
                case FintoolType.Bond:
                case FintoolType.CertificateOfDeposit:
                    if (fundingFlag == 1)
                        return RiskGroup.HasValue ? (object)RiskGroup.Value : string.Empty;
                    return -1; //#Н/Д
            }
            return "#ERROR";
        }

        /// <summary>
        /// Uses the same type and fundingFlag split as EfirRiskGroup. It returns the text "П" where
        /// that method would return a stored group, and an empty string in every other case for a
        /// known type.
        /// </summary>
        public object EfirRiskGroupRule(int fundingFlag)
        {
            if (FinToolType == FintoolType.ShareOrdinary || FinToolType == FintoolType.Etf || FinToolType == FintoolType.Pif || FinToolType == FintoolType.DepositaryReceiptShareOrdinary || FinToolType == FintoolType.Index || FinToolType == FintoolType.Commodity)
                return string.Empty;
            if (FinToolType == FintoolType.SharePref || FinToolType == FintoolType.DepositaryReceiptSharePref || FinToolType == FintoolType.Bond || FinToolType == FintoolType.CertificateOfDeposit)
            {
                if (fundingFlag == 1)
                    return RiskGroup.HasValue ? "П" : string.Empty;
                return string.Empty;
            }
            return "#ERROR";
        }

        public object EfirTimingGroupFraction()
        {
            return string.Empty;
        }

        /// <summary>
        /// For debt-like types the result is built from the stored date and yield rather than
        /// looked up. returnValue picks which part of the TimingGroupResultEx is returned, except
        /// TranslatedValue, which gives the literal "custom". Non-debt types get the value of a
        /// default-constructed result.
        /// </summary>
        public object EfirTimingGroup(DateTime calculationDate, RiskDate.ReturnValueType returnValue)
        {
            if (FinToolType == FintoolType.ShareOrdinary || FinToolType == FintoolType.Etf || FinToolType == FintoolType.Pif || FinToolType == FintoolType.DepositaryReceiptShareOrdinary || FinToolType == FintoolType.Index || FinToolType == FintoolType.Commodity)
            {
                return new RiskDate.TimingGroupResultEx().GetValue(returnValue);
            }
            if (FinToolType == FintoolType.SharePref || FinToolType == FintoolType.DepositaryReceiptSharePref || FinToolType == FintoolType.Bond || FinToolType == FintoolType.CertificateOfDeposit)
            {
                var calculator = new TimingGroupCalculator(_actualDaysInMonth);
                // A missing date goes to the calculator as DateTime.MinValue, while the result's
                // Date keeps the original null.
                var riskDate = TimingGroup ?? DateTime.MinValue;
                var timingGroup = calculator.RiskDateToTimingGroup(calculationDate, CouponYield, riskDate);
                var result = new RiskDate.TimingGroupResultEx { Rule = TimingGroupRule.Debt, Date = TimingGroup, TimingGroup = timingGroup, HasAmortisations = false };
                result.GroupName = TimingGroupExt.GetName(timingGroup, CouponYield); //ручной ввод, доходность не известна, но может быть задана в пользовательских инструментах, т.е. CouponYield остается без изменений
                if (returnValue != RiskDate.ReturnValueType.TranslatedValue)
                    return result.GetValue(returnValue);
                return "custom";
            }

            return "#ERROR";
        }

        /// <summary>
        /// Produces one empty string per requested field, so the returned array has the same length
        /// as arrFields; a null arrFields throws.
        /// </summary>
        public object EfirYields(DateTime dateVal, string[] arrFields)
        {
            int n = arrFields.Length;
            object[] arr = new object[n];
            for (int x = 0; x < n; x++)
                arr[x] = "";
            return arr;
        }

        public decimal? GetCouponYield()
        {
            return CouponYield;
        }
    }
}
