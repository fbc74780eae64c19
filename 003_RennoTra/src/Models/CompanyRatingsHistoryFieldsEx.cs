/*
 * Standalone rating history row with requested-code fields. It has its own settable Agency, Name,
 * Last, Outlook, Change and Date, the same names that CompanyRatingsHistFieldsEx exposes
 * read-only, plus a rating id, fininstid and update date. GetSecondaryId returns fininstid, or 0
 * when it is null, so rows with no company id all share 0.
 */
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class CompanyRatingsHistoryFieldsEx : IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long GetSecondaryId()
        {
            return fininstid ?? 0;
        }
        [Description("Идентификатор рейтинга")]
        public long? rating_id { get; set; }
        [Description("Идентификатор компании в базе Интерфакс")]
        public long? fininstid { get; set; }
        [Description("Дата последнего изменения записи")]
        public DateTime? update_date { get; set; }
        [Description("Агентство")]
        public string Agency { get; set; }
        [Description("Символьный код рейтинга")]
        public string Name { get; set; }
        [Description("Значение рейтинга")]
        public string Last { get; set; }
        [Description("Прогноз рейтинга")]
        public string Outlook { get; set; }
        [Description("Изменение рейтинга")]
        public string Change { get; set; }
        [Description("Дата рейтингового действия")]
        public DateTime? Date { get; set; }
    }
}
