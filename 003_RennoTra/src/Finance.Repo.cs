using System;

namespace RennoTra
{
  // Документы: "Доходность сделки РЕПО"

  public class RepoPosition
  {
    // Дата отчета, в котором позиция по РЕПО была в первый раз
    public DateTime ReportDate { get; set; }

    // Номер документа РЕПО
    public string Code { get; set; }

    // Дата открытия (первой части) РЕПО
    public DateTime Part1Date { get; set; }

    // Дата закрытия (второй части) РЕПО
    public DateTime Part2Date { get; set; }

    // Код выпуска ценной бумаги
    public string? Isin { get; set; }
    

    // Тип РЕПО: прямое или обратное
    public RepoType RepoType { get; set; }
    

    // Счёт, по которому открыт Репо
    public string? Account { get; set; }

    // Количество ц.б.
    public decimal Quantity { get; set; }
    

    // Цена закрытия РЕПО в рублях (если открыта позиция - цена закрытия на дату отчета)
    public decimal AmountRub { get; set; }

    // Цена закрытия РЕПО в валюте (если открыта позиция - цена закрытия на дату отчета)
    public decimal Amount { get; set; }


    // Валюта, в которой заключалась сделка с облигацией
    public string? CurrencyCode { get; set; }


    /// <summary>
    /// Used for debugging and logging only; dates use the short date pattern of the current
    /// culture, and a null Isin prints as empty text.
    /// </summary>
    public override string ToString()
    {
      return $"{this.Part1Date:d} => {this.Part2Date:d} {this.Isin} {this.Quantity}";
    }
  }
}
