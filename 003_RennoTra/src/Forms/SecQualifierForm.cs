/*
 * Seeds a three-level depth choice from the given settings, shows the form as a dialog and maps
 * the checked radio button back to a depth of 1, 2 or 3, or to null when the dialog is not
 * confirmed.
 */
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.UI.Controls;

namespace RennoTra.Forms
{
    public partial class SecQualifierForm : BaseModalForm, ISecQualifierForm
    {
        public SecQualifierForm()
        {
            InitializeComponent();
        }

        #region ISecQualifierForm

        public SecQualifierSettings SetAndGetSettings(SecQualifierSettings settings)
        {
            SetDepth(settings.Depth);

            using (new FormDisposer(this))
            {
                // The form is single-use, because the FormDisposer scope wraps the dialog call.
                return !IsShowDialogOk()
                    ? null
                    : new SecQualifierSettings
                    {
                        Depth = this.rbFirst.Checked ? 1 : this.rbSecond.Checked ? 2 : 3,
                    };
            }
        }

        #endregion

        private void SetDepth(int? depth)
        {
            // Null and any value other than 1 or 2 fall to the third level, so a depth of 7 comes
            // back as 3.
            switch (depth)
            {
                case 1: this.rbFirst.Checked = true; break;
                case 2: this.rbSecond.Checked = true; break;
                default: this.rbThird.Checked = true; break;
            }
        }
    }
}
