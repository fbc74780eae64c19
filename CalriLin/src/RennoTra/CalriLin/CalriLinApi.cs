/*
 * Publishes the classification, beta and rating queries to COM clients under a fixed GUID, with no
 * generated class interface, so clients bind through ICalriLinApi. The constructor fetches the
 * CalriLinCommand source, and each working method forwards to it. Defaults are filled on the way:
 * a missing aggregation field becomes agg_l10 and a null beta becomes 1. Three methods marked
 * obsolete stay in the interface but throw NotImplementedException.
 */
using Autofac;
using Common;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Models.Ratings;
using RennoTra.Providers;
using RennoTra.SystemEx;
using Efir.DataHub.Models.Models.Info;
using System;
using System.Runtime.InteropServices;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Info;
using Efir.DataHub.Models.Requests.V2.Risk;
using DataHubAdapter;
using Efir.DataHub.Models.Requests.V2.Rating;
using System.ComponentModel;
using RennoTra.Caches;
using DataHubAdapter.GenericAdapters;
using CalriLin.DataProvider;

namespace RennoTra.CalriLin
{
    [Description("Методы РУДАТАФОР")]
    [Guid("B6563812-E1B6-4F05-AE85-4749119C201C")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CalriLinApi : ICalriLinApi
    {
        /// <summary>
        /// Default rating aggregate column, used whenever a COM caller omits aggField or passes
        /// null.
        /// </summary>
        private const string DefaultAggField = "agg_l10";

        private readonly CalriLinCommand _calriLin;

        /// <summary>
        /// Throws at construction when no CalriLinCommand source is registered, so a broken setup
        /// fails once instead of on every call.
        /// </summary>
        public CalriLinApi()
        {
            // The source is taken from ComDataSource, so CalriLinCommand must already be
            // initialised before any COM client instantiates this class.
            _calriLin = ComDataSource.GetDataSource<CalriLinCommand>();
            if (_calriLin == null)
            {
                throw new ApplicationException("Источник данных CalriLinCommand не инициализирован");
            }
        }

        [Description("Returns class of specified instrument")]
        public string GetClassOfInstrument([Description("ISIN инструмента")] string isin,
            [Description("Дата расчета")]DateTime date)
        {
            return _calriLin.GetClassOfInstrument(isin, date);
        }

        [Description("Returns Beta (RO_ISIN) of specified instrument")]
        public double GetBeta([Description("ISIN инструмента")] string isin, [Description("Дата расчета")]DateTime date)
        {
            // CalriLinCommand.GetBeta returns null only for a null ISIN, so only that case is
            // reported as 1. A missing RO_ISIN value arrives as 0.
            return _calriLin.GetBeta(isin, date) ?? 1;
        }

        [Description("Returns array of aggregated coupon payments")]
        [Obsolete("Не будет реализован")]
        public object[] GetAggregatedCouponPayments([Description("ISIN инструмента")] string isin,
            [Description("Дата расчета")]DateTime date)
        {
            // Required by ICalriLinApi; any call fails with NotImplementedException, which COM
            // clients receive as E_NOTIMPL.
            throw new NotImplementedException();
        }

        [Description("Returns array of aggregated payments")]
        [Obsolete("Не будет реализован")]
        public double[] GetAggregatedPayments([Description("ISIN инструмента")] string isin,
            [Description("Дата расчета")]DateTime date)
        {
            throw new NotImplementedException();
        }

        [Description("Returns issuer's max rating by INN")]
        [Obsolete("Не будет реализован")]
        public string GetCompanyMaxRatingByInn([Description("ISIN инструмента")] string isin,
            [Description("Дата расчета")]DateTime date)
        {
            throw new NotImplementedException();
        }

        [Description("Returns issuer's max of instrument specified by ISIN")]
        public string GetIssuerMaxRatingByIsin([Description("ISIN инструмента")] string isin,
            [Description("Дата расчета")]DateTime date,
            [Description("Расчетное поле")] string aggField = null)
        {
            // Null and omitted aggField are treated alike; an empty string is passed on unchanged.
            return _calriLin.GetIssuerMaxRatingByIsin(isin, date, aggField ?? DefaultAggField);
        }

        [Description("Returns (INN, Name, MaxRating) of guarantor")]
        public string[] GetSuretyRatingAggAndName([Description("ISIN инструмента")] string isin,
            [Description("Дата расчета")]DateTime date,
            [Description("Расчетное поле")] string aggField = null)
        {
            return _calriLin.GetSuretyRatingAggAndName(isin, date, aggField ?? DefaultAggField);
        }
    }
}
