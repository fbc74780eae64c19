/*
 * Extends an aggregation-scale ratio row with a line number, optional rating levels on the RU and
 * BIG3 scales, and a required final level, each carrying a Russian caption.
 */
using System.ComponentModel;
using Efir.DataHub.Models.Models;

namespace RennoTra.Models;

public class AggregationScaleRatioFieldsEx : Efir.DataHub.Models.Models.Rating.AggregationScaleRatioFields
{
    [Description("Номер строки")]
    public int line_number { get; set; }

    [Description("Уровень рейтинга по шкале RU")]
    public int? ru_level { get; set; }

    [Description("Уровень рейтинга по шкале BIG3")]
    public int? big3_level { get; set; }

    [Description("Результирующий уровень рейтинга")]
    public int final_level { get; set; }

    /// <summary>
    /// Typed as object with no Description, and marked ProviderIgnore.
    /// </summary>
    [ProviderIgnore]
    public object ratio_list { get; set; }
}
