using System.Windows.Forms;
using MessageBox = RennoTra.UI.MessageBox;

namespace RennoTra.Forms
{
    /// <summary>
    /// Модальная форма настроек поверх окна Excel.
    /// </summary>
    public class BaseModalForm : BaseForm
    {
        public bool IsModal => true;

        /// <summary>
        /// Показывает форму модально; true - форма закрыта кнопкой OK. В тестовом режиме форма не показывается.
        /// </summary>
        protected bool IsShowDialogOk()
        {
            if (TestMode)
                return true;

            var owner = MessageBox.GetOwner();
            return (owner == null ? ShowDialog() : ShowDialog(owner)) == DialogResult.OK;
        }

        /// <summary>
        /// Проверка формы (AddinSystem.TestForm): загружает настройки в форму и возвращает то, что форма сохранила бы
        /// по OK; в тестовом режиме форма не показывается.
        /// </summary>
        public object GetSettings(object settings, bool testMode)
        {
            TestMode = testMode;
            return ((dynamic)this).SetAndGetSettings((dynamic)settings);
        }
    }
}
