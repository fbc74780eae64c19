/*
 * Converts each risk parameter value in place to the first type BaseParamsParser accepts, trying
 * double, then long, int and DateTime.
 */
using System;
using Common;
using RennoTra.Models;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Providers
{
    internal static class RiskGroupParamsProviderExt
    {
        public static IEnumerable<RiskGroupParamValueEx> CorrectParamsValuesTypes(this IEnumerable<RiskGroupParamValueEx> riskParamValues) 
            => riskParamValues.ForEach(p => 
            { 
                // The order decides the stored type: long, int and DateTime are tried only when
                // the double attempt fails, and values matching none stay unchanged.
                if (BaseParamsParser.TryParse(p.Value, out double dbl))
                    p.Value = dbl;
                else if(BaseParamsParser.TryParse(p.Value, out long lng))
                    p.Value = lng;
                else if (BaseParamsParser.TryParse(p.Value, out int intt))
                    p.Value = intt;
                else if (BaseParamsParser.TryParse(p.Value, out System.DateTime dateTm))
                    p.Value = dateTm;
            });
    }
}
