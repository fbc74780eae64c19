/*
 * Company result of the rating aggregation, adding a string company id and the requested-code
 * fields. The names passed to ExcludeFields are the base properties that RatingAggResult
 * re-exposes as DateRA, ValueR and LevelR.
 */
using Efir.DataHub.Models.Models.Rating;
using System.ComponentModel;

namespace RennoTra.Models.Ratings
{
    /// <summary>
    ///  Результат НРА (кроме "Эксперт РА-Регионы")
    /// </summary>
    [ExcludeFields("Date", "Value", "AggLvl")]
    public class RatingAggCompanyResult : RatingAggResult, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        [Description("Идентификатор компании в БД Evtalio")]
        public string FinInstID { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            // Parsing '123' gives 123, while null, empty, non-numeric or out-of-range text gives
            // 0.
            if (!long.TryParse(FinInstID, out var finInstID))
            {
                return 0;
            }
            
            return finInstID;
        }
    }
}
