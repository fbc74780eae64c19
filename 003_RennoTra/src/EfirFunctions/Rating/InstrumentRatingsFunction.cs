/*
 * Excel function that loads the ratings of an instrument, given by ISIN, and of companies linked
 * to it, and writes them as a table below the calling cell. The rating provider both builds the
 * request from the parsed arguments and fetches the data. The function can clear the previously
 * used range, then blocks until the data arrives. It builds a table of RatingValue rows from the
 * selected rating fields, refuses to write over the calling range, and returns the result of the
 * row-writing operation.
 */
using Common;
using Common.TableExtensions;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Commands;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using TableExtensions = Common.TableExtensions;

namespace RennoTra.EfirFunctions.Rating
{
    internal class InstrumentRatingsFunction : BaseTableFunction
    {
        /// <summary>
        /// Serves both request parsing and data loading for this function.
        /// </summary>
        private readonly IRatingsProvider _ratingsProvider;

        public InstrumentRatingsFunction(FunctionRequirements requirements, IRatingsProvider ratingsProvider, 
            Operations.IOperationsFactory factory) : base(requirements, factory)
        {
            _ratingsProvider = ratingsProvider;
        }

        [ExcelFunction(Description = "Загружает рейтинги инструмента и связанных с ним компаний", Category = "EFIR Functions", IsVolatile = false)]
        public object InstrumentRatings(
            [ExcelArgument(Name = "Isin", Description = "ISIN инструмента")] object isin,
            [ExcelArgument(Name = "Date", Description = "Рейтинги на эту дату - строка или ячейка в формате DD.MM.YYYY")] object date,
            [ExcelArgument(Name = "Bond Ratings", Description = "Список нужных рейтингов инструмента через запятую или звёздочка - загрузить все рейтинги"), DefaultValue(null)] object bondRatings,
            [ExcelArgument(Name = "Company Ratings", Description = "Список нужных рейтингов компаний через запятую или звёздочка - загрузить все рейтинги"), DefaultValue(null)] object companyRatings,
            [ExcelArgument(Name = "Company Flags", Description = "(необязательный) Битовая маска: 1 - эмитент-оператор, 2 - реальный заёмщик, 4 - гарант"), DefaultValue(1)] object companyFlags,
            [ExcelArgument(Name = "Rating Fields", Description = "(необязательный) Список возвращаемых колонок: Name, Last, Outlook, Change, Time, Role"), DefaultValue(null), AcceptableValues("Name", "Last", "Outlook", "Change", "Time", "Role")] object ratingFields,
            [ExcelArgument(Name = "Auto Clear", Description = "(необязательный) Флаг (0 или 1), указывающий на необходимость очистки старых данных"), DefaultValue(true)] object autoClear,
            [ExcelArgument(Name = "Show Header", Description = "(необязательный) Флаг (0 или 1), указывающий на необходимость загрузки имен столбцов"), DefaultValue(TableExtensions.ShowHeader.Codes), AcceptableValues(TableExtensions.ShowHeader.Codes, TableExtensions.ShowHeader.None)] object showHeader)
        {
            // The arguments are passed in the method's parameter order, so that they bind to the
            // metadata of the current method.
            var preparedCall = PrepareCall(MethodBase.GetCurrentMethod(), 
                isin, date, bondRatings, companyRatings, companyFlags, ratingFields, autoClear, showHeader);
            if (preparedCall.HasError)
            {
                return preparedCall.Error;
            }
            // Request validation is delegated to the rating provider, which reports errors through
            // the request it returns.
            if (!_ratingsProvider.TryCreateRequest(preparedCall, out InstrumentRatingsRequest request))
            {
                return ErrorReport(request);
            }
            // Unlike the async table functions, this callback runs and returns its result
            // synchronously.
            return ReturnCall(preparedCall, request, () =>
            {
                if (request.AutoClear)
                {
                    // Only the width, the number of rating columns, is known before loading, so
                    // zero is passed as the height.
                    BaseFunctionExt.ClearUsedRange(request, Factory, request.RatingFields.Length, 0);
                }

                // Blocks the calling thread until the provider finishes, and a provider exception
                // surfaces wrapped in an AggregateException.
                var data = Task.Run(async () => await _ratingsProvider.GetDataAsync(request))
                    .Result;
                if (data == null)
                {
                    // A null result from the provider becomes #VALUE! in the cell.
                    return ExcelError.ExcelErrorValue;
                }

                var table = new TableExtensions.TableDefinition<RatingValue>(data)
                {
                    Fields = request.RatingFields,
                    ShowHeader = request.ShowHeader,
                };
                // Writing is abandoned if the table range would cover the calling cells.
                if (request.IntersectsWith(table.GetEntireRange(request.Caller)))
                {
                    return IntersectionError(preparedCall);
                }
                // The cell receives whatever value the row-writing operation returns.
                return table.RowsToTableOperation(request.Caller, Factory);
            });
        }
    }
}
