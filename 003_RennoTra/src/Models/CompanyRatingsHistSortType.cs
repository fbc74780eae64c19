namespace RennoTra.Models
{
    /// <summary>
    /// Тип сортировки результатов по истории изменения рейтингов
    /// </summary>
    public enum CompanyRatingsHistSortType
    {
        /// <summary>
        /// Сортировать по рейтинговому агентству по возрастанию,
        /// затем по имени файла по возрастанию, затем по дате по убыванию
        /// </summary>
        AgencyAscNameAscDateDesc = 0,

        /// <summary>
        /// Сортировать по рейтинговому агентству по возрастанию,
        /// затем по имени файла по возрастанию, затем по дате по возрастанию
        /// </summary>
        AgencyAscNameAscDateAsc = 1,

        /// <summary>
        /// Сортировать по возрастанию дате 
        /// затем по рейтинговому агентству по возрастанию,
        /// затем по имени файла по возрастанию
        /// </summary>
        DateAscAgencyAscNameAsc = 2,

        /// <summary>
        /// Сортировать по убыванию дате 
        /// затем по рейтинговому агентству по возрастанию,
        /// затем по имени файла по возрастанию
        /// </summary>
        DateDescAgencyAscNameAsc = 3,

        DateDesc = DateDescAgencyAscNameAsc,
    }
}
