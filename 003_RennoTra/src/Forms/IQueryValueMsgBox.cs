namespace RennoTra.Forms
{
    /// <summary>
    /// Диалоговое окно подтверждения
    /// </summary>
    public interface IQueryValueMsgBox : IDialog
    {
        /// <summary>
        /// Значение.
        /// </summary>
        /// <example>
        /// Если ValueTypeName == "Date", в ValueEdit отображает поле ввода даты или пустое значение,
        /// а значение получаем в виде DateTime?.
        /// Если ValueTypeName == "String", в ValueEdit отображает поле ввода чисел или пустое значение,
        /// а значение получаем в виде string.
        /// Если ValueTypeName == "Float", в ValueEdit отображает поле ввода чисел или пустое значение,
        /// а значение получаем в виде float?.
        /// Если ValueTypeName == "Integer", в ValueEdit отображает поле ввода чисел или пустое значение,
        /// а значение получаем в виде int?.
        /// </example>
        object Value { get; set; }

        /// <summary>
        /// Тип знчения: "Date", "String", "Float", "Integer"
        /// </summary>
        string ValueTypeName { get; set; }

        /// <summary>
        /// Сообщение об ошибке
        /// </summary>
        string ErrorMessage { get; }
    }
}
