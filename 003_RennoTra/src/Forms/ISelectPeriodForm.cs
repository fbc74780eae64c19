using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма выбора периода.
    /// </summary>
    public interface ISelectPeriodForm : INonModalForm<PeriodSettings>, IFieldsDictionary
    {
    }
}
