namespace RennoTra.Forms
{
    /// <summary>
    /// Модальная форма выбора справочника перечислений и его поля.
    /// </summary>
    public interface IEnumsDictionaryForm : IModalForm<SelectedDictionaryField>
    {
    }
}
