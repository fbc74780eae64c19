namespace RennoTra.Forms
{
    /// <summary>
    /// Информационная форма
    /// </summary>
    public interface IProgressInterruptMsgBox : IDialog
    {
        /// <summary>Поведение при нажатии ссылки "Не спрашивать в этот раз"</summary>
        bool DontAskAnymore { get; set; }

        /// <summary>
        /// Подпись для ссылки "Не спрашивать в этот раз". Если значение равно пустой строке, то 
        /// данная ссылка не выводится.
        /// </summary>
        string DontAskAnymoreCaption { get; set; }

        /// <summary>
        /// Подпись для кнопки "Продолжить"
        /// По умолчанию ("Продолжить").
        /// </summary>
        string BtnContinueCaption { get; set; }

        /// <summary>
        /// Подпись для кнопки "Прервать"
        /// По умолчанию ("Прервать").
        /// </summary>
        string BtnStopCaption { get; set; }
    }
}
