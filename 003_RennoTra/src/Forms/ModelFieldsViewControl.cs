/*
 * A user control with three radio buttons that turns the checked one into a ModelFieldsView value
 * and keeps an attached settings object in step with it. Assigning Settings checks the matching
 * button, and reading Settings writes the current choice back into that object before returning
 * it. Any button change raises OnViewChanged.
 */
using RennoTra.Models;
using RennoTra.UI;
using System.Windows.Forms;

namespace RennoTra.Forms
{
    public partial class ModelFieldsViewControl: UserControl, ISettingsControl<IModelFieldsView>, IValueControl
    {

        public ModelFieldsViewControl()
        {
            InitializeComponent();
            // A switch fires CheckedChanged on both the button losing the check and the one
            // gaining it, so listeners get two OnViewChanged calls per switch.
            rbCodes.CheckedChanged += delegate { OnViewChanged?.Invoke(); };
            rbCodesNotes.CheckedChanged += delegate { OnViewChanged?.Invoke(); };
            rbDescr.CheckedChanged += delegate { OnViewChanged?.Invoke(); };


        }
       
        public delegate void ViewChanged();

        private IModelFieldsView _settings;
        public event ViewChanged OnViewChanged;

        public object GetValue()
        {
            return Settings;
        }

        public void SetValue(object value)
        {
            Settings = value as IModelFieldsView;
        }

        public IModelFieldsView Settings {
            get {
                // The stored object is updated on every read, so callers always get the on-screen
                // choice; a null object stays null.
                if(_settings!=null)
                    _settings.ModelFieldsView = ModelFieldsView;
                return _settings;
            }
            set
            {
                _settings = value;
                // With null the buttons keep their current state.
                if (_settings == null)
                    return;
                if (_settings.ModelFieldsView==ModelFieldsView.Names)
                    rbDescr.Checked = true;
                if (_settings.ModelFieldsView == ModelFieldsView.CodesAndComments)
                    rbCodesNotes.Checked = true;
                if (_settings.ModelFieldsView == ModelFieldsView.Codes)
                    rbCodes.Checked = true;
            }
        }

        public ModelFieldsView ModelFieldsView {
            get
            {
                if (rbDescr.Checked)
                    return ModelFieldsView.Names;
                if (rbCodesNotes.Checked)
                    return ModelFieldsView.CodesAndComments;
                // Codes is the fallback whenever neither of the other two buttons is checked.
                return  ModelFieldsView.Codes;
            }
            set
            {
                switch(value)
                {
                    case ModelFieldsView.Codes: rbCodes.Checked = true;return;
                    case ModelFieldsView.CodesAndComments: rbCodesNotes.Checked = true;return;
                    // Unlike the Settings setter, any value other than Codes and CodesAndComments,
                    // not only Names, selects the descriptions button.
                    default: rbDescr.Checked = true;return;
                }
            }
        }

        public bool DenyComments
        {
            // Disabling only greys the comments button out; if it is already checked,
            // ModelFieldsView still returns CodesAndComments.
            get { return !rbCodesNotes.Enabled; }
            set { rbCodesNotes.Enabled = !value; }
        }
    }

}
