using System.Windows.Forms;
using MessageBox = RennoTra.UI.MessageBox;

namespace RennoTra.Forms
{
    /// <summary>
    /// Базовая форма надстройки: ссылка на справку и признак тестового режима (форма загружается, но не показывается).
    /// </summary>
    public class BaseForm : Form
    {
        public string HelpLink { get; set; }

        public bool TestMode { get; set; }

        /// <summary>
        /// Показывает форму немодально поверх окна Excel (hwnd или главного окна); в тестовом режиме форма не показывается.
        /// </summary>
        protected void ShowOverExcel(int? hwnd = null)
        {
            if (TestMode)
                return;
            var owner = MessageBox.GetOwner(hwnd);
            if (owner == null)
                Show();
            else
                Show(owner);
        }
    }
}
