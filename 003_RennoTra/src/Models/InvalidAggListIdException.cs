/*
 * Argument error for an invalid aggregation ratings list id. Its message points to
 * RatingComApi.GetAggregationLists.
 */
using System;

namespace RennoTra.Models
{
    public class InvalidAggListIdException : ArgumentException
    {
        public InvalidAggListIdException()
            : base("Указан некорректный Id списка рейтингов для агрегации. См. RatingComApi.GetAggregationLists")
        {
        }
    }
}
