/*
 * Reads and writes the config XML whose root is excelConfig in the config namespace, with a
 * version attribute and one ConnectionSettings child that serializes itself. Load returns only the
 * connection settings and falls back to a fresh default object. Save writes the whole wrapper.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace RennoTra.Models.Connection
{
    [Serializable]
    [XmlRoot("excelConfig", Namespace = StorageConstants.ExcelConfigNamespace)]
    public class ExcelConfig
    {
        private static readonly XmlWriterSettings _writerSettings = new XmlWriterSettings
        {
            CloseOutput = false,
            Encoding = Encoding.UTF8,
            Indent = true,
        };

        /// <summary>
        /// Binds the empty prefix to the config namespace, so the root is written with a default
        /// namespace instead of a generated prefix.
        /// </summary>
        private static readonly XmlSerializerNamespaces _nsSettings = 
            new XmlSerializerNamespaces(new []{ new XmlQualifiedName(string.Empty, StorageConstants.ExcelConfigNamespace)});


        [XmlAttribute] 
        public string version { get; set; } = "1";

        public ConnectionSettings ConnectionSettings { get; set; }



        /// <summary>
        /// Загрузка настроек
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <returns></returns>
        public static ConnectionSettings Load(string xmlPath)
        {
            if (!File.Exists(xmlPath))
            {
                // A missing file is not an error: the caller gets default settings that have no
                // data platform host.
                return new ConnectionSettings();
            }

            var xmlSerializer = new XmlSerializer(typeof(ExcelConfig));
            using (var fs = new FileStream(xmlPath, FileMode.Open))
            {
                var config = (ExcelConfig)xmlSerializer.Deserialize(fs);
                // Covers a config that has no ConnectionSettings element. A root element in
                // another namespace makes Deserialize throw InvalidOperationException instead.
                return config?.ConnectionSettings ?? new ConnectionSettings();
            }
        }

        /// <summary>
        /// Сохранение настроек
        /// </summary>
        /// <param name="xmlPath"></param>
        public void Save(string xmlPath)
        {
            var xmlSerializer = new XmlSerializer(typeof(ExcelConfig));
            // Passing a path makes XmlWriter.Create create or overwrite the file, written indented
            // in UTF-8.
            using (var wrt = XmlWriter.Create(xmlPath, _writerSettings))
            {
                xmlSerializer.Serialize(wrt, this, _nsSettings);
            }
        }
    }
}
