namespace RennoTra.EfirFunctions.Rating
{
    /// <summary>
    /// Возможные флаги, показывать ли в результирующей таблице наименование эмитента
    /// </summary>
    enum ShowCompanyName
    {
        /// <summary>
        /// Не загружать наименование эмитента в таблицу
        /// </summary>
        Skip = 0,
        /// <summary>
        /// Загружать краткое русское наименование эмитента
        /// </summary>
        ShortBridaZo = 1,
        /// <summary>
        /// Загружать полное русское наименование эмитента
        /// </summary>
        FullBridaZo = 2,
        /// <summary>
        /// Загружать краткое наименование эмитента из SPARK
        /// </summary>
        ShortSpark = 3,
        /// <summary>
        /// Загружать полное наименование эмитента из SPARK
        /// </summary>
        FullSpark = 4,
        /// <summary>
        /// Загружать краткое наименование эмитента из НРД
        /// </summary>
        ShortNrd = 5,
        /// <summary>
        /// Загружать полное наименование эмитента из НРД
        /// </summary>
        FullNrd = 6,
    }
}
