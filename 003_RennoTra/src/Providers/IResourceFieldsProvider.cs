/*
 * Exposes typed access to resource data: field sequences and objects by generic or Type argument,
 * presence checks, and raw bytes by resource name.
 */
namespace RennoTra.Providers
{
    using System;
    using System.Collections.Generic;

    public interface IResourceFieldsProvider
    {
        IEnumerable<T> GetFields<T>();
        IEnumerable<object> GetFields(Type t);
        T GetObject<T>() where T : class;
        bool ContainsObject<T>();
        byte[] GetBinary(string resName);
        bool ContainsObject(Type t);
    }
}
