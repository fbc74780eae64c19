/*
 * Turns the document link into a spreadsheet HYPERLINK formula whose label language follows
 * HeaderType, while the setter writes the raw link through to the base.
 */
using System;

namespace RennoTra.Models
{
    public class DfaEmissionDocsFieldsHyperEx : DfaEmissionDocsFieldsEx, IHyperlink
    {
        public HeaderTypes HeaderType { get; set; }

        public new string Link
        {
            get
            {
                // Example: link "a.pdf" with HeaderType EngName gives
                // =HYPERLINK("a.pdf","Download"), and any other HeaderType uses the Russian label.
                // When IsNone holds for the link, a plain no-documents text is returned instead.
                if (!base.Link.IsNone())
                    return $"=HYPERLINK(\"{base.Link}\",\"{(HeaderType == HeaderTypes.EngName ? "Download" : "Скачать")}\")";

                return HeaderType == HeaderTypes.EngName ? "no documents" : "нет документов";
            }
            set => base.Link = value;
        }
    }
}
