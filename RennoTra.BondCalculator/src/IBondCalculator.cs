/*
 * Declares the COM-visible contracts of the bond calculator: the calculator itself, a price value,
 * and a factory that creates prices of each kind. Fixed GUIDs give each interface a stable COM
 * identity. The Description attributes hold the user-facing labels.
 */
#region

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Efir.DataHub.Models.Requests.V2.Bond;
using RennoTra.Common;

#endregion

namespace RennoTra.BondCalculator
{
  [ComVisible(true)]
  [Guid("9860a31c-1a74-11ea-88a1-186024a4f1ba")]
  public interface IBondCalculator
  {
    [Description("Доходность к погашению")]
    double YieldToMaturity(string id, IBondPrice price,
      YieldToMaturityPct yield0, double epsilon = 0.0001);

    /// <summary>
    /// valueType is an int holding a CalculateBondValueType value and defaults to FullPricePercent.
    /// dateSell is typed as object, so it can be omitted; it defaults to null.
    /// </summary>
    [Description("Рассчитывает доходность к различным опорным точкам")]
    ITableResult CalcBondFromPrice(string id, DateTime date, double value, int valueType = (int)CalculateBondValueType.FullPricePercent,
      string points = "M", object dateSell = null, double priceSell = 0, bool usePayDate = false, int shiftInDays = 0,
      bool useFixDate = false, double commission = 0, double slippage = 0, int taxNo = 0);
  }

  [Description("Цена облигации")]
  [ComVisible(true)]
  [Guid("9860a3b1-1a74-11ea-88a1-186024a4f1ba")]
  public interface IBondPrice
  {
    double Value();
    object Date();
    int ValueType();
  }

  [ComVisible(true)]
  [Guid("9860a3b8-1a74-11ea-88a1-186024a4f1ba")]
  public interface IBondPriceFactory
  {
    [Description("Полная цена в валюте номинала")]
    IBondPrice Full(double price, object date);

    [Description("Полная цена в процентах от номинала")]
    IBondPrice FullPct(double price, object date);

    [Description("Чистая цена в валюте номинала")]
    IBondPrice Net(double price, object date);

    [Description("Чистая цена в процентах от номинала")]
    IBondPrice NetPct(double price, object date);

    [Description("Доходность к погашению в процентах от номинала")]
    IBondPrice YieldToMaturityPct(double price, object date);

    [Description("Доходность к оферте в процентах от номинала")]
    IBondPrice YieldToOfferPct(double price, object date);
  }
}
