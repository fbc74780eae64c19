using System;
using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма поверх Excel-окна, которая может не блокировать
    /// работу с другими окнами Excel и запускать in-place команды.
    /// INonModalForm&lt;T&gt;, где T - стронгли типизированные настройки формы
    /// Autofac автоматически регистрирует все классы, реализующие INonModalForm&lt;T&gt;
    /// и дает возможность обращаться к ним используя метод SetFormSettings расширения XlWindow.
    /// Для вывода формы используется метод ApplicationWindow.OpenFormAsIsolatedAsync
    /// Для примера смотрите в RangeController.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface INonModalForm<T> : INonModalForm
    {
        /// <summary>
        /// Можно перегрузить для проверки передаваемых в InitForm настроек.
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool CheckSettings(T settings);

        /// <summary>
        /// После нажатия кнопки OK форма вызывает делегат OnSuccess с настройками
        /// и объектом, над которым выполняется команда.
        /// Он гарантированно не null. Если в момент запуска формы range был null в Address выставлено
        /// Worksheet.Application.Selection.Address
        /// </summary>
        Action<T, object> OnSuccess { get; set; }

        /// <summary>
        /// Возвращает заполненные пользователем настройки команды.
        /// </summary>
        /// <returns></returns>
        T GetSettings();

        /// <summary>
        /// Вариант инициализации, когда известен объект, над которым выполняется команда.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="worksheet">Объект над которым выполняется команда (см ApplicationWindow.Worksheet)</param>
        void InitForm(T settings, dynamic worksheet);
    }

    /// <summary>
    /// Немодальная форма без типа настроек: общий признак всех INonModalForm&lt;T&gt;.
    /// </summary>
    public interface INonModalForm : IEditableForm
    {
    }
}
