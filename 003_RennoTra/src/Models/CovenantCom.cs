/*
 * Flattens a bond covenant into a row tied to one instrument, with requested-code bookkeeping, and
 * uses FintoolId as both the primary and the secondary id.
 */
using Efir.DataHub.Models.Models.Bond;

namespace RennoTra.Models;

public class CovenantCom : IRequestedCode
{
    public bool IsEmpty { get; set; } = false;

    public CovenantCom()
    {
    }

    /// <summary>
    /// Copies id, name and type from the covenant, and throws NullReferenceException when covenant
    /// is null.
    /// </summary>
    public CovenantCom(Covenant covenant, long fintoolId)
    {
        FintoolId = fintoolId;
        CovenantId = covenant.id;
        CovenantName = covenant.name;
        CovenantType = covenant.type;
    }

    public string RequestedCode { get; set; }

    public string RequestedType { get; set; }

    public string RequestedCodeError { get; set; }

    public long FintoolId { get; set; }

    public int CovenantId { get; set; }

    public string CovenantName { get; set; }

    public int CovenantType { get; set; }

    public long GetSecondaryId() => FintoolId;

    public long GetPrimaryId() => FintoolId;
}
