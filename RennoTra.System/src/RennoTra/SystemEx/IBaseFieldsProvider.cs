/*
 * Contract returning an untyped sequence of field objects for a given type.
 */
using System.Collections.Generic;

namespace RennoTra.SystemEx
{
    public interface IBaseFieldsProvider
    {
        IEnumerable<object> GetFields(System.Type t);
    }
}
