/*
 * One leg of a split position: instrument code, signed size and optional expiration.
 */
using System;

namespace RennoTra.Models.Derivatives
{
    public class PositionResult
    {
        public string Code { get; set; }
        public double? Position { get; set; }
        public DateTime? ExpirationDate { get; set; }
    }
}
