/*
 * Turns the three edition settings into name/value pairs for a request, yielding a pair only for
 * each edition whose IsNone is false, in the order market risk, bank norm, VLA.
 */
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Requests.V2;

namespace DataHubAdapter
{
    public class Editions
    {
        public string MarketRisk { get; set; }

        public string BankNorm { get; set; }

        public string Vla { get; set; }

        /// <summary>
        /// Lazy iterator: the properties are read on enumeration, not on the call, so changes made
        /// in between show up.
        /// </summary>
        public IEnumerable<NameValuePair> ToNameValuePairs()
        {
            if (!MarketRisk.IsNone())
            {
                yield return new NameValuePair { Name = "marketRiskEdition", Value = MarketRisk };
            }
            
            if (!BankNorm.IsNone())
            {
                yield return new NameValuePair { Name = "bankNormEdition", Value = BankNorm };
            }
            
            if (!Vla.IsNone())
            {
                yield return new NameValuePair { Name = "vlaEdition", Value = Vla };
            }
        }
    }
}
