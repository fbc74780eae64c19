/*
 * Column record that adds an EventType string to BaseColumns.
 */
namespace RennoTra.Models
{
    public class TypeOperations : BaseColumns
    {
        public string EventType { get; set; }
    }
}
