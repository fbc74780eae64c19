namespace RennoTra.UI.Controls
{
  partial class AccordionControl
  {
    /// <summary> 
    /// Обязательная переменная конструктора.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Освободить все используемые ресурсы.
    /// </summary>
    /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
    protected override void Dispose(bool disposing)
    {
      if(disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Код, автоматически созданный конструктором компонентов

    /// <summary> 
    /// Требуемый метод для поддержки конструктора — не изменяйте 
    /// содержимое этого метода с помощью редактора кода.
    /// </summary>
    private void InitializeComponent()
    {
            this.mainGB = new System.Windows.Forms.GroupBox();
            this.ArrowPB = new System.Windows.Forms.PictureBox();
            this.mainGB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ArrowPB)).BeginInit();
            this.SuspendLayout();
            // 
            // mainGB
            // 
            this.mainGB.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mainGB.Controls.Add(this.ArrowPB);
            this.mainGB.Location = new System.Drawing.Point(0, 0);
            this.mainGB.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.mainGB.Name = "mainGB";
            this.mainGB.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.mainGB.Size = new System.Drawing.Size(362, 144);
            this.mainGB.TabIndex = 13;
            this.mainGB.TabStop = false;
            this.mainGB.Text = "Дополнительные настройки полей:";
            // 
            // ArrowPB
            // 
            this.ArrowPB.BackgroundImage = global::RennoTra.UI.RS.ExpandArrow;
            this.ArrowPB.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ArrowPB.Image = global::RennoTra.UI.RS.ExpandArrow;
            this.ArrowPB.Location = new System.Drawing.Point(319, 0);
            this.ArrowPB.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.ArrowPB.Name = "ArrowPB";
            this.ArrowPB.Size = new System.Drawing.Size(17, 19);
            this.ArrowPB.TabIndex = 14;
            this.ArrowPB.TabStop = false;
            // 
            // AccordionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainGB);
            this.Name = "AccordionControl";
            this.Size = new System.Drawing.Size(365, 154);
            this.mainGB.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ArrowPB)).EndInit();
            this.ResumeLayout(false);
    }
    #endregion

    private System.Windows.Forms.GroupBox mainGB;
    private System.Windows.Forms.PictureBox ArrowPB;
  }
}
