using System.ComponentModel;

namespace RennoTra.Forms
{
    /// <summary>
    /// Тип обращения в тех. поддержку
    /// </summary>
    public enum RequestType
    {
        /// <summary>Ошибка</summary>
        [Description("Ошибка")]
        Bug = 0,

        /// <summary>Вопрос</summary>
        [Description("Вопрос")]
        Question = 1,

        /// <summary>Заявка</summary>
        [Description("Заявка")]
        Request = 2,
        /// <summary>Добавление кодов</summary>
        [Description("Добавление кодов")]
        AddCode = 3
    }
}
