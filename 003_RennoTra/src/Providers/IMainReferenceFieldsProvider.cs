/*
 * Declares two asynchronous loads of main reference MetadataColumns, one of them with privilege
 * checking.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public interface IMainReferenceFieldsProvider
    {
        Task<IEnumerable<MetadataColumns>> LoadMainReferenceFieldsWithPrivilegeCheckingAsync();
        Task<IEnumerable<MetadataColumns>> LoadMainReferenceColumnsAsync();
    }
}
