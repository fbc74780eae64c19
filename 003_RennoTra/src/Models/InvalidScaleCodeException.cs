/*
 * Argument error for an invalid scale ratio id. Its message points to RatingComApi.GetScaleRatios.
 */
using System;

namespace RennoTra.Models
{
    public class InvalidScaleCodeException : ArgumentException
    {
        public InvalidScaleCodeException()
            : base("Указан некорреткный идентификатор соотношения шкал. См. RatingComApi.GetScaleRatios")
        {
        }
    }
}
