/*
 * Rating-history row that exposes its inherited lowercase fields under IRatingRow names; for
 * example, Last reads id_value, Name reads code_name and Date reads date_award.
 */
using Efir.DataHub.Models.Models.Rating;
using System;

namespace RennoTra.Models.SheetFunctions
{
    /// <summary>
    /// Строка ответа с истории рейтингов
    /// </summary>
    public class SecurityRatingsHistFieldsEx : SecurityRatingsHistFields, IRatingRow, Efir.DataHub.Models.Models.IFields
    {
        public string Agency => agency;
        public string Name => code_name;
        public string Last => id_value;
        public string Outlook => forecast;
        public string Change => change;
        public DateTime? Date => date_award;
        public string Role => role_name;
    }
}
