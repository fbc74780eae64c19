using System;
using System.Windows.Forms;
using RennoTra.Models;
using MessageBox = RennoTra.UI.MessageBox;

namespace RennoTra.Forms
{
    /// <summary>
    /// Немодальная форма настроек команды поверх окна Excel. Показывается методом ShowForm;
    /// по OK проверяет настройки и передает их вместе с листом обработчику (TryValidate).
    /// </summary>
    public class BaseNonmodalForm : BaseForm
    {
        public BaseNonmodalForm()
        {
        }

        public BaseNonmodalForm(IEfirContainer requirements)
        {
            EfirContainer = requirements;
        }

        /// <summary>
        /// Контейнер, из которого форма и ее элементы получают сервисы.
        /// </summary>
        public IEfirContainer EfirContainer { get; }

        public bool IsModal => false;

        public bool EditMode { get; set; }

        /// <summary>
        /// Объект (лист), над которым выполняется команда; задается в ShowForm.
        /// </summary>
        public object Worksheet { get; private set; }

        /// <summary>
        /// Показывает форму, владелец - окно Excel листа. В тестовом режиме форма не показывается.
        /// </summary>
        protected void ShowForm(object worksheet)
        {
            Worksheet = worksheet;
            ShowOverExcel((worksheet as NetOffice.ExcelApi.Worksheet)?.Application.Hwnd);
        }

        /// <summary>
        /// Собирает и проверяет настройки; при успехе скрывает форму и вызывает onSuccess с настройками и листом.
        /// Если onSuccess завершился ошибкой, форма показывается снова с сообщением.
        /// </summary>
        protected bool TryValidate<T>(Func<T> getSettings, Func<T, bool> checkSettings, Action<T, object> onSuccess)
        {
            try
            {
                Validate();
                var settings = getSettings();
                if (!checkSettings(settings))
                    return false;

                if (onSuccess == null)
                {
                    ShowError("Действие сохранения не задано. Обратитесь к разработчику.");
                    return false;
                }

                Hide();
                onSuccess(settings, Worksheet);
                return true;
            }
            catch (Exception ex)
            {
                Show();
                ShowError("При сохранении настроек произошла ошибка:\r\n\r\n" + ex.FullMessage());
                return false;
            }
        }

        protected void ShowWarning(string message) => MessageBox.ShowWarning(message, Text);

        protected void ShowError(string message) => MessageBox.ShowError(message, Text);
    }
}
