/*
 * Holds the connection data for the data platform and serializes it as the ConnectionSettings
 * element of the config XML. Through IXmlSerializable it writes each non-null part (User, DataHub,
 * HttpProxy) as a child element, using an XmlSerializer whose root is renamed and placed in the
 * config namespace, and then a UseCustomDatahubSettings text element. Reading walks the direct
 * children and hands each known one back to XmlSerializer. It also builds an IWebProxy and checks
 * whether the host and proxy data are complete.
 */
using System;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RennoTra.Models.Connection
{
    /// <summary>
    /// Данные для подключения к ЕАИ
    /// </summary>
    [Serializable]
    public class ConnectionSettings : IXmlSerializable
    {
        public ConnectionSettings()
        {
            this.UserSettings = new UserSettings();
            // Assigns the single static ProxySettings.Empty instance, which every default-built
            // object shares until the property is replaced. DataHubConnectionSettings stays null,
            // so HasHostSettings is false.
            this.HttpProxySettings = ProxySettings.Empty;
            this.UseCustomDatahubSettings = false;
        }

        public bool UseCustomDatahubSettings { get; set; }

        public IWebProxy CreateDataHubProxy()
        {
            return CreateProxy(HttpProxySettings);
        }

        public static IWebProxy CreateProxy(ProxySettings pxs)
        {
            // Both missing settings and the NoProxy gate type give null, whatever Host holds.
            if (pxs is null || pxs.GateType == TcpGateType.NoProxy)
            {
                return null;
            }

            var webProxy = new WebProxy(pxs.Host);
            // Credentials are attached only when UseAuthorization is true.
            webProxy.Credentials = pxs.UseAuthorization ? new NetworkCredential(pxs.Username, pxs.Password) : null;
            return webProxy;
        }


        /// <summary>
        /// Учетные данные
        /// </summary>
        public UserSettings UserSettings { get; set; }

        /// <summary>
        /// Платформа данных
        /// </summary>
        public TcpSettings DataHubConnectionSettings { get; set; }

        public ProxySettings HttpProxySettings { get; set; }

        public bool HasHostSettings()
        {
             // True when the platform host is set and any proxy either has no authorization or has
             // both username and password. Example: with a proxy host, UseAuthorization true and
             // an empty password, the result is false. With no proxy host, the proxy fields are
             // not checked and the result is true.
             return !string.IsNullOrEmpty(DataHubConnectionSettings?.Host) &&
                   (!HasProxy || HasProxy && (!HasProxyAuth || HasProxyAuth && ValidProxyAuth));
        }

        /// <summary>
        /// A proxy counts as present only by a non-empty Host. GateType is not checked here, unlike
        /// in CreateProxy.
        /// </summary>
        public bool HasProxy => !string.IsNullOrEmpty(HttpProxySettings?.Host);
        private bool HasProxyAuth => HttpProxySettings?.UseAuthorization ?? false;

        private bool ValidProxyAuth =>
            !string.IsNullOrEmpty(HttpProxySettings?.Username) &&
            !string.IsNullOrEmpty(HttpProxySettings?.Password);

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, StorageConstants.ExcelConfigNamespace);

            // AddObject skips a null part, so its element is absent and ReadXml leaves the
            // constructor default in place.
            AddObject(writer, UserSettings, ns, "User");
            AddObject(writer, DataHubConnectionSettings, ns, "DataHub");
            AddObject(writer, HttpProxySettings, ns, "HttpProxy");
            // Written as bool.ToString text, True or False, which bool.Parse in ReadXml reads
            // back.
            writer.WriteElementString("UseCustomDatahubSettings", UseCustomDatahubSettings.ToString());
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // The subtree reader ends with this element and counts depth from it, so depth 1 means
            // a direct child.
            var xr = reader.ReadSubtree();
            bool run = false;
            // After SetProperty deserializes an element through the shared reader, the reader
            // already sits on the next node. Setting run skips one Read, so a following setting
            // element is not passed over.
            while (run || xr.Read())
            {
                run = false;
                // Deeper nodes, such as the children of an unknown element, are read past without
                // a match.
                if (xr.IsStartElement() && xr.Depth == 1)
                {
                    run = SetProperty(xr.LocalName);
                }
            }

            bool SetProperty(string localName)
            {
                switch (localName)
                {
                    case "User":
                        UserSettings = GetObject<UserSettings>(reader, "User");
                        return true;
                    case "DataHub":
                        DataHubConnectionSettings = GetObject<TcpSettings>(reader, "DataHub");
                        return true;
                    case "HttpProxy":
                        HttpProxySettings = GetObject<ProxySettings>(reader, "HttpProxy");
                        return true;
                    case "UseCustomDatahubSettings":
                        var value = GetObject<string>(reader, "UseCustomDatahubSettings");
                        // Accepts True or False in any letter case. Any other text makes
                        // bool.Parse throw FormatException and stops loading.
                        UseCustomDatahubSettings = bool.Parse(value);
                        return true;
                    default:
                        return false;
                }
            }
        }

        XmlSchema IXmlSerializable.GetSchema() => null;

        private void AddObject<T>(XmlWriter writer, T obj, XmlSerializerNamespaces nsMgrSer, string rootTagOverride)
            where T : class
        {
            if (obj is null)
            {
                return;
            }

            XmlRootAttribute rootOverride = null;
            if (!string.IsNullOrEmpty(rootTagOverride))
            {
                // Keeps the namespace from the type's XmlRoot attribute when it has one, and
                // otherwise uses the config namespace. TcpSettings, ProxySettings and UserSettings
                // carry no such attribute, so they use the config namespace.
                var xmlRootAttribute = GetRootAttr(typeof(T));
                rootOverride = new XmlRootAttribute
                {
                    ElementName = rootTagOverride,
                    Namespace = xmlRootAttribute is null ? StorageConstants.ExcelConfigNamespace : xmlRootAttribute.Namespace
                };
            }

            var xserializer = new XmlSerializer(typeof(T), rootOverride);            
            xserializer.Serialize(writer, obj, nsMgrSer);
        }

        /// <summary>
        /// Mirror of AddObject. The reader must be on the element named rootTagOverride in the
        /// matching namespace, or Deserialize throws. On success that element is consumed.
        /// </summary>
        private T GetObject<T>(XmlReader rd, string rootTagOverride)
        {
            var xmlRootAttribute = GetRootAttr(typeof(T));
            var rootOverride = new XmlRootAttribute
            {
                ElementName = rootTagOverride,
                Namespace = xmlRootAttribute is null ? StorageConstants.ExcelConfigNamespace : xmlRootAttribute.Namespace,
            };

            var xserializer = new XmlSerializer(typeof(T), rootOverride);
            return (T)xserializer.Deserialize(rd);
        }

        private XmlRootAttribute GetRootAttr(Type t)
        {
            // With inherit false, only attributes declared on t itself count. Returns null when
            // there is none.
            var rootAttr = t.GetCustomAttributes(typeof(XmlRootAttribute), false).FirstOrDefault();
            return (XmlRootAttribute)rootAttr;
        }

    }

    /// <summary>
    /// Настройки TCP-шлюза
    /// </summary>
    [Serializable]
    public class TcpSettings
    {
        /// <summary>
        /// Наименование
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Хост TCP-шлюза
        /// </summary>
        [XmlElement("host")]
        public string Host { get; set; }
    }


    [Serializable]
    public class ProxySettings
    {
        [XmlElement("gateType")]
        public TcpGateType GateType { get; set; }

        [XmlElement("host")]
        public string Host { get; set; }

        [XmlElement("username")]
        public string Username { get; set; }

        [XmlElement("password")]
        public string Password { get; set; }

        /// <summary>
        /// Derived from Username and left out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool UseAuthorization => Username.Is();

        [XmlElement("useSystemProxySettings")]
        public bool? UseSystemProxySettings { get; set; }

        /// <summary>
        /// Has a private setter. Every ConnectionSettings built by the default constructor points
        /// to this one object.
        /// </summary>
        public static ProxySettings Empty { get; private set; } = new ProxySettings();
    }
        

    /// <summary>
    /// Written under the User element as user and psw child elements.
    /// </summary>
    [Serializable]
    public class UserSettings
    {
        [XmlElement("user")]
        public string Name { get; set; }
        
        [XmlElement("psw")]
        public string Password { get; set; }
    }
}
