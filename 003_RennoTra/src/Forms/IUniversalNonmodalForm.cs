using System;
using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек команд, отличных от стандарнтных. Дает возможность запускать команды из окна формы
    /// </summary>
    public interface IUniversalNonmodalForm : IEditableForm
    {
        /// <summary>
        /// Вариант инициализации, когда известен объект, над которым выполняется команда.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="worksheet">Объект над которым выполняется команда (см ApplicationWindow.Worksheet)</param>
        void InitForm(ICommandSettings settings, dynamic worksheet);

        /// <summary>
        /// После нажатия кнопки OK форма вызывает делегат OnSuccess с настройками
        /// и объектом, над которым выполняется команда.
        /// Он гарантированно не null. Если в момент запуска формы range был null в Address выставлено
        /// Worksheet.Application.Selection.Address
        /// </summary>
        Action<ICommandSettings, dynamic> OnSuccess { get; set; }

        /// <summary>
        /// Команда выбора полей (необходима для формы, которая обеспечивает выбор полей через код)
        /// </summary>
        Action FieldsCommand { get; set; }

        /// <summary>
        /// Тип используемых в форме полей
        /// </summary>
        Type FieldsType { get; set; }

        /// <summary>
        /// Делегат запуска команды
        /// </summary>
        Action<Type> RunCommand { get; set; }

        /// <summary>
        /// Метод проверки заполнения полей ввода
        /// </summary>
        Func<ICommandSettings, (bool Valid, string ErrorMessage, dynamic Object)> ValidateSettings { get; set; }
    }
}
