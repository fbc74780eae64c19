/*
 * Describes the outcome of checking one object code. The company, instrument and derivative
 * subclasses add the identifiers found for their kind of object.
 */
using System;
using Efir.DataHub.Models.Models;

namespace RennoTra.Models;

public class CheckObjectResult : IFields, IFindResult
{
    private bool? _found;
    public string Id { get; set; }

    public string Type { get; set; }

    public string FoundType { get; set; }

    public bool IsValid { get; set; }

    public string Comment { get; set; }

    /// <summary>
    /// Returns the explicitly assigned value when there is one. Otherwise it derives the answer
    /// from FoundType through Is(), so assigning Found overrides whatever FoundType implies.
    /// </summary>
    public bool Found
    {
        get => _found ?? FoundType.Is();
        set => _found = value;
    }
}

public class CheckObjectResultCompany : CheckObjectResult
{
    public long? FininstId { get; set; }
}

public class CheckObjectResultInstrument : CheckObjectResult
{
    public long? FintoolId { get; set; }
}

public class CheckObjectResultDerivative : CheckObjectResult
{
    public long? IdIss { get; set; }

    public string SecId { get; set; }

    public DateTime? ExpirationDate { get; set; }
}
