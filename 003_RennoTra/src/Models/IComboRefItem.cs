namespace RennoTra.Models
{
    /// <summary>
    /// Тип для нестроголитипизированных моделей данных, отображаемых в виде выпадающих списков
    /// </summary>
    public interface IComboRefItem
    {
        /// <summary>
        /// Отображаемый текст
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Значение
        /// </summary>
        string Value { get; set; }
    }
}
