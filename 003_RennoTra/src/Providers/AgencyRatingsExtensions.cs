/*
 * Turns flat per-agency rating records into wide rows, one row per entity, with four generated
 * columns for each rating agency. The public CallResult overload decides from the record type
 * whether rows are keyed by company or by security. It then hands off to the private enumerable
 * overload, which collects the agencies, builds a runtime type derived from BaseAggregatedRatings
 * and fills one instance per group. ThenByRatings is a separate ordering helper that ranks rating
 * codes by a list the caller supplies.
 */
using Common;
using RennoTra.Models;
using RennoTra.Models.Ratings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Providers
{
    public static class AgencyRatingsExtensions
    {
        /// <summary>
        /// Header of the first column when rows are grouped by security.
        /// </summary>
        public static readonly string SecurityColumnName = "Security";

        /// <summary>
        /// Header of the first column when rows are grouped by company.
        /// </summary>
        public static readonly string CompanyColumnName = "FininstId";

        /// <summary>
        /// Chooses the first column's header and where that column's value comes from.
        /// </summary>
        private enum Aggregation
        {
            Security,
            Company
        }

        public static CallResult GetTransposed<T>(this CallResult callResult, bool useTypeColumn = true) where
            T : BaseAggRatings, IRequestedCode
        {
            //определяем какое значение использовать первой колонкой
            var aggregation = typeof(T) == typeof(CompanyAggRatings) || typeof(T) == typeof(RatingCompanyByAgenciesParallelFields)
                                  ? Aggregation.Company
                                  : Aggregation.Security;

            // A failed result is returned as is, without reading Value. On success, Value is cast
            // to IEnumerable<T>, and the new result reports BaseAggregatedRatings as its element
            // type.
            if (!callResult.Fail)
            {
                return new CallResult(callResult.CallInfo, GetTransposed<T>(callResult.Value as IEnumerable<T>, aggregation, useTypeColumn), typeof(BaseAggregatedRatings));
            }
            return callResult;
        }

        private static IEnumerable<BaseAggregatedRatings> GetTransposed<T>(this IEnumerable<T> agencyRatingsResult, Aggregation aggregation, bool useTypeColumn) where T : BaseAggRatings, IRequestedCode
        {
            // Создаем список уникальных рейтинговых агенств, используемых в таблице
            var agencies = agencyRatingsResult
                .Select(r => (RatingAgencyId: r.RatingAgencyId, AgencyCode: Agency.FromId((int?)r.RatingAgencyId).Code ?? r.RatingAgencyId.ToString()))
                .Distinct()
                .Where(v => v.RatingAgencyId != null)
                .OrderBy(v => v.AgencyCode)
                .ToList();
            // создаем коллекцию типов столбцов
            var firstColumnName = aggregation == Aggregation.Security ? SecurityColumnName : CompanyColumnName;

            (string, Type)[] columns = {
                (firstColumnName, typeof(string))
            };
            // Each agency adds four columns in a fixed order. For agency code "A" they are
            // rating_level_A, last_A, dt_A and id_rating_A. Because agencies is sorted by code,
            // the column groups follow that order.
            var ratingColumns = agencies.SelectMany(agency => new[]
                                                {
                                                    ("rating_level_" + agency.AgencyCode, typeof(int?)),
                                                    ("last_" + agency.AgencyCode, typeof(string)),
                                                    ("dt_" + agency.AgencyCode, typeof(DateTime?)),
                                                    ("id_rating_" + agency.AgencyCode, typeof(string))
                                                });

            // Without the type column, the generated type has only rating columns, and the
            // first-column value is not set below.
            if (useTypeColumn)
            {
                ratingColumns = columns.Concat(ratingColumns);
            }

            // Создаем тип объекта для результатов методов расширения
            var type = TypeFactory.CreateType<BaseAggregatedRatings>(ratingColumns);
            // создаем словарь свойст
            var properties = type.GetPropertiesDict();

            // Records are grouped by GetSecondaryId, giving one output row per key. ToList builds
            // all rows at once, not lazily.
            return agencyRatingsResult.ToLookup(v => v.GetSecondaryId()).Select(agencyRating =>
                {
                    var row = Activator.CreateInstance(type) as BaseAggregatedRatings;

                    var v = agencyRating.FirstOrDefault();
                    // Company rows show the group key. Security rows use the first record's
                    // RequestedCode and fall back to the key when it is null.
                    var requestedCode = aggregation != Aggregation.Security ? agencyRating.Key.ToString() : v?.RequestedCode ?? agencyRating.Key.ToString();

                    if (useTypeColumn)
                    {
                        row.SetPropertyValue(firstColumnName, requestedCode, properties);
                    }

                    row.ID = agencyRating.Key;
                    // A key of zero is stored as a null ID.
                    if (row.ID == 0)
                    {
                        row.ID = null;
                    }

                    // Request metadata is taken only from the first record of the group.
                    row.RequestedCode = v?.RequestedCode;
                    row.RequestedType = v?.RequestedType;
                    row.RequestedCodeError = v?.RequestedCodeError;

                    // Records without an agency are dropped. When a group has several records for
                    // the same agency, only the first is kept, so the dictionary gets unique keys.
                    var ratings = agencyRating.NoNulls(x => x.RatingAgencyId).DistinctBy(x => x.RatingAgencyId).ToDictionary(x => x.RatingAgencyId);

                    agencies.ForEach(agency =>
                        {
                            // An agency with no record in this group leaves its four columns at
                            // their default values.
                            if (!ratings.TryGetValue(agency.RatingAgencyId, out var r))
                            {
                                return;
                            }

                            row.SetPropertyValue("rating_level_" + agency.AgencyCode, r.AggLvl, properties);
                            row.SetPropertyValue("last_" + agency.AgencyCode, r.Value, properties);
                            row.SetPropertyValue("dt_" + agency.AgencyCode, r.Date, properties);
                            row.SetPropertyValue("id_rating_" + agency.AgencyCode, r.RatingCode, properties);
                        });

                    return row;

                }).ToList();
        }

        /// <summary>
        /// Adds a secondary ordering by rating code. With an empty list, codes sort by their own
        /// value. Otherwise they sort by their position in ratings, and codes not in the list get
        /// index -1 and come first. For example, with the list [AAA, AA], the codes AA, BBB, AAA
        /// sort as BBB, AAA, AA.
        /// </summary>
        public static IEnumerable<RatingAggRoleForSecurityResultEx> ThenByRatings(this IOrderedEnumerable<RatingAggRoleForSecurityResultEx> data, List<string> ratings)
        {
            if (!ratings.HasAny())
            {
                return data.ThenBy(v => v.RatingCode);
            }
            return data.ThenBy(v => ratings.IndexOf(v.RatingCode));
        }
    }
}
