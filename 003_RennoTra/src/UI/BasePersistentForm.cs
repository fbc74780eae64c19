/*
 * A form base that registers itself with FormSettingsLoader on construction. It passes a lambda,
 * so ListView is read whenever the loader calls it, not during this constructor.
 */
using System.Windows.Forms;

namespace RennoTra.UI
{
    public class BasePersistentForm : RennoTra.Forms.BaseForm
    {
        protected virtual ListView ListView { get; }

        public bool IsModal => false;

        public BasePersistentForm()
            : base()
        {
            FormSettingsLoader.SubscribeLoader(this, () => ListView);
        }
    }
}
