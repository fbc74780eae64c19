namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды "Состав индекса"
    /// </summary>
    public class ConstituentsSettings : ObjectsPeriodFieldsSettings, IIndexesAddress
    {
    }
}
