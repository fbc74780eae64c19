/*
 * Index constituent row with an active flag. It adds requested-code fields and descriptive columns
 * for the index (country, nickname, ISIN) and for the constituent instrument (short name, ISIN).
 * GetSecondaryId uses index_fintoolid, falling back to 0 when it is null, so all constituents of
 * one index share that index's id rather than their own.
 */
using Efir.DataHub.Models.Models.Indicator;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class ConstituentFieldsCommandEx : ConstituentFieldsWithStatus, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long GetSecondaryId()
        {
            return index_fintoolid??0;
        }
        [Description("Страна")]
        public string country_index { get; set; }
        [Description("Наименование индекса")]
        public string nickname_index { get; set; }
        [Description("ISIN индекса")]
        public string isincode_index { get; set; }
        [Description("Наименование инструмента")]
        public string shortname_fintool { get; set; }
        [Description("ISIN инструмента")]
        public string isincode_fintool { get; set; }
    }

}
