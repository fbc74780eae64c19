/*
 * Table row for a rated security, keyed by its cached security fields.
 */
using RennoTra.Models;

namespace RennoTra.EfirFunctions.Rating
{
    internal class SecurityTableRow : RatingTableRow
    {
        public SelectFintoolCacheFieldsEx Key { get; set; }
    }
}
