using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

using RennoTra.Common;
using RennoTra.ElrolorApiSupport;
using RennoTra.Helpers;
using RennoTra.Providers;
using DataHubAdapter;
using Common;

using BridaZo.Common;

namespace RennoTra
{
    [Description("COM-интерфейс класса BridaZoApi")]
    [Guid("9860a316-1a74-11ea-88a1-186024a4f1ba")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class BridaZoApi : BaseComApi, IBridaZoComApi
    {
        /// <summary>
        /// Dependencies are resolved from the container at construction, because COM creates these
        /// objects with a parameterless constructor.
        /// </summary>
        private readonly IBridaZoComProvider _provider = Container.Resolve<IBridaZoComProvider>();
        private readonly IFinToolCache _finToolCache = Container.Resolve<IFinToolCache>();
        private readonly IBondComProvider _bondComProvider = Container.Resolve<IBondComProvider>();
        /// <summary>
        /// Загружает в кэш данные по списку инструментов для последующего использования в функции ReferenceParams
        /// </summary>
        [Description("Загружает в кэш данные по списку инструментов для последующего использования в функции ReferenceParams")]
        public void PreloadReferenceData(
            [Description("Коды инструментов")]object ids = null,
            [Description("Типы кодов инструментов (устарело, не используется)")]object idTypes = null,
            [Description("Выводимые поля (устарело, не используется)")]object fields = null)
        {
            // Every COM entry point records telemetry first, even when the arguments then fail to
            // parse.
            Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);
            // Accepts the forms TryParse understands; anything else silently does nothing.
            if (!ids.TryParse(out TypedId[] finToolIds))
            {
                return;
            }

            // Warms the cache ahead of ReferenceParams calls; the result of HasNoValidCodes is
            // ignored, and it is called only for its logging.
            _finToolCache.FindItems(finToolIds).HasNoValidCodes(Logger, "PreloadReferenceData");
        }

        /// <summary>
        /// Отправляет запрос на добавление кодов, не найденных в БД Evtalio
        /// </summary>
        /// <param name="codes">Идентификаторы инструментов (ISIN, RegCode, NRDCode), (список через запятую, массив или ссылка на диапазон ячеек)</param>
        /// <param name="header">Заголовок сообщения</param>
        /// <param name="phone">Номер телефона отправителя</param>
        /// <param name="email">Электронный почтовый адрес отправителя</param>
        [Description("Отправляет запрос на добавление кодов, не найденных в БД Evtalio")]
        public bool SendUnknownCodes(
            [Description("Идентификаторы инструментов (ISIN, RegCode, NRDCode), (список через запятую, массив или ссылка на диапазон ячеек)")]object codes,
            [Description("Заголовок сообщения")]string header,
            [Description("Номер телефона отправителя")]string phone = null,
            [Description("Электронный почтовый адрес отправителя")]string email = null)
        {
            Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);
            // Unparsable codes return false without sending anything.
            if (!codes.TryParse(out TypedId[] typedCodes))
            {
                return false;
            }

            return Data.SendUnknownCodes(typedCodes, header, phone, email);
        }
    }
}
