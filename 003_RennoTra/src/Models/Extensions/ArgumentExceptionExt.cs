/*
 * Groups three argument exceptions whose Russian messages are fixed, so callers throw them without
 * supplying any text; the outer class holds no state and serves only as their container.
 */
using System;

namespace RennoTra.Models.Extensions
{
    public class ArgumentExceptionExt
    {
        public ArgumentExceptionExt()
        {

        }

        public class InvalidScaleCodeException : ArgumentException
        {
            public InvalidScaleCodeException() :
                base("Указан некорреткный идентификатор соотношения шкал")
            {

            }
        }

        public class InvalidRatingCodesException : ArgumentException
        {
            public InvalidRatingCodesException() :
                base("Не указано ни одного корректного рейтинга")
            {

            }
        }

        public class InvalidDepthInMonthException : ArgumentException
        {
            /// <summary>
            /// The message names the allowed range 0 to 12, but the exception checks no value
            /// itself.
            /// </summary>
            public InvalidDepthInMonthException() :
                base("Указано некорректное значение предельной глубины актуальности рейтинга. Аргумент может принимать значения от 0 до 12")
            {

            }
        }
    }
}
