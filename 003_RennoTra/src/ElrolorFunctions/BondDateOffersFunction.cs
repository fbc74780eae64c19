/*
 * Exposes an Excel function that returns the nearest early-redemption (offer) events for the given
 * bonds as a table. A call is prepared from the reflected method and its arguments, then parsed
 * into a BondDateOffersRequest. Missing fields and date are filled with defaults before the
 * request goes to ReturnCallAsync. Its callback checks the requested fields, fetches the offers
 * from the bond provider and spreads the values over the caller's range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Common;
using Common.RowExtensions;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using RennoTra.EfirFunctions;

namespace RennoTra.ElrolorFunctions;

/// <summary>Ближайшие досрочные погашения для выбираемой облигации</summary>
internal class BondDateOffersFunction : BaseTableFunction {
    private readonly IBondComProvider _bondComProvider;
    /// <summary>
    /// Allowed output columns are the property names of BondDateOfferFields except rn and counter;
    /// the Where query is deferred, so it is evaluated again on each use.
    /// </summary>
    private static readonly IEnumerable<string> _acceptableFields = typeof(BondDateOfferFields).GetPropertyNames()
        .Where(f => !f.EqualsInvariant("rn") && !f.EqualsInvariant("counter"));

    public BondDateOffersFunction(FunctionRequirements requirements, IBondComProvider bondComProvider, IOperationsFactory factory) : base(requirements, factory) {
        _bondComProvider = bondComProvider;
    }

    [ExcelFunction(Description = "Параметры облигаций по ближайшим событиям (досрочные погашения)",
        Category = "BRIDAZO Functions", IsVolatile = false)]
    public object BondDateOffers(
        [ExcelArgument(Name = "instrumentsTypedIds", Description = "Идентификаторы инструментов", AllowReference = true)]
        object instrumentsTypedIds,
        [ExcelArgument(Name = "date", Description = "(необязательный) Дата", AllowReference = true)]
        [DefaultValue(null)] object date,
        [ExcelArgument(Name = "dateType", Description = "(необязательный) Поля для фильтрации по дате: Offer (по умолчанию), Fix, Begin, End.", AllowReference = true)]
        [DefaultValue(BondDateOffersType.Offer)]
        object dateType,
        [ExcelArgument(Name = "typeOperation", Description = "Тип досрочного погашения", AllowReference = true)]
        [DefaultValue(null)]
        object typeOperation,
        [ExcelArgument(Name = "Fields", Description = "(необязательный) Список возвращаемых полей", AllowReference = true)]
        [DefaultValue(null)] object fields) {
        // The reflected method is passed together with the argument values in parameter order; a
        // preparation error goes straight back to the cell.
        CallInfo prepared = PrepareCall(MethodBase.GetCurrentMethod(), instrumentsTypedIds, date, dateType, typeOperation, fields);
        if (prepared.HasError) return prepared.Error;

        if (!BaseParamsParser.TryCreateRequest(prepared, out BondDateOffersRequest request))
            return ErrorReport(request);
        
        // With no Fields given, these seven columns are returned; they pass through the same check
        // against _acceptableFields as user input, so each must be a property of
        // BondDateOfferFields.
        request.Fields = request.Fields ?? new[] { "RequestedCode", "operation_type", "offer_date", "end_offer_date", "rate_date", "beg_order", "end_order" };
        // A missing date means today, which is why Date.Value below can be read without a null
        // check.
        request.Date = request.Date ?? DateTime.Today.ToUnspecified();
        
        return ReturnCallAsync(prepared, async () => {
            // Field validation runs inside the callback, so an unknown name comes back as an
            // argument error that lists the allowed names, not as a preparation error.
            var failedFields = request.Fields.NotIn(_acceptableFields);
            if (failedFields.HasAny()) return InvalidArgumentError(prepared, nameof(request.Fields), failedFields, _acceptableFields);
            try {

                var dateOffers = await _bondComProvider.GetDateOffersAsync(request.InstrumentsTypedIds, request.Date.Value, request.DateType, request.TypeOperation);
                return dateOffers
                    .GetValuesArray(request.Fields)
                    .ExtendArrayToRange(prepared);
            }
            catch (ArgumentException ex) {
                return GenericError(prepared, ex.Message);
            }
        });
    }

    /// <summary>
    /// Parsed argument values filled by TryCreateRequest; the defaults above then replace a missing
    /// Date or Fields.
    /// </summary>
    private class BondDateOffersRequest : ExcelInvokeParams {
        public TypedId[] InstrumentsTypedIds { get; set; }
        public DateTime? Date { get; set; }
        public BondDateOffersType DateType { get; set; }
        public string TypeOperation { get; set; }
        public string[] Fields { get; set; }
    }
}
