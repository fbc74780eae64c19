/*
 * Excel worksheet function with no arguments that loads the reference list of instrument and
 * company ratings and writes it as a table at the calling cell. PrepareCall checks the call first,
 * and an error there is returned before any loading. The work then runs inside ReturnCall, which
 * blocks on the provider's async fetch. The column list and header captions both come from the
 * RatingField descriptors of the resource fields provider. The rows, columns and captions are
 * turned into a table operation through the shared factory.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common;
using ExcelDna.Integration;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using Common.TableExtensions;

namespace RennoTra.EfirFunctions.Rating
{
    /// <summary>
    ///     Функция для загрузки списка рейтингов компаний
    /// </summary>
    internal class EfirRatingsFunction : BaseTableFunction
    {
        private readonly IRatingsProvider _ratingsProvider;
        private readonly IResourceFieldsProvider _resourceFieldsProvider;

        /// <summary>
        /// Функция для загрузки списка рейтингов компаний
        /// </summary>
        public EfirRatingsFunction(
            FunctionRequirements requirements,
            IRatingsProvider ratingsProvider,
            IResourceFieldsProvider resourceFieldsProvider,
            IOperationsFactory factory)
            : base(requirements, factory)
        {
            _ratingsProvider = ratingsProvider;
            _resourceFieldsProvider = resourceFieldsProvider;
        }

        [ExcelFunction(Description = "Загружает справочник рейтингов инструментов и компаний", Category = "EFIR Functions", IsVolatile = false)]
        public object EfirRatings()
        {
            var callInfo = PrepareCall(System.Reflection.MethodBase.GetCurrentMethod(), Array.Empty<object>());
            if (callInfo.HasError)
                return callInfo.Error;

            return ReturnCall(callInfo, () =>
            {
                // Reading Result holds this call until the list arrives, and a null list is
                // reported as a load error instead of an empty table.
                var listRatingsFieldsEx = Task.Run(async () => await _ratingsProvider.GetRatingsExAsync()).Result;
                if (listRatingsFieldsEx == null)
                    return GenericError(callInfo, "Ошибка при загрузке списка рейтингов");

                // Fields and Captions are projected from the same descriptor sequence, so the
                // column built from DbColumn at position i gets the NameEng caption at position i.
                var all = _resourceFieldsProvider.GetFields<RatingField>();

                return new TableDefinition<ListRatingsFieldsEx>(listRatingsFieldsEx)
                {
                    Fields = all.Select(h => h.DbColumn),
                    Captions = all.Select(h => h.NameEng),
                    ShowHeader = ShowHeader.Captions
                }.RowsToTableOperation(callInfo.Caller, Factory);
            });
        }
    }
}
