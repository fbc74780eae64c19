// Stand-in for RefEditControl.RefEditDotNet: a box holding the address of a range of the worksheet
// it is bound to. While it has the focus, selecting cells in Excel puts their address in it; it
// reads the range's values and tells when the address or the values in the range change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetOffice;
using NetOffice.ExcelApi;
using Application = NetOffice.ExcelApi.Application;

namespace RefEditControl
{
    public class RefEditDotNet : UserControl
    {
        private readonly TextBox _box = new TextBox { Dock = DockStyle.Fill };
        private Worksheet _worksheet;
        private Application _app;
        private string _address;
        private bool _setting;

        public RefEditDotNet()
        {
            Controls.Add(_box);
            Height = _box.Height;
            _box.TextChanged += (s, e) => { if (!_setting) ChangeAddress(_box.Text, true); };
            _box.GotFocus += (s, e) => OnGotFocus(e);
        }

        /// <summary>Raised when the address changes.</summary>
        public event EventHandler AddressChanged;

        /// <summary>Raised when a value inside the range changes in Excel.</summary>
        public event EventHandler RangeValueChanged;

        /// <summary>Asked before the user changes the address; true keeps the old one.</summary>
        public event Func<bool> OnRestrictAddressChange;

        /// <summary>The range's address, "$A$1:$A$9", with "Sheet!" when on another sheet; null when empty.</summary>
        public string Address
        {
            get => _address;
            set => ChangeAddress(value, false);
        }

        /// <summary>The worksheet the addresses refer to.</summary>
        public Worksheet Worksheet
        {
            get => _worksheet;
            set
            {
                if (_app != null)
                {
                    _app.SheetChangeEvent -= SheetChanged;
                    _app.SheetSelectionChangeEvent -= SelectionChanged;
                }
                _worksheet = value;
                _app = value?.Application;
                if (_app != null)
                {
                    _app.SheetChangeEvent += SheetChanged;
                    _app.SheetSelectionChangeEvent += SelectionChanged;
                }
            }
        }

        /// <summary>The texts of the filled cells of the range, row by row; null when there is no range.</summary>
        public string[] Values => Cells(false)?.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

        /// <summary>The values of the range's filled, visible cells: the value itself for one cell, else an array; null when there is none.</summary>
        public object SelectionValueFiltered
        {
            get
            {
                var values = Cells(true);
                return values == null || values.Length == 0 ? null : values.Length == 1 ? values[0] : values;
            }
        }

        public void ClearAddress() => ChangeAddress(null, false);

        /// <summary>Whether the address is empty or names a range of the workbook.</summary>
        public bool ValidateAddress() => string.IsNullOrEmpty(_address) || GetRange() != null;

        private Range GetRange()
        {
            if (string.IsNullOrEmpty(_address) || _worksheet == null) return null;
            try { return _worksheet.Range(_address); }
            catch (Exception) { return null; }
        }

        private object[] Cells(bool visibleOnly)
        {
            var range = GetRange();
            if (range == null) return null;
            return range.Cells.Where(c => !visibleOnly || !(c.EntireRow.Hidden is bool h && h) && !(c.EntireColumn.Hidden is bool hc && hc))
                .Select(c => c.Value).Where(v => v != null && !(v is string s && s.Length == 0)).ToArray();
        }

        private void ChangeAddress(string address, bool byUser)
        {
            address = string.IsNullOrWhiteSpace(address) ? null : address.Trim();
            if (address == _address) return;
            if (byUser && OnRestrictAddressChange?.GetInvocationList().Cast<Func<bool>>().Any(f => f()) == true)
            {
                SetText(_address);
                return;
            }
            _address = address;
            if (!byUser) SetText(address);
            AddressChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetText(string text)
        {
            _setting = true;
            _box.Text = text ?? "";
            _setting = false;
        }

        private void SheetChanged(COMObject sheet, Range target)
        {
            var range = GetRange();
            if (range != null && target.Worksheet.Equals(range.Worksheet) && _app.Intersect(range, target) != null)
                RangeValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SelectionChanged(COMObject sheet, Range target)
        {
            if (!_box.Focused && !ContainsFocus) return;
            var onOwnSheet = _worksheet != null && target.Worksheet.Equals(_worksheet);
            ChangeAddress((onOwnSheet ? "" : "'" + target.Worksheet.Name.Replace("'", "''") + "'!") + target.Address, true);
            SetText(_address);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Worksheet = null;
            base.Dispose(disposing);
        }
    }
}
