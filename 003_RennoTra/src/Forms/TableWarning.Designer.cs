namespace RennoTra.Forms;

partial class TableWarning {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.Label       label1;
    private System.Windows.Forms.RadioButton rbReplace;
    private System.Windows.Forms.RadioButton rbNewSheet;
    private System.Windows.Forms.Button      btnCancel;
    private System.Windows.Forms.Button      btnContinue;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
        this.label1 = new System.Windows.Forms.Label();
        this.rbReplace = new System.Windows.Forms.RadioButton();
        this.rbNewSheet = new System.Windows.Forms.RadioButton();
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnContinue = new System.Windows.Forms.Button();
        this.SuspendLayout();

        // label1
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(18, 14);
        this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(563, 20);
        this.label1.TabIndex = 0;
        this.label1.Text = "На этом листе уже есть данные, которые могут быть затерты таблицей.";
        //
        // rbReplace
        //
        this.rbReplace.AutoSize = true;
        this.rbReplace.Location = new System.Drawing.Point(26, 55);
        this.rbReplace.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        this.rbReplace.Name = "rbReplace";
        this.rbReplace.Size = new System.Drawing.Size(336, 24);
        this.rbReplace.TabIndex = 1;
        this.rbReplace.Text = "Продолжить вывод на выбранный лист";
        this.rbReplace.UseVisualStyleBackColor = true;
        //
        // rbNewSheet
        //
        this.rbNewSheet.AutoSize = true;
        this.rbNewSheet.Checked = true;
        this.rbNewSheet.Location = new System.Drawing.Point(26, 91);
        this.rbNewSheet.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        this.rbNewSheet.Name = "rbNewSheet";
        this.rbNewSheet.Size = new System.Drawing.Size(284, 24);
        this.rbNewSheet.TabIndex = 2;
        this.rbNewSheet.TabStop = true;
        this.rbNewSheet.Text = "Вывести данные на новом листе";
        this.rbNewSheet.UseVisualStyleBackColor = true;
        //
        // btnCancel
        //
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Location = new System.Drawing.Point(442, 138);
        this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(129, 35);
        this.btnCancel.TabIndex = 13;
        this.btnCancel.Text = "Отмена";
        this.btnCancel.UseVisualStyleBackColor = true;
        //
        // btnContinue
        //
        this.btnContinue.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btnContinue.Location = new System.Drawing.Point(304, 138);
        this.btnContinue.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        this.btnContinue.Name = "btnContinue";
        this.btnContinue.Size = new System.Drawing.Size(129, 35);
        this.btnContinue.TabIndex = 12;
        this.btnContinue.Text = "Продолжить";
        this.btnContinue.UseVisualStyleBackColor = true;
        //
        // TableWarning
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.ClientSize = new System.Drawing.Size(590, 192);
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnContinue);
        this.Controls.Add(this.rbNewSheet);
        this.Controls.Add(this.rbReplace);
        this.Controls.Add(this.label1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "TableWarning";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Предупреждение";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
