namespace RennoTra.Forms;

partial class ConnectionDetailsView {
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.ErrorProvider errorProvider1;
    private System.Windows.Forms.GroupBox grpOnlineProxy;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.ComboBox cbnOProxyType;
    private System.Windows.Forms.TextBox txtOProxyPassword;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.TextBox txtOProxyUser;
    private System.Windows.Forms.Label label13;
    private System.Windows.Forms.TextBox txtOProxyServer;
    private System.Windows.Forms.Label lblOnline;
    private System.Windows.Forms.TextBox txtOnlineServer;
    private System.Windows.Forms.Button btnTest;
    private System.Windows.Forms.CheckBox checkboxUseSystemProxySettings;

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
        this.components               = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionDetailsView));
        this.btnOK                       = new System.Windows.Forms.Button();
        this.btnCancel                   = new System.Windows.Forms.Button();
        this.errorProvider1              = new System.Windows.Forms.ErrorProvider(this.components);
        this.txtOProxyPassword           = new System.Windows.Forms.TextBox();
        this.txtOProxyUser               = new System.Windows.Forms.TextBox();
        this.txtOProxyServer             = new System.Windows.Forms.TextBox();
        this.txtOnlineServer             = new System.Windows.Forms.TextBox();
        this.grpOnlineProxy              = new System.Windows.Forms.GroupBox();
        this.checkboxUseSystemProxySettings = new System.Windows.Forms.CheckBox();
        this.label9                      = new System.Windows.Forms.Label();
        this.cbnOProxyType               = new System.Windows.Forms.ComboBox();
        this.label10                     = new System.Windows.Forms.Label();
        this.label11                     = new System.Windows.Forms.Label();
        this.label13                     = new System.Windows.Forms.Label();
        this.lblOnline                   = new System.Windows.Forms.Label();
        this.btnTest                     = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
        this.grpOnlineProxy.SuspendLayout();
        this.SuspendLayout();
        //
        // btnOK
        //
        resources.ApplyResources(this.btnOK, "btnOK");
        this.btnOK.Name              = "btnOK";
        this.btnOK.UseVisualStyleBackColor = true;
        //
        // btnCancel
        //
        this.btnCancel.CausesValidation = false;
        this.btnCancel.DialogResult     = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.btnCancel, "btnCancel");
        this.btnCancel.Name              = "btnCancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        //
        // errorProvider1
        //
        this.errorProvider1.ContainerControl = this;
        //
        // txtOProxyPassword
        //
        resources.ApplyResources(this.txtOProxyPassword, "txtOProxyPassword");
        this.errorProvider1.SetIconAlignment(this.txtOProxyPassword, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtOProxyPassword.IconAlignment"))));
        this.txtOProxyPassword.Name              = "txtOProxyPassword";
        this.txtOProxyPassword.UseSystemPasswordChar = true;
        //
        // txtOProxyUser
        //
        resources.ApplyResources(this.txtOProxyUser, "txtOProxyUser");
        this.errorProvider1.SetIconAlignment(this.txtOProxyUser, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtOProxyUser.IconAlignment"))));
        this.txtOProxyUser.Name          = "txtOProxyUser";
        //
        // txtOProxyServer
        //
        resources.ApplyResources(this.txtOProxyServer, "txtOProxyServer");
        this.errorProvider1.SetIconAlignment(this.txtOProxyServer, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtOProxyServer.IconAlignment"))));
        this.txtOProxyServer.Name        = "txtOProxyServer";
        //
        // txtOnlineServer
        //
        this.errorProvider1.SetIconAlignment(this.txtOnlineServer, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtOnlineServer.IconAlignment"))));
        resources.ApplyResources(this.txtOnlineServer, "txtOnlineServer");
        this.txtOnlineServer.Name             = "txtOnlineServer";
        //
        // grpOnlineProxy
        //
        this.grpOnlineProxy.Controls.Add(this.checkboxUseSystemProxySettings);
        this.grpOnlineProxy.Controls.Add(this.label9);
        this.grpOnlineProxy.Controls.Add(this.cbnOProxyType);
        this.grpOnlineProxy.Controls.Add(this.txtOProxyPassword);
        this.grpOnlineProxy.Controls.Add(this.label10);
        this.grpOnlineProxy.Controls.Add(this.label11);
        this.grpOnlineProxy.Controls.Add(this.txtOProxyUser);
        this.grpOnlineProxy.Controls.Add(this.label13);
        this.grpOnlineProxy.Controls.Add(this.txtOProxyServer);
        resources.ApplyResources(this.grpOnlineProxy, "grpOnlineProxy");
        this.grpOnlineProxy.Name   = "grpOnlineProxy";
        this.grpOnlineProxy.TabStop = false;
        //
        // checkboxUseSystemProxySettings
        //
        resources.ApplyResources(this.checkboxUseSystemProxySettings, "checkboxUseSystemProxySettings");
        this.checkboxUseSystemProxySettings.Name     = "checkboxUseSystemProxySettings";
        this.checkboxUseSystemProxySettings.UseVisualStyleBackColor = true;
        this.checkboxUseSystemProxySettings.CheckedChanged += new System.EventHandler(this.checkboxUseSystemProxySettings_CheckedChanged);
        //
        // label9
        //
        resources.ApplyResources(this.label9, "label9");
        this.label9.Name        = "label9";
        //
        // cbnOProxyType
        //
        this.cbnOProxyType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbnOProxyType.FormattingEnabled = true;
        resources.ApplyResources(this.cbnOProxyType, "cbnOProxyType");
        this.cbnOProxyType.Name            = "cbnOProxyType";
        //
        // label10
        //
        resources.ApplyResources(this.label10, "label10");
        this.label10.Name        = "label10";
        //
        // label11
        //
        resources.ApplyResources(this.label11, "label11");
        this.label11.Name        = "label11";
        //
        // label13
        //
        resources.ApplyResources(this.label13, "label13");
        this.label13.Name        = "label13";
        //
        // lblOnline
        //
        resources.ApplyResources(this.lblOnline, "lblOnline");
        this.lblOnline.Name        = "lblOnline";
        //
        // btnTest
        //
        this.btnTest.CausesValidation = false;
        resources.ApplyResources(this.btnTest, "btnTest");
        this.btnTest.Name              = "btnTest";
        this.btnTest.UseVisualStyleBackColor = true;
        //
        // ConnectionDetailsView
        //
        this.AcceptButton            = this.btnOK;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode           = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton            = this.btnCancel;
        this.Controls.Add(this.btnTest);
        this.Controls.Add(this.lblOnline);
        this.Controls.Add(this.txtOnlineServer);
        this.Controls.Add(this.grpOnlineProxy);
        this.Controls.Add(this.btnOK);
        this.Controls.Add(this.btnCancel);
        this.FormBorderStyle       = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.KeyPreview            = true;
        this.MaximizeBox           = false;
        this.MinimizeBox           = false;
        this.Name                      = "ConnectionDetailsView";
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
        this.grpOnlineProxy.ResumeLayout(false);
        this.grpOnlineProxy.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
