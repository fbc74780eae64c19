/*
 * Keeps the request's own type and forwards the given point type to GetMaturityReplacedWith.
 */
using BridaZo.BondCalculator.Models;
using BridaZo.Common.Enums;

namespace BridaZo.BondCalculator.Extensions
{
    internal static class ReferencePointRequestExtensions
    {
        public static ReferencePointRequest GetReplacedWithMaturity(this ReferencePointRequest request, ReferencePointType type)
        {
            return request.GetMaturityReplacedWith(request.Request, type);
        }
    }
}
