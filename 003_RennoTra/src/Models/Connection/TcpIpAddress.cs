using System.ComponentModel;

namespace RennoTra.Models.Connection
{
    /// <summary>
    /// Описывает протокол точки соединения
    /// </summary>
    public enum TcpInfoProto
    {
        /// <summary>
        /// custom covers endpoints that are neither plain http nor nettcp.
        /// </summary>
        http,
        nettcp,
        custom
    }

    /// <summary>
    /// Прокси-сервер
    /// </summary>
    public enum TcpGateType
    {
        /// <summary>
        /// None
        /// </summary>
        [Description("None")]
        gtNone = 0,
        /// <summary>
        /// HTTPS
        /// </summary>
        [Description("HTTPS")]
        gtHTTPS = 1,

        [Description("None")]
        None = gtNone,
        [Description("None")]
        NoProxy = gtNone,
    }
}
