using System.Windows.Forms;

namespace RennoTra.Forms
{
    /// <summary>
    /// Базовая форма надстройки: ссылка на справку и признак тестового режима (форма загружается, но не показывается).
    /// </summary>
    public class BaseForm : Form
    {
        public string HelpLink { get; set; }

        public bool TestMode { get; set; }
    }
}
