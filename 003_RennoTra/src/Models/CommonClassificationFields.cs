/*
 * Defines one classification row shared by instruments and issuers, with each subclass choosing
 * which id identifies the row. The base class holds instrument, issuer, relation and code fields
 * plus a validity date range. By default it reports no primary id and 0 as the secondary id.
 * FintoolClassFields uses fintoolid and EmitentClassFields uses fininstid, and each turns a null
 * id into 0 for the secondary id.
 */
using System;
using Efir.DataHub.Models.Models;

namespace RennoTra.Models;

public class FintoolClassFields : CommonClassificationFields
{
    public override long? GetPrimaryId() => fintoolid;

    /// <summary>
    /// A row whose fintoolid is null gives null from GetPrimaryId but 0 here.
    /// </summary>
    public override long GetSecondaryId() => fintoolid ?? 0;
}

public class EmitentClassFields : CommonClassificationFields
{
    public override long? GetPrimaryId() => fininstid;

    public override long GetSecondaryId() => fininstid ?? 0;
}

public class CommonClassificationFields : PagingBase, IFields, IRequestedCode
{
    public bool IsEmpty { get; set; }

    public string RequestedCode { get; set; }

    public string RequestedType { get; set; }

    public string RequestedCodeError { get; set; }

    #region FintoolFields

    public long? fintoolid { get; set; }

    public string isin { get; set; }

    public string reg_code { get; set; }

    #endregion

    #region FininstFields

    public long? fininstid { get; set; }

    public string inn { get; set; }

    public string okpo { get; set; }

    #endregion

    #region RelativityFields

    public long? sparkid { get; set; }

    #endregion

    #region InstrumentRefFields

    public long? id_code { get; set; }

    public string code { get; set; }

    #endregion

    #region RelativityDateFields

    public DateTime? from_date { get; set; }

    public DateTime? up_to_date { get; set; }

    #endregion

    public virtual long? GetPrimaryId() => null;

    public virtual long GetSecondaryId() => 0;
}
