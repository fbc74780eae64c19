/*
 * Loads bond and company credit ratings from the rating API for the spreadsheet functions. Company
 * and instrument identifiers are first resolved through the companies and fin-tool caches. Request
 * rating lists are validated or converted against the rating classifier, which GetRatingsExAsync
 * builds with scale names attached. For one instrument, raw rows are filtered by role and by the
 * requested ratings, grouped under a role label, and flattened into RatingValue items.
 * TryCreateRequest parses and validates a call; GetDataAsync runs it and leaves an error message
 * on the request when nothing comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Requests.V2.Rating;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Models.Ratings;

namespace RennoTra.Providers {
    public class RatingsProvider : IRatingsProvider {
        private readonly IAddInLogger                          _log;
        private readonly IRatingApi                            _ratingApi;
        private readonly IFinToolCache                         _finToolCache;
        private readonly ICompaniesCache                       _companiesCache;
        private readonly IEfirMapper _mapper;

        public RatingsProvider(IAddInLogger log, IRatingApi ratingApi, IFinToolCache finToolCache, ICompaniesCache companiesCache, IEfirMapper mapper) {
            _log                            = log;
            _ratingApi                      = ratingApi;
            _finToolCache                   = finToolCache;
            _companiesCache                 = companiesCache;
            _mapper                         = mapper;
        }

        /// <summary>
        /// Returns an empty sequence when the company is not in the cache; otherwise it queries by
        /// the cached primary id as a FININSTID and sorts the rows by award date, ascending.
        /// </summary>
        public async Task<IEnumerable<CompanyRatingsFields>> GetCompanyRatingsAsync(TypedId companyId, DateTime date, string[] ratings) {
            if (!_companiesCache.TryFindItem(companyId, out var found))
                return Enumerable.Empty<CompanyRatingsFields>();

            return (await _ratingApi.CompanyRatingsAsync(new CompanyRatingsRequestExt {
                idType                      = "FININSTID",
                date                        = date,
                filter                      = FilterForRatings(ratings),
                Id                          = found.Item2.GetPrimaryId().ToString()
            }).ValueOrThrow()).OrderBy(v => v.date_award);
        }

        /// <summary>
        /// Builds the API filter expression; null means no filter, for no ratings or when the first
        /// entry is "*". Numeric entries go to HID and others to CODE_NAME with single quotes
        /// doubled, so ["5","A'B"] gives "HID in (5) or CODE_NAME IN ('A''B')".
        /// </summary>
        public static string FilterForRatings(string[] arrRatings) {
            if (!arrRatings.HasAny() || arrRatings[0] == "*") {
                return null;
            }

            List<int> intRatings = new List<int>();
            List<string> codeNames = new List<string>();
            foreach(string rating in arrRatings) {
                if (int.TryParse(rating, out int hid)) {
                    intRatings.Add(hid);
                } else {
                    codeNames.Add(rating);
                }
            }

            if (intRatings.Count > 0 && codeNames.Count == 0) {
                return "HID in (" + String.Join(",", intRatings) + ")";
            } else if (intRatings.Count == 0 && codeNames.Count > 0) {
                return "CODE_NAME IN (" + String.Join(",", codeNames.Select(codeName => "'" + codeName?.Replace("'", "''") + "'")) + ")";
            } else if (intRatings.Count > 0 && codeNames.Count > 0) {
                return "HID in (" + String.Join(",", intRatings) + ") or CODE_NAME IN (" + String.Join(",", codeNames.Select(codeName => "'" + codeName?.Replace("'", "''") + "'")) + ")";
            }
            return null;
        }

        /// <summary>
        /// Maps a user field name to the rating column name, comparing in upper case; unknown names
        /// come back unchanged, in their original case.
        /// </summary>
        public static string ReplaceCompanyRatingField(string field) {
            switch (field.ToUpper()) {
                case "NAME":
                    return "CODE_NAME";
                case "OUTLOOK":
                    return "FORECAST";
                case "TIME":
                    return "DATE_AWARD";
                case "LAST":
                    return "VALUE";
                default:
                    return field;
            }
        }

        /// <summary>
        /// Loads the scales and the rating list, then attaches each rating's scale name through a
        /// dictionary keyed by scale id; ToDictionary throws if two scales share an id.
        /// </summary>
        public async Task<IEnumerable<ListRatingsFieldsEx>> GetRatingsExAsync() {
            var scales    = await _ratingApi.ListScalesAsync().ValueOrThrow();
            var ratings    = (await _ratingApi
                .ListRatingsAsync().ValueOrThrow())
                    .MapTo<ListRatingsFieldsEx>(_mapper)
                    .WithScaleNames(scales.ToDictionary(s => s.id));
            return ratings;    
        }

        /// <summary>
        /// The instrument's Id is used as the ISIN looked up in the fin-tool cache.
        /// </summary>
        public Task<IEnumerable<RatingValue>> GetSecurityRatingsAsync(TypedId instrumentTypedId, DateTime date, string[] bondRatings, string[] companyRatings, CompanyFlags roles) =>
            GetInstrumentRatings_DataHub(new InstrumentRatingsRequest { Isin = instrumentTypedId.Id, Date = date, BondRatings = bondRatings, CompanyRatings = companyRatings, CompanyFlags = roles });

        private async Task<IEnumerable<RatingValue>> GetInstrumentRatings_DataHub(InstrumentRatingsRequest request) {
            
            // On a cache miss the error text goes onto the request's CallInfo and null is
            // returned, which GetDataAsync checks before setting its generic message.
            if (!_finToolCache.TryFindItem(request.Isin, out var finTool)) {
                request.CallInfo.SetError($"Инструмент \"{request.Isin}\" не найден");
                return null;
            }

            var rows          = await _ratingApi.SecurityRatingsAsync(
                new SecurityRatingsRequestExt { FintoolId = finTool.fintoolid, date = request.Date }).ValueOrThrow();

            return await PrepareRatingDataForSingleInstrument(request, rows);
        }

        /// <summary>
        /// Default field list that TryCreateRequest puts on a request naming no fields.
        /// </summary>
        static readonly string[] AcceptableFields      = { "Name", "Last", "Outlook", "Change", "Time", "Role" };

        /// <summary>
        /// Groups rows by a role label in results. Each group's values are keyed by the requested
        /// code, or by the row's code name if not requested, and then flattened in the order the
        /// groups and values were first added.
        /// </summary>
        private async Task<IList<RatingValue>> PrepareRatingDataForSingleInstrument(InstrumentRatingsRequest request, IEnumerable<SecurityRatingsFields> rows) {
            // A leading "*" means every rating of that kind is wanted and no placeholders are
            // seeded.
            var allBondRatings        = request.BondRatings.HasAny()    && request.BondRatings.First()    == "*";
            var allCompanyRatings     = request.CompanyRatings.HasAny() && request.CompanyRatings.First() == "*";
            // A null list becomes a set holding one empty string, so the Contains checks below run
            // and match only a rating whose hid or code name is the empty string.
            var bondRatings           = new HashSet<string>(request.BondRatings    ?? new[] { "" });
            var companyRatings        = new HashSet<string>(request.CompanyRatings ?? new[] { "" });
            var guarants              = new Dictionary<string, int>();
            var offerors              = new Dictionary<string, int>();
			var ratingsInfo = await GetRatingsExAsync();

            var results               = new List<RatingResult>();
            // Seeds the empty-key group with one placeholder per requested bond rating, so these
            // appear in request order even when no row carries them.
            if (!allBondRatings) {
                AddRating(string.Empty, request.BondRatings);
            }

            bool DoesRowMatchBond(SecurityRatingsFields row) =>
                bondRatings.Contains(row.hid.ToString()) || bondRatings.Contains(row.code_name);

            bool DoesRowMatchCompany(SecurityRatingsFields row) =>
                companyRatings.Contains(row.hid.ToString()) || companyRatings.Contains(row.code_name);

            // Maps code name to English agency name, used to fill Agency on values that lack one.
            var ratingAgencies        = ratingsInfo.ToDistinctDictionary(v => v.code_name, v => v.agency_eng);
            foreach (var row in rows) {
                // Rows without a hid are skipped entirely.
                if (row.hid.HasValue) {
                    // The company key is the OKPO code, else the fininstid, else empty; it is what
                    // numbers guarantors and offerors.
                    var              companyId = row.okpo ?? row.fininstid?.ToString() ?? string.Empty;
                    string           companyRole = string.Empty;

                    if (row.role is not null) {
                        // The guarded cases come first, so a role whose flag is missing from
                        // CompanyFlags is skipped before it can reach the unguarded case that
                        // labels it.
                        switch (row.role.Value) {
                            case -1: // не задействовано
                                continue;
                            case 1 when (request.CompanyFlags & CompanyFlags.Emitent) == 0: // эмитент
                            case 2 when (request.CompanyFlags & CompanyFlags.Borrower) == 0: // должник
                            case 3 when (request.CompanyFlags & CompanyFlags.Guarantor) == 0: // гарант
                            case 4 when (request.CompanyFlags & CompanyFlags.Offeror  ) == 0: // оферент
                                continue;
                            case 1: // эмитент
                                companyRole = "Issuer"; break;
                            case 2: // должник
                                companyRole = "Borrower"; break;
                            case 3: // гарант
                                // The first distinct guarantor company gets 1, the next 2, so two
                                // rows for the same company share "Guarant 1".
                                if (!guarants.TryGetValue(companyId, out var guarant)) {
                                    guarant = guarants.Count + 1;
                                    guarants[companyId] = guarant;
                                }
                                companyRole = $"Guarant {guarant}"; break;
                            case 4: // оферент
                                if (!offerors.TryGetValue(companyId, out var offeror)) {
                                    offeror = offerors.Count + 1;
                                    offerors[companyId] = offeror;
                                }
                                companyRole = $"Offeror {offeror}"; break;
                        }
                    }


                    // Role 0 marks a bond rating; any other role, including a null role, is
                    // treated as a company rating.
                    if (row.role == 0) {
                        if (!allBondRatings && !DoesRowMatchBond(row))
                            continue;

                        // AddRating returns the existing group for this role label, so the request
                        // list only seeds placeholders the first time a label appears.
                        var entry               = AddRating(companyRole, allBondRatings ? null : request.BondRatings);
                        var rv                  = entry.GetOrAddValueForRating(row.hid.Value, row.code_name);
                        rv.CodeName             = row.code_name;
                        rv.Last                 = row.id_value;
                        rv.Outlook              = row.forecast;
                        rv.Change               = row.change;
                        // A missing award date becomes DateTime.MinValue.
                        rv.Time                 = row.date_award ?? DateTime.MinValue;
                        rv.CompanyRole          = companyRole;
                        // Agency is kept from a placeholder that found it in the classifier and
                        // only looked up by code name otherwise.
                        if (rv.Agency.IsNone()) {
                            rv.Agency = ratingAgencies?.GetValueOrDefault(rv.CodeName);
                        }
                    }
                    else {
                        if (!allCompanyRatings && !DoesRowMatchCompany(row))
                            continue;

                        // Company rating groups are keyed by role label, e.g. "Issuer" or "Guarant
                        // 2", each seeded with the requested company ratings.
                        var entry               = AddRating(companyRole, allCompanyRatings ? null : request.CompanyRatings);
                        var rv                  = entry.GetOrAddValueForRating(row.hid.Value, row.code_name);
                        rv.CodeName             = row.code_name;
                        rv.Last                 = row.id_value;
                        rv.Outlook              = row.forecast;
                        rv.Change               = row.change;
                        rv.Time                 = row.date_award ?? DateTime.MinValue;
                        rv.CompanyRole          = companyRole;
                        if (rv.Agency.IsNone()) {
                            rv.Agency = ratingAgencies?.GetValueOrDefault(rv.CodeName);
                        }

                    }
                }
            }

            IList<RatingValue> resultValues = results.SelectMany(res => res.Values).Select(res => res.Value).ToList();
            return resultValues;
            
            // Finds a group by exact key or creates it. For each requested rating, a numeric entry
            // is matched against the classifier id and any other against the code name. The
            // placeholder keeps the requested text as its code, so a later row with that hid or
            // code name fills it.
            RatingResult AddRating(string key, IEnumerable<string> ratings) {
                var existing  = results.FirstOrDefault(r => r.Key.Equals(key));
                if (existing is not null)
                    return existing;
                var entry     = new RatingResult { Key = key, Values = new List<RatingByCode>() };
                results.Add(entry);
                if (ratings is null)
                    return entry;

                foreach (var rating in ratings) {
	                ListRatingsFieldsEx cachedRating = int.TryParse(rating, out int hid) ? ratingsInfo.FirstOrDefault(r => r.id == hid) : ratingsInfo.FirstOrDefault(r => r.code_name == rating);
                    RatingValue rv;
                    rv = new RatingValue {
                        CodeName   = cachedRating?.code_name ?? rating,
                        Agency = cachedRating?.agency_eng
                    };

                    entry.Values.Add(new RatingByCode(rating, rv));
                }

                return entry;
            }
        }

        /// <summary>
        /// Returns false when the parser fails, when neither bond nor company ratings are given, or
        /// when CheckRatings rejects some rating. The check runs on a pool thread and the call
        /// blocks on its result.
        /// </summary>
        public bool TryCreateRequest(CallInfo call, out InstrumentRatingsRequest outRequest) {
            if (!BaseParamsParser.TryCreateRequest<InstrumentRatingsRequest>(call, out var t, false, true)) {
                outRequest = t;
                return false;
            }
            outRequest = t;

            if (!t.BondRatings.HasAny() && !t.CompanyRatings.HasAny()) {
                return t.SetGenericError("Не указан ни один рейтинг");
            }

            if (!t.RatingFields.HasAny()) {
                t.RatingFields = AcceptableFields;
            }
            
            
            // The first item is the validity flag, the second a label such as "Bond Ratings", and
            // the third the rejected values.
            var checkResult  = Task.Run(async () => await CheckRatings(t)).Result;
            var error        = checkResult.Item1;
            var incorrect    = checkResult.Item2;
            var acceptable   = checkResult.Item3; 
            // When the check passed the result is true and no error is set; otherwise the label
            // and rejected values are formatted into the request's error.
            var isValid = error || t.SetGenericError(
                BaseParamsParser.InvalidArgument(incorrect, acceptable, new[] { "См. классификатор рейтингов" }));
            return isValid;
        }

        /// <summary>
        /// Returns (true, null, null) when both lists are null or all entries are accepted.
        /// Otherwise it returns false, which list failed, and its rejected entries, checking bond
        /// ratings before company ratings.
        /// </summary>
        public async Task<(bool, string , IEnumerable<string>)> CheckRatings(IRatingsRequest request) {
            if (request?.BondRatings == null && request?.CompanyRatings == null) {
                return (true, null, null);
            }
            var ratings = await GetRatingsExAsync();
            
            // Despite the name, this builds the accepted set: every code name, rating_id and id of
            // the matching classifier rows, plus "*".
            IEnumerable<string> FindIncorrect(Func<ListRatingsFieldsEx, bool> where) {
                var acceptableForType = ratings.Where(where);
                var result            = acceptableForType.Select(row => row.code_name).ToList();
                result.AddRange(acceptableForType.Select(row => row.rating_id.ToString()));
                result.AddRange(acceptableForType.Select(row => row.id.ToString()));
                result.Add("*");
                return result;
            }
            
            if (request.BondRatings != null) {
                // The filtered array is written back to the request, so callers later see the list
                // with entries failing Is() removed.
                request.BondRatings    = request.BondRatings.Where(r => r.Is()).ToArray();
                var invalidBondRatings = request.BondRatings.NotIn(FindIncorrect(row => row.for_instrument == 1));
                if (invalidBondRatings.HasAny()) {
                    return (false, "Bond Ratings", invalidBondRatings );
                }
            }

            if (request.CompanyRatings != null) {
                request.CompanyRatings    = request.CompanyRatings.Where(r => r.Is()).ToArray();
                var invalidCompanyRatings = request.CompanyRatings.NotIn(FindIncorrect(row => row.for_company == 1));
                if (invalidCompanyRatings.HasAny()) {
                    return (false, "Company Ratings", invalidCompanyRatings);
                }
            }

            return (true, null, null);
        }

        /// <summary>
        /// Rewrites the request's rating lists as classifier ids in place, keeping only ratings
        /// valid for that kind.
        /// </summary>
        public async Task ConvertToUserIds(IRatingsRequest request) {
            if (!request.BondRatings.HasAny() && !request.CompanyRatings.HasAny())
                return;

            var ratings       = await GetRatingsExAsync();

            // A rating matches by code name through EqualsInvariant or by parsing as a number
            // equal to the row id.
            bool IsValid(ListRatingsFieldsEx row, string rating) =>
                row.code_name.EqualsInvariant(rating) || (long.TryParse(rating, out var id) && id == row.id);

            string[] ConvertToIds(string[] sourceRatings, Func<ListRatingsFieldsEx, bool> where) {
                // Any "*" in the list turns the whole list into an empty array.
                var allRatings = sourceRatings.Any(r => r == "*");
                if (allRatings) {
                    return Array.Empty<string>();
                }
                // Each entry takes the first classifier row of the right kind that matches it;
                // entries with no match are dropped, so the result can be shorter than the input.
                return sourceRatings.Select(rating => ratings
                    .FirstOrDefault(row => where(row) && (allRatings || IsValid(row, rating))))
                    .NoNulls().Select(row => row.id.ToString()).ToArray();
            }

            if (request.BondRatings.HasAny()) {
                request.BondRatings    = ConvertToIds(request.BondRatings, row => row.for_instrument == 1);
            }

            if (request.CompanyRatings.HasAny()) {
                request.CompanyRatings = ConvertToIds(request.CompanyRatings, row => row.for_company == 1);
            }
        }

        /// <summary>
        /// A generic error is set only when no earlier step, such as the cache lookup, has already
        /// left a message.
        /// </summary>
        public async Task<IEnumerable<RatingValue>> GetDataAsync(InstrumentRatingsRequest request) {
            var result = await GetInstrumentRatings_DataHub(request);
            if (result is not null)
                return result;

            if (request.CallInfo.ErrorMsg.IsNone())
                request.SetGenericError("Ошибка при загрузке рейтингов инструмента");

            return null;
        }

        /// <summary>
        /// Resolves the codes through the companies cache, queries aggregates by FININSTID, and
        /// maps rows back to the requested codes. Failures go through ValueOrNull with the logger
        /// instead of throwing.
        /// </summary>
        public async Task<IEnumerable<CompanyRatingsAggFieldsEx>> GetCompanyRatingsAggAsync(IEnumerable<TypedId> codes, MinMaxAggregationMethod aggType, 
                                                                                                    string usingType, string priorityRa, string companyName, DateTime? date) {
            var findResult = _companiesCache.FindItems(codes);
            var cfoids = findResult.Item1.GetPrimaryIds().ToTypedIds("FININSTID");
            var ratings = await _ratingApi.CompanyRatingsAggAsync(cfoids, aggType, usingType, priorityRa: priorityRa, companyName: companyName, date: date).ValueOrNull(_log);
            return ratings.UpdateRequestedCodes(_companiesCache, codes, findResult, false);
        }

        /// <summary>
        /// Throws when the company is unknown or when CheckRatings rejects some entry; the message
        /// lists the rejected values. The request is keyed by the cached fininstid and the sort
        /// enum is sent as its integer value.
        /// </summary>
        public async Task<IEnumerable<CompanyRatingsHistFieldsEx>> GetCompanyRatingsHistAsync(TypedId companyId, DateTime dateFrom, DateTime dateTo, string[] ratings, CompanyRatingsHistSortType sortType) {
            if (!_companiesCache.TryFindItem(companyId, out var found)) {
                throw new Exception($"Идентификатор {companyId} не найден в категории \"компании\"");
            }
            var (isValid, _, acceptable) = await CheckRatings(new InstrumentRatingsRequest { CompanyRatings = ratings });
            if (!isValid) {
                throw new Exception("Указаны некорректные рейтинги: " + acceptable.ToCommaDelimitedText());
            }
            var request = new CompanyRatingsHistRequestExt {
                Id = found.Item2.fininstid.ToString(),
                dateFrom = dateFrom,
                dateTo = dateTo,
                ratings = ratings,
                sort = (int)sortType
            };
            return await _ratingApi.CompanyRatingsHistAsync(request).ValueOrThrow();
        }

        /// <summary>
        /// History of the companies' ratings, one request per company found in the cache; the
        /// rating filter takes ids or code names.
        /// </summary>
        public async Task<IEnumerable<CompanyRatingsHistoryFieldsEx>> GetCompanyRatingsHistoryAsync(TypedId[] companyTypedIds, DateTime dateFrom, DateTime? dateTo = null, TypedId[] ratingCodes = null) {
            // Distinct primary ids make companies requested twice get one API call each.
            var findResult = _companiesCache.FindItems(companyTypedIds);
            var ratings    = ratingCodes?.Select(v => v.Id).ToArray();
            var rows       = new List<CompanyRatingsHistoryFieldsEx>();
            foreach (var fininstid in findResult.Item1.GetPrimaryIds().Distinct()) {
                var history = await _ratingApi.CompanyRatingsHistAsync(new CompanyRatingsHistRequestExt {
                    Id       = fininstid.ToString(),
                    dateFrom = dateFrom,
                    dateTo   = dateTo ?? DateTime.Today,
                    ratings  = ratings
                }).ValueOrThrow();
                // Each row is stamped with the fininstid it was queried for, so
                // UpdateRequestedCodes can tie it back to the requested identifiers.
                rows.AddRange(history.MapTo<CompanyRatingsHistoryFieldsEx>(_mapper).ForEach(r => r.fininstid = fininstid));
            }
            return rows.UpdateRequestedCodes(_companiesCache, companyTypedIds, findResult);
        }

        /// <summary>
        /// One group of rating values sharing a role label, with values in insertion order.
        /// </summary>
        private class RatingResult {
            public string              Key      { get; set; }
            public List<RatingByCode>  Values   { get; set; }

            /// <summary>
            /// Returns null when Values is null. Otherwise it matches a code equal to the hid in
            /// invariant digits or to the code name; e.g. placeholder "12" is filled by a row with
            /// hid 12. With no match it appends a value keyed by the code name.
            /// </summary>
            public RatingValue GetOrAddValueForRating(long hid, string codeName) {
                if (Values == null) {
                    return null;
                }

                string strHid = hid.ToString(System.Globalization.CultureInfo.InvariantCulture);
                var ratingByCode = Values.FirstOrDefault(v => v.Code != null && (v.Code.Equals(strHid) || v.Code.Equals(codeName)));

                if (ratingByCode == null) {
                    ratingByCode = new RatingByCode(codeName, new RatingValue());
                    Values.Add(ratingByCode);
                }
                return ratingByCode.Value;
            }
        }
    }
}
