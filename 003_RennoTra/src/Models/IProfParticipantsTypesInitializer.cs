namespace RennoTra.Models
{
    /// <summary>
    /// Типы профессиональных участников.
    /// </summary>
    public interface IProfParticipantsTypesInitializer : IValueTextInitializer
    {
    }
}
