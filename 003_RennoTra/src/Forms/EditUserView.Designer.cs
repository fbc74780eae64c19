using System.Windows.Forms;

namespace RennoTra.Forms;

partial class EditUserView {
    private System.ComponentModel.IContainer components = null;
    private ErrorProvider errorProvider1;
    private Button btnOK;
    private Button btnCancel;
    private Button btnAdvanced;
    private System.Windows.Forms.Label label2;
    private TextBox txtPassword;
    private System.Windows.Forms.Label label1;
    private TextBox txtUser;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent() {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditUserView));
        errorProvider1 = new ErrorProvider(components);
        txtUser = new TextBox();
        txtPassword = new TextBox();
        label1 = new System.Windows.Forms.Label();
        label2 = new System.Windows.Forms.Label();
        btnAdvanced = new Button();
        btnCancel = new Button();
        btnOK = new Button();
        ((System.ComponentModel.ISupportInitialize)errorProvider1).BeginInit();
        SuspendLayout();
        //
        // errorProvider1
        //
        errorProvider1.ContainerControl = this;
        resources.ApplyResources(errorProvider1, "errorProvider1");
        //
        // txtUser
        //
        resources.ApplyResources(txtUser, "txtUser");
        errorProvider1.SetError(txtUser, resources.GetString("txtUser.Error"));
        errorProvider1.SetIconAlignment(txtUser, ((ErrorIconAlignment)(resources.GetObject("txtUser.IconAlignment"))));
        errorProvider1.SetIconPadding(txtUser, ((int)(resources.GetObject("txtUser.IconPadding"))));
        txtUser.Name = "txtUser";
        //
        // txtPassword
        //
        resources.ApplyResources(txtPassword, "txtPassword");
        errorProvider1.SetError(txtPassword, resources.GetString("txtPassword.Error"));
        errorProvider1.SetIconAlignment(txtPassword, ((ErrorIconAlignment)(resources.GetObject("txtPassword.IconAlignment"))));
        errorProvider1.SetIconPadding(txtPassword, ((int)(resources.GetObject("txtPassword.IconPadding"))));
        txtPassword.Name = "txtPassword";
        txtPassword.UseSystemPasswordChar = true;
        //
        // label1
        //
        resources.ApplyResources(label1, "label1");
        errorProvider1.SetError(label1, resources.GetString("label1.Error"));
        errorProvider1.SetIconAlignment(label1, ((ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
        errorProvider1.SetIconPadding(label1, ((int)(resources.GetObject("label1.IconPadding"))));
        label1.Name = "label1";
        //
        // label2
        //
        resources.ApplyResources(label2, "label2");
        errorProvider1.SetError(label2, resources.GetString("label2.Error"));
        errorProvider1.SetIconAlignment(label2, ((ErrorIconAlignment)(resources.GetObject("label2.IconAlignment"))));
        errorProvider1.SetIconPadding(label2, ((int)(resources.GetObject("label2.IconPadding"))));
        label2.Name = "label2";
        //
        // btnAdvanced
        //
        resources.ApplyResources(btnAdvanced, "btnAdvanced");
        btnAdvanced.CausesValidation = false;
        errorProvider1.SetError(btnAdvanced, resources.GetString("btnAdvanced.Error"));
        errorProvider1.SetIconAlignment(btnAdvanced, ((ErrorIconAlignment)(resources.GetObject("btnAdvanced.IconAlignment"))));
        errorProvider1.SetIconPadding(btnAdvanced, ((int)(resources.GetObject("btnAdvanced.IconPadding"))));
        btnAdvanced.Name = "btnAdvanced";
        btnAdvanced.UseVisualStyleBackColor = true;
        btnAdvanced.Click += btnAdvanced_Click;
        //
        // btnCancel
        //
        resources.ApplyResources(btnCancel, "btnCancel");
        btnCancel.CausesValidation = false;
        btnCancel.DialogResult = DialogResult.Cancel;
        errorProvider1.SetError(btnCancel, resources.GetString("btnCancel.Error"));
        errorProvider1.SetIconAlignment(btnCancel, ((ErrorIconAlignment)(resources.GetObject("btnCancel.IconAlignment"))));
        errorProvider1.SetIconPadding(btnCancel, ((int)(resources.GetObject("btnCancel.IconPadding"))));
        btnCancel.Name = "btnCancel";
        btnCancel.UseVisualStyleBackColor = true;
        //
        // btnOK
        //
        resources.ApplyResources(btnOK, "btnOK");
        errorProvider1.SetError(btnOK, resources.GetString("btnOK.Error"));
        errorProvider1.SetIconAlignment(btnOK, ((ErrorIconAlignment)(resources.GetObject("btnOK.IconAlignment"))));
        errorProvider1.SetIconPadding(btnOK, ((int)(resources.GetObject("btnOK.IconPadding"))));
        btnOK.Name = "btnOK";
        btnOK.UseVisualStyleBackColor = true;
        btnOK.Click += btnOK_Click;
        //
        // EditUserView
        //
        AcceptButton = btnOK;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = btnCancel;
        CausesValidation = false;
        Controls.Add(btnOK);
        Controls.Add(btnCancel);
        Controls.Add(btnAdvanced);
        Controls.Add(label2);
        Controls.Add(txtPassword);
        Controls.Add(label1);
        Controls.Add(txtUser);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        KeyPreview = true;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "EditUserView";
        ((System.ComponentModel.ISupportInitialize)errorProvider1).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
