/*
 * COM-visible contract for instrument, payment and rating queries keyed by ISIN and date, with an
 * enum beside it.
 */
using System;
using System.Runtime.InteropServices;

namespace RennoTra.CalriLin
{

  /// <summary>
  /// COM clients find the interface by this fixed GUID, so changing it breaks their existing
  /// registrations.
  /// </summary>
  [Guid("FDBF8E4E-D963-414F-8B2C-2E7AA7E362A6"), ComVisible(true)]
  public interface ICalriLinApi
  {
    // инструмент
    string GetClassOfInstrument(string isin, DateTime date);

    double GetBeta(string isin, DateTime date);
    object[] GetAggregatedCouponPayments(string isin, DateTime date);
    
    double[] GetAggregatedPayments(string isin, DateTime date);

    string GetCompanyMaxRatingByInn(string isin, DateTime date);

    string GetIssuerMaxRatingByIsin(string isin, DateTime date, string aggField = null);
    
    string[] GetSuretyRatingAggAndName(string isin, DateTime date, string aggField = null);
  }
}

namespace CalriLin.DataProvider
{
  public enum Sna2008
  {
    S1251,
  }
}
