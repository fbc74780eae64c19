/*
 * Adds nothing to GenericColumnDefinition; its constructor just calls the base one.
 */
namespace RennoTra.Models
{
    public class RatingActionFieldField : GenericColumnDefinition
    {
        public RatingActionFieldField()
            : base()
        {

        }
    }
}
