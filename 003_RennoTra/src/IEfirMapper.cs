/*
 * Object mapper that maps one object, or a collection to a type given statically or at run time.
 */
using System;
using System.Collections.Generic;

namespace RennoTra
{
    public interface IEfirMapper
    {
        TDestination Map<TDestination>(object source);
        IEnumerable<TDestination> MapCollection<TDestination>(IEnumerable<object> source);
        IEnumerable<object> MapCollection<T>(IEnumerable<T> source, Type typeDestination);
    }
}
