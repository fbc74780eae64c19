/*
 * Exposes the add-in's data queries as a data source. Each method resolves the services it needs
 * from the Autofac container, builds a fresh getter for that one call and returns its result
 * unchanged. The container is kept for those per-call resolutions. The logger is resolved once in
 * the constructor and passed only to the surety getter.
 */
using Autofac;
using Common;
using RennoTra.Log;
using RennoTra.Providers;
using System;

namespace CalriLin.DataProvider
{
    /// <summary>
    /// Команды получения данных
    /// </summary>
    public class CalriLinCommand : ComDataSource
    {
        private readonly IAddInLogger _logger;
        private readonly IContainer _container;

        /// <summary>
        /// Конструктор
        /// </summary>
        public CalriLinCommand(IContainer container)
        {
            // Resolving here makes construction throw if no logger is registered, rather than
            // failing on the first surety query.
            _logger = container.Resolve<IAddInLogger>();
            _container = container;
        }

        /// <summary>
        /// Класс ЦБ
        /// </summary>
        public string GetClassOfInstrument(string isin, DateTime date)
        {
            // Getters keep no state between calls, so creating one per query keeps queries
            // independent. The lifetimes of the resolved services are left to the container's
            // registrations.
            var dataGetter = new ClassOfInstrumentDataGetter(_container.Resolve<IRiskGroupParamsProvider>(),
                _container.Resolve<DataHubAdapter.IFinToolCache>());
            return dataGetter.GetClassOfInstrument(isin, date);
        }

        /// <summary>
        /// Коэффициент Бета
        /// </summary>
        public double? GetBeta(string isin, DateTime date)
        {
            var dataGetter = new BetaDataGetter(_container.Resolve<DataHubAdapter.IInfoApi>(),
                _container.Resolve<DataHubAdapter.IRiskApi>());
            return dataGetter.GetBeta(isin, date);
        }

        /// <summary>
        /// Кредитное качество эмитента
        /// </summary>
        public string GetIssuerMaxRatingByIsin(string isin, DateTime date, string aggField)
        {
            var dataGetter = new IssuerRatingsDataGetter(_container.Resolve<DataHubAdapter.IFinToolCache>(),
                _container.Resolve<DataHubAdapter.ICompaniesCache>(), _container.Resolve<DataHubAdapter.IRatingApi>());
            return dataGetter.GetIssuerMaxRatingByIsin(isin, date, aggField);
        }

        /// <summary>
        /// Кредитное качество гаранта/поручителя
        /// </summary>
        public string[] GetSuretyRatingAggAndName(string isin, DateTime date, string aggField)
        {
            var dataGetter = new SuretyRatingsDataGetter(_container.Resolve<DataHubAdapter.IFinToolCache>(),
                _container.Resolve<DataHubAdapter.IRatingApi>(),
                _container.Resolve<DataHubAdapter.ICompaniesCache>(), _logger);
            return dataGetter.GetSuretyRatingAggAndName(isin, date, aggField);
        }
    }
}
