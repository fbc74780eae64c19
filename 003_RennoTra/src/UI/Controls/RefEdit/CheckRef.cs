/*
 * Pairs a check box with an Excel range reference editor so that a boolean setting can be given
 * either by ticking the box or by pointing at a cell, and exposes the pair as a
 * ValueAddress<bool>. Choosing or changing the referenced range re-derives the tick from the
 * cell's value, while clicking the box clears the address. The Value getter rebuilds its result
 * from both child controls on every read.
 */
using NetOffice.ExcelApi;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common;
using RennoTra.Models;

namespace RennoTra.UI.Controls.RefEdit {
	public class CheckRef : UserControl, IWorksheet, IControlWithValidator, IValueControl {
		public event EventHandler CheckedChanged;

		private ValueAddress<bool> _value = null;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private RefEditControl.RefEditDotNet refEditDotNet1;
		private CheckBox checkBox1;

		public CheckRef() {
			InitializeComponent();
			// The relayed sender is the inner check box, not this control.
			checkBox1.CheckedChanged += (s, e) => CheckedChanged?.Invoke(s, e);
			checkBox1.Click += (s, e) => {
				refEditDotNet1.Address = null;
			};
			refEditDotNet1.AddressChanged += (s, e) => {
				SetCheckBox();
			};
			refEditDotNet1.RangeValueChanged += (s, e) => {
				SetCheckBox();
			};
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Worksheet Worksheet { get => refEditDotNet1.Worksheet; set => refEditDotNet1.Worksheet = value; }

		public object GetValue() => Value;

		public void SetValue(object value) {
			Value = value as ValueAddress<bool>;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ValueAddress<bool> Value {
			get {
				// The stored instance is reused and overwritten, so an object passed to the setter
				// is changed by later reads.
				_value = _value ?? new ValueAddress<bool>();
				_value.Address = refEditDotNet1.Address;
				_value.Value = Checked;
				return _value;
			}
			set {
				_value = value;
				if (value == null) {
					Checked = false;
					return;
				}
				// Address takes precedence; with no address and a false Value, Checked keeps
				// whatever state it already had.
				if (value.Address.Is())
					refEditDotNet1.Address = value.Address;
				else if (value.Value)
					Checked = value.Value;
			}
		}
		public bool Checked { get => checkBox1.Checked; set => checkBox1.Checked = value; }
		public ISettingValidator Validator => null;
		public bool IsValueCorrect() {
			var val = refEditDotNet1.SelectionValueFiltered;
			// An empty selection counts as correct, as does any bool.
			return val == null || val is bool;
		}
		public bool IsAddressCorrect() {
			return refEditDotNet1.ValidateAddress();
		}
		private void SetCheckBox() {
			var v = refEditDotNet1.SelectionValueFiltered;
			// Checked ends up true only when the parser succeeds and yields true; on failure the
			// text is null, TryParse fails and b stays false.
			bool.TryParse(BaseParamsParser.TryParse<bool>(v, out bool result) && result ? result.ToString() : null, out bool b);
			Checked = b;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			tableLayoutPanel1 = new TableLayoutPanel();
			refEditDotNet1 = new RefEditControl.RefEditDotNet();
			checkBox1 = new CheckBox();
			tableLayoutPanel1.SuspendLayout();
			SuspendLayout();
			tableLayoutPanel1.ColumnCount = 2;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 35F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel1.Controls.Add(refEditDotNet1, 1, 0);
			tableLayoutPanel1.Controls.Add(checkBox1, 0, 0);
			tableLayoutPanel1.Dock = DockStyle.Fill;
			tableLayoutPanel1.Location = new Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 1;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanel1.Size = new Size(155, 33);
			tableLayoutPanel1.TabIndex = 2;
			refEditDotNet1.BackColor = SystemColors.Control;
			refEditDotNet1.Dock = DockStyle.Fill;
			refEditDotNet1.Location = new Point(35, 0);
			refEditDotNet1.Margin = new Padding(0);
			refEditDotNet1.Name = "refEditDotNet1";
			refEditDotNet1.Size = new Size(120, 33);
			refEditDotNet1.TabIndex = 2;
			checkBox1.AutoSize = true;
			checkBox1.Location = new Point(3, 3);
			checkBox1.Name = "checkBox1";
			checkBox1.Size = new Size(22, 21);
			checkBox1.TabIndex = 1;
			checkBox1.UseVisualStyleBackColor = true;
			AutoScaleDimensions = new SizeF(8F, 16F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(tableLayoutPanel1);
			Name = "CheckRef";
			Size = new Size(155, 33);
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			ResumeLayout(false);
		}
	}
}
