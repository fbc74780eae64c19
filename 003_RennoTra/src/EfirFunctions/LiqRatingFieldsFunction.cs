/*
 * Answers the Excel function LiqRatingFields, which takes no arguments and lists the fields usable
 * with LiqRatingParams. The resource-fields provider supplies LiqRatingField records. These are
 * wrapped in a table definition that limits and orders the columns and shows captions in the
 * header. The operations factory then turns that table into rows for the calling cell.
 */
using System;
using System.Reflection;

using Common;
using Common.TableExtensions;

using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;

using ExcelDna.Integration;
using ExcelDna.Integration.Extensibility;

namespace RennoTra.EfirFunctions
{
    class LiqRatingFieldsFunction : BaseTableFunction
    {
        /// <summary>
        /// Sets both which LiqRatingField properties appear and their column order, from left to
        /// right. Being public, it can be read from outside this class.
        /// </summary>
        public static readonly string[] DisplayFields = new[]
        {
            nameof(LiqRatingField.Code),
            nameof(LiqRatingField.NameRus),
            nameof(LiqRatingField.FullNameRus),
            nameof(LiqRatingField.NameEng),
            nameof(LiqRatingField.FullNameEng),
            nameof(LiqRatingField.IsDefault)
        };

        private readonly IResourceFieldsProvider _resourceFieldsProvider;

        public LiqRatingFieldsFunction(
            FunctionRequirements requirements,
            IResourceFieldsProvider resourceFieldsProvider,
            IOperationsFactory factory) :
            base(requirements, factory)
        {
            _resourceFieldsProvider = resourceFieldsProvider;
        }

        [ExcelFunction(Description = "Cписок полей для функции LiqRatingParams",
            Category = "EFIR Functions", IsVolatile = false)]
        public object LiqRatingFields()
        {
            // An empty argument array is passed because the function declares no parameters.
            var callInfo = PrepareCall(MethodInfo.GetCurrentMethod(), Array.Empty<object>());

            // A preparation error is returned as is. Otherwise the table is built inside
            // ReturnCall, so the provider is queried only on a successful call.
            return callInfo.HasError ?
                callInfo.Error :
                ReturnCall(callInfo,
                    () => new TableDefinition<LiqRatingField>(_resourceFieldsProvider.GetFields<LiqRatingField>())
                          {
                              Fields = DisplayFields,
                              ShowHeader = ShowHeader.ShowCaption,
                              CaptionsUsage = DataUsage.ForValue,
                          }.
                          RowsToTableOperation(
                              callInfo.Caller,
                              Factory));
        }
    }
}
