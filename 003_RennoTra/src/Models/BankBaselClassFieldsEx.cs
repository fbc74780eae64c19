/*
 * Adds requested-code bookkeeping to a bank Basel class row, and returns the row's fininstid as
 * the IRequestedCode secondary id.
 */
namespace RennoTra.Models;

public class BankBaselClassFieldsEx : Efir.DataHub.Models.Models.Risk.BankBaselClassFields, IRequestedCode
{
    public bool IsEmpty { get; set; } = false;

    public string RequestedCode { get; set; }

    public string RequestedType { get; set; }

    public string RequestedCodeError { get; set; }

    public long GetSecondaryId() => fininstid;
}
