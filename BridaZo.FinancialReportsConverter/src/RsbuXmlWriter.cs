/*
 * Serialises an accounting report inside a SparkResponse envelope, with the report under Data and
 * ErrorInfo null, into the caller's stream as windows-1251 XML with a declaration and no
 * indentation.
 */
using BridaZo.SparkReader.Models;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BridaZo.FinancialReportsConverter
{
    public class RsbuXmlWriter
    {
        private readonly XmlWriterSettings _settings = new XmlWriterSettings()
        {
            Encoding = Encoding.GetEncoding("windows-1251"),
            OmitXmlDeclaration = false,
            ConformanceLevel = ConformanceLevel.Document,
            CloseOutput = false,
            Indent = false,
            NewLineHandling = NewLineHandling.None
        };

        /// <summary>
        /// Registers the code-page encodings that Encoding.GetEncoding needs for windows-1251 on
        /// .NET Core; it runs before the _settings initializer of the first instance.
        /// </summary>
        static RsbuXmlWriter()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public void WriteXml(SparkAccountingReport report, Stream stream)
        {
            // CloseOutput is false, so disposing the writer flushes it but leaves the caller's
            // stream open.
            using (XmlWriter writer = XmlWriter.Create(stream, _settings))
            {
                var respnose = new SparkResponse<SparkAccountingReport>()
                {
                    Data = new Data<SparkAccountingReport>()
                    {
                        Report = report
                    },
                    ResultInfo = new ResultInfo()
                    {
                        ErrorInfo = null
                    }
                };

                var serializer = new XmlSerializer(typeof(SparkResponse<SparkAccountingReport>));
                serializer.Serialize(writer, respnose);
            }
        }
    }
}
