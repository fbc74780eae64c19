/*
 * Modal dialog that edits ClassificationCodesSettings in place. SetAndGetSettings copies the
 * settings onto two radio groups and a checkbox, then shows the dialog. On OK it writes the
 * choices back into the same object and returns it. On cancel it returns null and leaves the
 * object unchanged.
 */
using System.Windows.Forms;
using RennoTra.Models;

namespace RennoTra.Forms
{
    public partial class ClassificationCodesSettingsForm : BaseModalForm, IClassificationCodesSettingsForm
    {
        public ClassificationCodesSettingsForm()
        {
            InitializeComponent();

            // Countries cannot be combined with Categories: choosing Categories disables and
            // unchecks Countries, which leaves no type button checked, so GetCType then yields
            // All.
            rbCategories.CheckedChanged += (s, e) =>
            {
                rbCountries.Enabled = !rbCategories.Checked;
                if (!rbCountries.Enabled && rbCountries.Checked)
                {
                    rbCountries.Checked = false;
                }
            };
        }

        public ClassificationCodesSettings SetAndGetSettings(ClassificationCodesSettings settings)
        {
            // Checks the buttons in order and returns All when none of the first three is checked.
            ClassificationType GetCType()
            {
                if (rbInstruments.Checked)
                {
                    return ClassificationType.Instruments;
                }
                else if (rbEmitents.Checked)
                {
                    return ClassificationType.Emitents;
                }
                else if (rbCountries.Checked)
                {
                    return ClassificationType.Countries;
                }
                else
                {
                    return ClassificationType.All;
                }
            }

            // Anything other than Classificators being checked, including neither button being
            // checked, gives Categories.
            ClassificationKind GetCKind()
            {
                if (rbClassificators.Checked)
                {
                    return ClassificationKind.Classifications;
                }
                else 
                {
                    return ClassificationKind.Categories;
                }
            }

            if(settings.ClassificationKind == ClassificationKind.Classifications)
            {
                rbClassificators.Checked = true;
            }

            if (settings.ClassificationKind == ClassificationKind.Categories)
            {
                rbCategories.Checked = true;
            }

            // There is no branch for All: rbAll is checked in the designer and stays so on a fresh
            // form unless another type is set here.
            if (settings.ClassificationType == ClassificationType.Instruments)
            {
                rbInstruments.Checked = true;
            }

            if (settings.ClassificationType == ClassificationType.Emitents)
            {
                rbEmitents.Checked = true;
            }

            if (settings.ClassificationType == ClassificationType.Countries)
            {
                rbCountries.Checked = true;
            }

            cbGroupsOnly.Checked = settings.GroupsOnly;

            // The using block disposes the FormDisposer on both returns.
            using (new FormDisposer(this))
            {
                if (!IsShowDialogOk())
                {
                    return null;
                }

                settings.ClassificationType = GetCType();
                settings.ClassificationKind = GetCKind();
                settings.GroupsOnly = cbGroupsOnly.Checked;

                return settings;
            }
        }
    }
}
