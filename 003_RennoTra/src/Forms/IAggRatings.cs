/*
 * Caller-set callbacks for ratings dictionaries, scale ratios and lists, plus a getter for
 * aggregation lists.
 */
using Efir.DataHub.Models.Models.Rating;
using System;
using System.Collections.Generic;

namespace RennoTra.Forms
{
    public interface IAggRatings
    {
        Action RatingsDictionary { get; set; }
        Action AggregationScaleRatios { get; set; }
        Action RatingsList { get; set; }
        Func<IEnumerable<AggregationList>> AggregationListGetter { get; set; }
    }
}
