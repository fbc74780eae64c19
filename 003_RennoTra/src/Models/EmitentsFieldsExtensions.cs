/*
 * An emitent counts as Russian only if its country is exactly "RUS". A null emitent gives false.
 */
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.Models
{
    public static class EmitentsFieldsExtensions
    {
        public static bool IsRussia(this EmitentsCacheFields emitent)
        {
            return emitent?.country == "RUS";
        }
    }
}
