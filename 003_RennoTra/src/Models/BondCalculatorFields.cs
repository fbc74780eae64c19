namespace RennoTra.Models
{
    /// <summary>
    /// Поля калькулятора облигаций (читаются из ресурсов).
    /// </summary>
    public class BondCalculatorFields : BaseColumns
    {
    }
}
