/*
 * Extends IBaseFieldsProvider with column descriptions for a fields type. The type can be given as
 * a generic argument or as a Type, synchronously or asynchronously.
 */
using RennoTra.Models;
using RennoTra.SystemEx;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    public interface IUniversalFieldsProvider : IBaseFieldsProvider
    {
        Task<IEnumerable<BaseColumns>> GetFieldsAsync<T>();
        Task<IEnumerable<BaseColumns>> GetFieldsAsync(Type tFields);
        IEnumerable<BaseColumns> GetFields<T>();
        /// <summary>
        /// Returns the fields typed as T, which must derive from BaseColumns.
        /// </summary>
        IEnumerable<T> GetCastedFields<T>() where T : BaseColumns;
        void RunFieldsCommand((Type, Type) commandTypes);
    }
}
