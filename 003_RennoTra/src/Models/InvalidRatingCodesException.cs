/*
 * Argument error whose message says no valid rating was given.
 */
using System;

namespace RennoTra.Models
{
    public class InvalidRatingCodesException : ArgumentException
    {
        public InvalidRatingCodesException()
            : base("Не указано ни одного корректного рейтинга")
        {

        }
    }
}
