/*
 * Group record with an integer Id whose ToString shows only the Russian name.
 */
namespace RennoTra.Models
{
    public class PriceCenterHistoryGroup : BaseColumns
    {
        public int Id { get; set; }

        public override string ToString()
        {
            return NameRus;
        }
    }
}
