using System;
using System.Linq;
using Common;
using DataHubAdapter;
using RennoTra.Common;
using RennoTra.Log;
using RennoTra.SystemEx;
using RennoTra.Commands.HelpHandler;
using RennoTra.Forms;

namespace RennoTra.ElrolorApiSupport
{
    /// <summary>
    /// Функции для работы с данными по ценным бумагам и валютам
    /// </summary>
    class Data
    {
        private static readonly IAddInLogger _logger = Container.Resolve<IAddInLogger>();

        private static readonly ICurrenciesCache _currenciesCache = Container.Resolve<ICurrenciesCache>();

        private static readonly IFinToolCache _fintoolCache = Container.Resolve<IFinToolCache>();
        private static readonly IDictionaryApi _dictionaryApi = Container.Resolve<IDictionaryApi>();

        const string GLD = "GLD";     // Только для этого источника код валюты возвращается в поле EnVarName

        /// <summary>
        /// Получение кода валюты по её наименованию
        /// </summary>
        /// <param name="currencyName">Наименование валюты</param>
        /// <param name="calcDate">Дата</param>
        /// <returns></returns>
        public static string GetCurrencyCodeByName(string currencyName, object calcDate)
        {
            // A missing or unparsable date falls back to today.
            var date = calcDate.Parse(DateTime.Today.ToUnspecified());
            return _currenciesCache.GetCodeByName(currencyName, date);
        }

        /// <summary>
        /// Получение кода валюты по её номеру ISO
        /// </summary>
        /// <param name="isoCode">Номер ISO</param>
        /// <param name="calcDate">Дата</param>
        /// <returns></returns>
        public static string GetCurrencyCodeIsoCode(int isoCode, object calcDate)
        {
            var date = calcDate.Parse(DateTime.Today.ToUnspecified());
            // The ISO number is narrowed to short; a value above 32767 throws OverflowException.
            return _currenciesCache.GetCodeByIsoCode(Convert.ToInt16(isoCode), date);
        }

        /// <summary>
        /// Существует ли валюта с указанным кодом
        /// </summary>
        /// <param name="val">Код валюты</param>
        /// <param name="calcDate">Дата</param>
        /// <returns></returns>
        public static bool IsCurrencyCode(string val, object calcDate = null)
        {
            var date = calcDate.Parse(DateTime.Today.ToUnspecified());
            // Only a code found on the given date counts, so a currency known on another date
            // gives false.
            return _currenciesCache.GetCurrenciesOnDate(new[] { new TypedId(val) }, date, true).Any();
        }

        /// <summary>
        /// Существует ли бумага с указанным кодом
        /// </summary>
        /// <param name="code">Код бумаги</param>
        /// <returns></returns>
        public static bool IsInstrumentCode(string code)
        {
            // Only whether the code is found matters; the found item is discarded.
            return _fintoolCache.TryFindItem(code, out _);
        }

        /// <summary>
        /// Возвращает внутренний код валюты по значению из набора 
        /// (CD код, ISO код, GLD, алфавитный код валюты,  HART код)
        /// </summary>
        /// <param name="code">Входное значение для определения кода драгметалла в нашем мэппинге</param>
        /// <returns></returns>
        public static string GetPreciousMetalCode(string code)
        {
            // Several spellings of the same metal map to one internal code; the Cyrillic "А"
            // variants are separate strings and must stay listed beside the Latin ones.
            switch (code)
            {
                case GLD:
                case "098":
                case "198":
                case "A98":
                case "А98":    // Русская буква "А"
                case "B98":
                case "XAU":
                    return GLD;

                case "SLV":
                case "020":
                case "099":
                case "A20":
                case "А20":    // Русская буква "А"
                case "A99":
                case "А99":    // Русская буква "А"
                case "XAG":
                    return "SLV";

                case "PLD":
                case "A33":
                case "А33":    // Русская буква "А"
                case "XPD":
                    return "PLD";

                case "PLT":
                case "076":
                case "A76":
                case "А76":    // Русская буква "А"
                case "XPT":
                    return "PLT";

                // Any code outside these lists, including null, gives an empty string.
                default: return "";
            }
        }

        /// <summary>
        /// Проверяет, существует или нет валюта или драгметалл с указанным кодом
        /// </summary>
        /// <param name="code">Код инструмента (валюта или драгметалл)</param>
        /// <returns></returns>
        public static bool IsCommodityCode(string code)
        {
            // Код GLD используем только для отображения в историческом интерфейсе, но не используем при запросе цен
            if (string.Equals(code, GLD, StringComparison.InvariantCultureIgnoreCase))
                return false;
            // GLD is excluded above whatever the letter case, so it is never passed to the lookup.
            return _dictionaryApi.GetCommodityCode(code) != null;
        }

        /// <summary>
        /// Отправка запроса на добавление кодов инструментов с помощью формы
        /// </summary>
        /// <param name="codes">Значения типового идентификатора (код и тип)</param>
        /// <param name="header">Что включено в запрос</param>
        /// <param name="phone">Телефон пользователя</param>
        /// <param name="email">E-mail пользователя</param>
        /// <returns>True в случае успешной отправки</returns>
        public static bool SendUnknownCodes(TypedId[] codes, string header, string phone = null, string email = null)
        {
            try
            {
                // A list that is null, empty or made only of entries with null Id is refused
                // before any form is shown.
                if (!codes.HasAny() || !codes.NoNulls(v => v.Id).Any())
                {
                    _logger.Error("Коды не указаны или указаны некорректно");
                    return false;
                }

                var requestCmd = Container.Resolve<SupportRequest>();

                // The async call is run on the thread pool and waited on here, because this method
                // is synchronous and returns only after the form closes.
                var supportRequestData = System.Threading.Tasks.Task.Run(async () => await requestCmd.GetInitialSupportRequestFormDataAsync()).Result;
                supportRequestData.RequestType = RequestType.AddCode;
                supportRequestData.IsSendLogs = false;
                supportRequestData.IsSendScreenshot = false;
                supportRequestData.Title = header;
                // One code per line; the type is appended after a comma only when it is set, e.g.
                // "ABC, Isin" or just "ABC".
                supportRequestData.Description = codes.Select(v => v.Type.IsNone() ? v.Id : v.Id + ", " + v.Type).Join("\r\n");
                // Phone and email only overwrite the form's initial values when given, so values
                // already in the form are kept otherwise.
                if (!phone.IsNone())
                    supportRequestData.UserPhone = phone;
                if (!email.IsNone())
                    supportRequestData.UserEmail = email;
                // Closing or cancelling the form means nothing is sent and the result is false.
                if (!requestCmd.ShowForm(supportRequestData))
                    return false;
                // Sending runs in the background without being awaited, so true means the form was
                // confirmed, not that delivery succeeded; a send error is not caught here.
                System.Threading.Tasks.Task.Run(requestCmd.SendSupportRequest);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"При отправке запроса на добавление кодов произошла ошибка: {ex.FullMessage()}");
                return false;
            }
        }


    }
}
