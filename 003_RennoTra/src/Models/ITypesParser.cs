using System;

namespace RennoTra.Models
{
    /// <summary>
    /// Попытка преобразовать тип.
    /// </summary>
    public interface ITypesParser
    {
        /// <summary>
        /// Попытка преобразовать значение в тип <paramref name="t"/>.
        /// </summary>
        /// <param name="t">Базовый тип.</param>
        /// <param name="val">Надтип.</param>
        /// <param name="result">Результат, или null.</param>
        bool TryParse(Type t, dynamic val, out dynamic result);

        /// <summary>
        /// Tries to parse.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="val">Value</param>
        /// <param name="result">Result</param>
        bool TryParse<T>(dynamic val, out T result);

        /// <summary>
        /// Пытается преобразовать значение в тип <typeparamref name="T"/>  
        /// и возвращает <paramref name="missingValue"/>, если неудачно.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="val"></param>
        /// <param name="missingValue">Вернуть, в случай неудачного приведения.</param>
        T Parse<T>(dynamic val, T missingValue = default(T));
    }
}
