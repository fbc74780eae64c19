/*
 * Makes a base futures list row a cache item keyed by bcontract_fintool, named and described by
 * short_name.
 */
using RennoTra.Caches;

namespace RennoTra.Models;

public class BaseFuturesListFieldsEx : Efir.DataHub.Models.Models.Info.BaseFuturesListFields, ICacheItem
{
    public string GetDescription() => short_name;

    public long GetPrimaryId() => bcontract_fintool;

    public string GetPrimaryName() => short_name;
}
