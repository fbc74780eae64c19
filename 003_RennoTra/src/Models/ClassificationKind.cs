namespace RennoTra.Models
{
    /// <summary>
    /// Тип справочника
    /// </summary>
    public enum ClassificationKind
    {
        /// <summary>
        /// Классификаторы
        /// </summary>
        Classificators,

        /// <summary>
        /// Категории
        /// </summary>
        Categories,

        Classification = Classificators,
        Classifications = Classificators,
        Category = Categories,
        Organizations = Categories,
    }
}
