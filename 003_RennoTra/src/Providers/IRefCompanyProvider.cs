/*
 * Declares company reference lookups: a request parsed from a CallInfo call that returns a table,
 * plus field queries for one company or several.
 */
using Common;
using Common.TableExtensions;
namespace RennoTra.Providers
{

    public interface IRefCompanyProvider
    {
        ITableDefinition GetData(RefCompanyRequest request);

        object[] GetRefCompany(string id, string idType, string[] fields);

        object[,] ListCompanyRefParams(string[] ids, string[] fields, string idType = null);

        bool TryCreateRequest(CallInfo call, out RefCompanyRequest request);
    }
}
