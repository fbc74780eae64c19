namespace RennoTra.Models
{
    /// <summary>
    /// Организаторы облигаций.
    /// </summary>
    public interface IOrganizersBy
    {
        /// <summary>
        /// 1-CA, 2-Agent, 3-Holders
        /// </summary>
        long? id_org_role { get; }
        /// <summary>
        /// Nullable identifiers: null means the link is absent in the record.
        /// </summary>
        long? fininstid { get; }
        long? fintoolid { get; }
        string OrgName { get; set; }
        string INN { get; set; }
        string FintoolName { get; set; }
        string ISIN { get; set; }
        /// <summary>
        /// 1-Ген. агент, 2-Платежных агент
        /// </summary>
        string RoleName { get; set; }
        /// <summary>
        /// Kept as text, not a number, so the value is output as received.
        /// </summary>
        string GuaranteeAmount { get; set; }
    }
}
