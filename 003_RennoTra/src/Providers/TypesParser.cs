/*
 * Implements the models' type-parsing interface by passing each call unchanged to
 * BaseParamsParser.
 */
using RennoTra.Log;
using System;

namespace RennoTra.Providers
{

    /// <summary>
    /// Проверка типа
    /// </summary>
    public class TypesParser : RennoTra.Models.ITypesParser
    {
        public T Parse<T>(object val, T missingValue = default)
        {
            return global::Common.BaseParamsParser.Parse<T>(val, missingValue);
        }

        public bool TryParse(Type t, object val, out object result)
        {
            // The non-generic overload passes false as an extra fourth argument to the shared
            // parser, which the generic overloads do not.
            return global::Common.BaseParamsParser.TryParse(t, val, out result, false);
        }

        public bool TryParse<T>(object val, out T result)
        {
            return global::Common.BaseParamsParser.TryParse<T>(val, out result);
        }
    }
}
