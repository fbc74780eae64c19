// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
namespace Efir.DataHub.Common.Enums
{
    public enum AccruedIntCalcType
    {
        Rate = 1,
    }

    public enum FinTypeGroup
    {
        DiscountedGovernmentBond,
        DiscountedCorporateBond,
        DiscountedRegionalBond,
        DiscountedInnerCityBond,
        COBO,
        FixedRateGovernmentBond,
        FixedRateImportBond,
        FixedRateMetallicBond,
        MunicipalBond,
        FixedRateRegionalBond,
        FixedRateCorporateBond,
        FRNImportBond,
        FRNGovernmentBond,
        FRNMetallicBond,
        FRNRegionalBond,
        FRNCorporateBond,
        OFZINGovernmentBond,
        OFZINRegionalBond,
        GovernmentBond,
    }
}
