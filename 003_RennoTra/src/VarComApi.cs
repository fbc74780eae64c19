using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;

using RennoTra.Helpers;
using RennoTra.Providers;

using Common;

namespace RennoTra
{
    [Description("Расчет Value at Risk & Expected Shortfall")]
    [Guid("9245f732-c5da-11ea-8d9e-00155d642227")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class VarComApi : BaseComApi, IVarComApi
    {
        private readonly IVarProvider _provider = Container.Resolve<IVarProvider>();

        /// <summary>
        /// Создает портфель инструментов из указанного диапазона
        /// </summary>
        /// <param name="source">Ссылка на диапазон листа</param>
        [Description("Создает портфель инструментов из указанного диапазона")]
        public IVarPortfolio GetVarPortfolio([Description("Ссылка на диапазон листа")]object source)
        {
            Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            // A null argument throws, but bad shapes return null after logging, so callers must
            // handle both.
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (!source.TryParse(out object[,] data))
            {
                Logger.Error("GetVarPortfolio - Не удалось разобрать аргумент как массив ");
                return null;
            }

            // Bounds are inclusive, so upper minus lower below 4 means fewer than 5 columns.
            if (data.GetUpperBound(1) - data.GetLowerBound(1) < 4)
            {
                Logger.Error("GetVarPortfolio - В массиве портфеля должно быть не менее 5 колонок");
                return null;
            }

            // Every row is treated as data, so the range passed must not include a header row.
            var model = data.ToModel<VarPortfolioRow>(headers: false);
            // TypedId is built after mapping from the Isin and Type columns.
            model.ForEach(v => v.TypedId = new TypedId(v.Isin, v.Type));
            return new VarPortfolio(model);
        }
    }
}
