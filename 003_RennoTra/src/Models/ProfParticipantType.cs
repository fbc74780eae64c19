using Efir.DataHub.Models.Models;

namespace RennoTra.Models
{
    /// <summary>
    /// Тип профучастника
    /// </summary>
    public class ProfParticipantType : IFields
    {
        /// <summary>
        /// ID из БД
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Наименование
        /// </summary>
        public string Name { get; set; }


        /// <inheritdoc/>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
