/*
 * Only stores risk-group parameter values: PutToCache files them under a fintool id, code, date,
 * frozen-dates flag and edition, and returns nothing.
 */
using Common;
using RennoTra.Models;
using Newtonsoft.Json;
using BridaZo.Common;
using System;
using System.Collections.Generic;

namespace RennoTra.Providers
{
    public interface IFintoolsRiskGroupParamsProvider
    {
        void PutToCache(long fintoolId, string code, DateTime date, bool useFrozenDates, string edition, IEnumerable<RiskGroupParamValue> values);
    }
}
