namespace RennoTra.Models
{
    /// <summary>
    /// Модель для показа шкал агрегированных рейтингов
    /// </summary>
    public class ScaleRatio : IComboRefItem
    {
        /// <summary>
        /// Идентификатор шкалы
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Текст шкалы
        /// </summary>
        public string Text { get; set; }
        /// <inheritdoc/>
        public override string ToString()
        {
            return this.Text;
        }
    }
}
