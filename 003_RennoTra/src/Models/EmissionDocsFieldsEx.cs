/*
 * Adds request-tracking fields to emission document rows. A subclass turns the document link into
 * an Excel HYPERLINK formula, with a label in English or Russian chosen by HeaderType.
 */
using System;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.Models
{
    public class EmissionDocsFieldsEx : EmissionDocsFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            // A null fintoolid becomes 0.
            return fintoolid ?? 0;
        }
    }

    public class EmissionDocsFieldsHyperEx: EmissionDocsFieldsEx, IHyperlink
    {
        public HeaderTypes HeaderType { get; set; }

        /// <summary>
        /// Hides the base link. Reads produce the formula, and writes store the raw URL in
        /// base.link.
        /// </summary>
        public new string link
        {
            get {
                // For example, base.link "u" with HeaderType EngName gives
                // =HYPERLINK("u","Download"). When IsNone() is true, the getter returns plain text
                // in place of a formula.
                return !base.link.IsNone() ?
                    $@"=HYPERLINK(""{base.link}"",""{(HeaderType == HeaderTypes.EngName ? "Download" : "Скачать")}"")"
                    : (HeaderType == HeaderTypes.EngName ? "no documents" : "нет документов");}
            set { base.link = value; }
        }
    }
}
