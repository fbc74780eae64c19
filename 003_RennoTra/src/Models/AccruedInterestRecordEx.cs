/*
 * Extends an accrued-interest record with requested-code bookkeeping and returns its FintoolId as
 * the secondary id that IRequestedCode asks for.
 */
using BondCalculator.AccruedInterest.Models;

namespace RennoTra.Models;

public class AccruedInterestRecordEx : AccruedInterestRecord, IRequestedCode
{
    public bool IsEmpty { get; set; } = false;

    public string RequestedCode { get; set; }

    public string RequestedType { get; set; }

    public string RequestedCodeError { get; set; }

    public long GetSecondaryId() => FintoolId;
}
