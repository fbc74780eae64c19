/*
 * Lets the user pick one of four report types with radio buttons and raises ReportTypeChanged when
 * a button's checked state changes. ReportType reads or sets the choice directly from the buttons.
 */
using RennoTra.Models;
using System;
using System.Windows.Forms;

namespace RennoTra.UI.Controls
{
    public partial class ReportTypePicker : UserControl
    {
        public ReportTypePicker()
        {
            InitializeComponent();
            // CheckedChanged fires both when a button is checked and when it is unchecked, so one
            // change of choice raises the event twice, each time with that button's own type;
            // listeners should read ReportType for the current value.
            this.rbReportTypeSimple.CheckedChanged += (s, e) => ReportTypeChanged?.Invoke(MSFOReportType.Simple);
            this.rbReportTypeExtended.CheckedChanged += (s, e) => ReportTypeChanged?.Invoke(MSFOReportType.Extended);
            this.rbReportTypeBank.CheckedChanged += (s, e) => ReportTypeChanged?.Invoke(MSFOReportType.Bank);
            this.rbReportTypeCustom.CheckedChanged += (s, e) => ReportTypeChanged?.Invoke(MSFOReportType.Custom);
        }

        public event Action<MSFOReportType> ReportTypeChanged;
        
        public MSFOReportType ReportType
        {
            // Bank is tested first, and Simple is returned when no button is checked.
            get => this.rbReportTypeBank.Checked
                ? MSFOReportType.Bank
                : rbReportTypeExtended.Checked
                    ? MSFOReportType.Extended
                    : rbReportTypeCustom.Checked
                        ? MSFOReportType.Custom
                        : MSFOReportType.Simple;
            set
            {
                switch (value)
                {
                    case MSFOReportType.Extended:
                        this.rbReportTypeExtended.Checked = true;
                        break;
                    case MSFOReportType.Bank:
                        this.rbReportTypeBank.Checked = true;
                        break;
                    case MSFOReportType.Custom:
                        this.rbReportTypeCustom.Checked = true;
                        break;
                    // Any value other than Extended, Bank or Custom checks Simple.
                    default:
                        this.rbReportTypeSimple.Checked = true;
                        break;
                }
            }
        }
    }
}
