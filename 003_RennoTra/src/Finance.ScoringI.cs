/*
 * Extends the emitent scoring result with two optional arrays, grade_probabilities and
 * grade_probabilities_ru, which stay null unless they are set.
 */
using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra
{
  /// <summary>
  /// Результат скоринга эмитента
  /// (структура ответа Efir.Common.Bridges.WebService.EmitentsWebService.EmitentsWebService.GetScoringI)
  /// </summary>
  public class ScoringIFields : ScoringFields
  {
    public decimal[]? grade_probabilities { get; set; }

    public decimal[]? grade_probabilities_ru { get; set; }


    public ScoringIFields()
    {
    }
  }
}
