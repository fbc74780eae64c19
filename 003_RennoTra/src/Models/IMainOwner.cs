namespace RennoTra.Models
{
    /// <summary>
    /// Строка основных владельцев компании: запрошенный код, компания и ее fininstid.
    /// </summary>
    public interface IMainOwner : IRequestedWithId, ICompanyInfo
    {
    }
}
