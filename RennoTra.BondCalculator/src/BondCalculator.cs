/*
 * Exposes bond calculations to COM clients by forwarding each call to a shared
 * BondCalculatorDataSource and shaping its result. CalcBondFromPrice passes every caller option
 * through and returns all calculated rows as a table. YieldToMaturity fixes the options to
 * maturity-only defaults and returns one number. Both block until the asynchronous data fetch and
 * calculation finish.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Common;
using Efir.DataHub.Models.Requests.V2.Bond;
using RennoTra.Common;
using RennoTra.Models;
using BridaZo.BondCalculator;

namespace RennoTra.BondCalculator
{
    [Description("Расчет доходностей облигаций")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("9860a3ac-1a74-11ea-88a1-186024a4f1ba")]
    public class BondCalculator : IBondCalculator
    {
        private readonly BondCalculatorDataSource _bondCalc;

        public BondCalculator()
        {
            _bondCalc = ComDataSource.GetDataSource<BondCalculatorDataSource>();

            // A null data source fails construction here, so neither method can run against a null
            // field.
            if (_bondCalc == null)
            {
                throw new ApplicationException("Источник данных " + nameof(BondCalculatorDataSource) + " не инициализирован");
            }
        }

        [Description("Рассчитывает доходность к различным опорным точкам")]
        public ITableResult CalcBondFromPrice(
            [Description("Код инструмента (ISIN, регномер, FintoolId)")] string id,
            [Description("Дата расчета")] DateTime date,
            [Description("Значение цены")] double value,
            [Description("Тип цены")] int valueType = (int)CalculateBondValueType.FullPricePercent,
            [Description("Опорные точки для расчета, по умолчанию M")] string points = "M",
            [Description("Дата продажи")] object dateSell = null,
            [Description("Цена продажи")] double priceSell = 0,
            [Description("При расчете использовать даты реальных выплат, по умолчанию False")] bool usePayDate = false,
            [Description("Сдвиг в рабочих днях при получении платежа для реинвеста, по умолчанию 0")] int shiftInDays = 0,
            [Description("Учитывать даты закрытия реестра, по умолчанию 0")] bool useFixDate = false,
            [Description("Размер комиссии в долях")] double commission = 0,
            [Description("Потери на проскальзывание в долях, по умолчанию 0")] double slippage = 0,
            [Description("Номер модели налогообложения, по умолчанию 0")] int taxNo = 0)
        {
            // Task.Run runs the async call on the thread pool, and .Result blocks the COM caller
            // until it completes; exceptions surface wrapped in an AggregateException. The
            // tolerance here is fixed at 1e-06.
            var result = Task.Run(async () => await _bondCalc.CalculateBondToPointsAsync(
                id,
                date,
                value,
                valueType,
                points,
                BaseParamsParser.Parse<DateTime?>(dateSell, null),
                priceSell,
                usePayDate,
                shiftInDays,
                useFixDate,
                commission,
                slippage,
                taxNo,
                1e-06)).Result;

            var error = new ErrorMessage();
            // An error does not throw. It travels in the returned table's ErrorMessage, alongside
            // whatever Items the result holds.
            if (result.HasError)
            {
                error.ErrorMsg = result.Error;
            }

            // Column headers are CalculatedBond's property names with a trailing PRC replaced by
            // %, so XPRC becomes X%. PRC elsewhere in a name is kept because the pattern is
            // anchored with $.
            var columns = typeof(CalculatedBond)
                .GetPropertyNames()
                .Select(v => Regex.Replace(v, "PRC$", "%"));

            return new TableResult(result.Items, error, null, columns, null);
        }

        [Description("Доходность к погашению")]
        public double YieldToMaturity(
            [Description("Код инструмента (ISIN, регномер, FintoolId)")] string id,
            [Description("Цена на дату")] IBondPrice price,
            [Description("Первое приближение в процентах")] YieldToMaturityPct yield0,
            [Description("Сходимость")][DefaultParameterValue(0.0001)] double epsilon)
        {
            // Only point M is requested, with no sale, commission or slippage and tax model 0. The
            // price object's date, value and value type drive the lookup, and the caller's epsilon
            // sets the tolerance.
            var result = Task.Run(async () => await _bondCalc.CalculateBondToPointsAsync(
                id,
                price.Date(),
                price.Value(),
                price.ValueType(),
                "M",
                null,
                0,
                false,
                0,
                false,
                0,
                0,
                0,
                epsilon)).Result;

            // NaN stands for both a reported error and an empty item list, so callers cannot tell
            // these apart.
            return result.HasError
                ? double.NaN
                : result.Items.FirstOrDefault()?.Yield ?? double.NaN;
        }
    }
}
