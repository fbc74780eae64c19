/*
 * Runs a bond calculation for one instrument. It loads the bond's data through a provider, builds
 * a BridaZo calculator with the caller's options, evaluates the requested reference points and
 * maps each result row to CalculatedBond. A missing data set or a calculator error comes back as
 * an error Result rather than a value list.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using AutoMapper;
using Common;
using DataHubAdapter;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using BridaZo.BondCalculator;
using BridaZo.BondCalculator.Enums;
using BridaZo.BondCalculator.Models;
using Efir.DataHub.Models.Requests.V2.Bond;

namespace RennoTra.BondCalculator
{
    public class BondCalculatorDataSource : ComDataSource
    {
        /// <summary>
        /// One mapper configuration is built lazily and shared by every instance. Each constructor
        /// creates its own mapper from it.
        /// </summary>
        private static readonly Lazy<MapperConfiguration> MapperConfiguration = new Lazy<MapperConfiguration>(() =>
            new MapperConfiguration(cfg => { cfg.AddProfile(typeof(BondCalculatorProfile)); }));

        private readonly Lazy<IBondDataProvider> _lazyBondDataProvider;
        private readonly IMapper _mapper;

        public BondCalculatorDataSource(Autofac.IContainer container)
        {
            var mapper = MapperConfiguration.Value.CreateMapper();
            var logger = container.Resolve<IAddInLogger>();

            // The provider's dependencies are resolved from the container only on the first
            // calculation, so the container must still resolve them at that time. The logger, in
            // contrast, is resolved at construction.
            _lazyBondDataProvider = new Lazy<IBondDataProvider>(() =>
                new BondDataProvider(
                    container.Resolve<IBridaZoApi>(),
                    container.Resolve<IBondApi>(),
                    container.Resolve<IWorkingDaysProvider>(),
                    container.Resolve<ICalendarProvider>(),
                    container.Resolve<IFinToolCache>(),
                    mapper,
                    logger));

            _mapper = mapper;
        }

        public async Task<Result<CalculatedBond>> CalculateBondToPointsAsync(
            string id,
            object dateFrom,
            double fullPrice,
            int valueType,
            string points,
            DateTime? dateSell = null,
            double priceSell = 0,
            bool usePayDate = false,
            int shiftInDays = 0,
            bool useFixDate = false,
            double commission = 0,
            double slippage = 0,
            int taxNo = 0,
            double epsilon = 0.0001)
		{
            // fullPrice carries whatever kind of value valueType describes. Both are handed to the
            // provider together with the parsed date.
            var data = await _lazyBondDataProvider
                .Value
                .GetBondCalcDataAsync(id, BaseParamsParser.Parse<DateTime?>(dateFrom, null), fullPrice, (CalculateBondValueType)valueType);

            if (data == null)
                return Result<CalculatedBond>.FromError("Не удалось получить данные облигации");

            var bond = new BridaZo.BondCalculator.BondCalculator(
                data,
                usePayDate: usePayDate,
                useFixDate: useFixDate,
                shiftDays: shiftInDays,
                couponMethod: CouponMethod.Original,
                epsilon: epsilon,
                commission: commission,
                slippage: slippage);

            // The points string (for example the default M) is parsed into reference point
            // requests, and dateSell and priceSell are passed on as given.
            var pointsRequests = ReferencePointRequest.ParsePoints(points);

            var result = bond.CalculateFromFullPrice(
                pointsRequests,
                dateSell,
                priceSell);

            if (result.HasError)
                return Result<CalculatedBond>.FromError(result.Error);

            // Each calculator result becomes one CalculatedBond, so the row count matches what the
            // calculator returned.
            return Result<CalculatedBond>.FromEnumerable(result.Value
                .Select(c => _mapper.Map<CalculatedBond>(c)));
        }
	}
}
