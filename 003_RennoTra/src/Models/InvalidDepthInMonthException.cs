/*
 * Argument error for an invalid rating relevance depth. Its message states the allowed range of 0
 * to 12.
 */
using System;

namespace RennoTra.Models
{
    public class InvalidDepthInMonthException : ArgumentException
    {
        public InvalidDepthInMonthException()
            : base("Указано некорректное значение предельной глубины актуальности рейтинга. Аргумент может принимать значения от 0 до 12")
        {
        }
    }
}
