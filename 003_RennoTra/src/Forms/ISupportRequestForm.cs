namespace RennoTra.Forms
{
    /// <summary>
    /// Интерфейс диалога для запроса тех. поддержки
    /// </summary>
    public interface ISupportRequestForm : IForm
    {
        /// <summary>Сформировать обращение в Service Desk из данных редактирования формы</summary>
        SupportRequestFormData GetRequestFromDialog(SupportRequestFormData data);
    }
}
