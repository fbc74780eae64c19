/*
 * Declares one asynchronous call that fetches amortisation results by ISIN, calculation date and
 * edition; isActual defaults to true and offerEnable to false.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;
using Efir.DataHub.Models;
using RennoTra.LocalStorage;

namespace RennoTra.Providers
{
  public interface IAmortisationsProvider
  {
    Task<AmortisationsProvider.AmortisationsResult> GetAmortisationsAsync(string isin, DateTime calculationDate, string edition, bool isActual = true, bool offerEnable = false);
  }
}
