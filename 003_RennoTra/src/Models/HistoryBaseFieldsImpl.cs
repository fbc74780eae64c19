/*
 * Adds nothing to the Moex HistoryBaseFields model; it only gives it a class here.
 */
namespace RennoTra.Models
{
    using Efir.DataHub.Models.Models.Moex;

    public class HistoryBaseFieldsImpl : HistoryBaseFields
    {
    }
}
