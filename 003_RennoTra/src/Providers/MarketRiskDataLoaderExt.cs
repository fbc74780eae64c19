/*
 * Extension helpers over market risk rows and residual face value requests. They select instrument
 * ids by amortisation flag or error state, set a request's id, and classify rows as fintools or
 * non-spot instruments.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Info;
using System;

namespace RennoTra.Providers
{
    internal static class MarketRiskDataLoaderExt
    {
        public static List<string> GetInstrumentsWithAmortisations(
            this IEnumerable<MarketRiskDataFields> marketRiskData)
        {
            // Only rows with a positive hasamortisations value count, and each id appears once in
            // the result.
            return marketRiskData
                .Where(row => row.hasamortisations > 0)
                .Select(r => r.id)
                .AsDistinctOrderedList() ;
        }

        /// <summary>
        /// Instrument ids of the rows without errors and the ids of their nominal currencies,
        /// distinct and ordered.
        /// </summary>
        public static List<string> IsinAndCurrencyIds(this IEnumerable<MarketRiskDataFields> marketRiskData)
        {
            // The filtered rows are materialised because they are enumerated twice below.
            var rows = marketRiskData.Where(row => row.error.IsNone()).ToList();
            // Example: error-free rows for B and A, both in USD, yield A, B and USD once each.
            return rows.Select(r => r.id)
                .Concat(rows.Select(r => r.nominalcurrency))
                .NoNulls()
                .AsDistinctOrderedList();
        }

        /// <summary>
        /// The request asks for the instrument by its fintool id.
        /// </summary>
        public static ResidualFaceValueRequest WithFintoolId(this ResidualFaceValueRequest request, TypedId fintoolId)
        {
            // The same request object is changed and returned, so calls can be chained.
            request.id = fintoolId.Id;
            return request;
        }

        public static bool IsMrdFintool(this MarketRiskDataFields data)
        {
            // All three must hold, checked in order with short-circuiting, so IsFintool is only
            // reached for a typed row without an error.
            return data.fintooltype != null && data.error.IsNone() && data.IsFintool();
        }

        public static bool IsNonSpot(this MarketRiskDataFields data)
        {
            // A row counts as non-spot when it is a future or an option.
            return data.IsFuture() || data.IsOption();
        }
    }
}
