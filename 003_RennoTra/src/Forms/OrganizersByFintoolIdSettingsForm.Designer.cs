using RennoTra.UI.Controls;
using System.ComponentModel;
using System.Windows.Forms;

namespace RennoTra.Forms
{
    partial class OrganizersByFintoolIdSettingsForm
    {
        private IContainer components = null;

        private OkCancelHelp okCancelHelp1;
        private TabPage tabPageRoles;
        private TabPage tabPageCodes;
        private ObjectRefEdit objectRefEdit1;
        private TabControl tabControl1;
        private GroupBox gbCoverage;
        private RadioButton rbAny;
        private RadioButton rbNominal;
        private RadioButton rbFull;
        private RadioButton rbAll;
        private LinkLabel llRolesDictionary;
        private FilteredTree filteredTree1;
        private TabPage tabPageSettings;
        private TabPage tabPageFields;
        private GroupBox gbTypeInstruments;
        private RadioButton rbDfa;
        private RadioButton rbGlobal;
        private ColumnsControl columnsTreeControl1;
        private TabPage tabPageOutput;
        private OutputRefEdit outputRefEdit1;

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
            okCancelHelp1 = new OkCancelHelp();
            tabPageRoles = new TabPage();
            filteredTree1 = new FilteredTree();
            llRolesDictionary = new LinkLabel();
            tabPageCodes = new TabPage();
            objectRefEdit1 = new ObjectRefEdit();
            tabControl1 = new TabControl();
            tabPageSettings = new TabPage();
            gbTypeInstruments = new GroupBox();
            rbDfa = new RadioButton();
            rbGlobal = new RadioButton();
            gbCoverage = new GroupBox();
            rbAny = new RadioButton();
            rbNominal = new RadioButton();
            rbFull = new RadioButton();
            rbAll = new RadioButton();
            tabPageFields = new TabPage();
            columnsTreeControl1 = new ColumnsControl();
            tabPageOutput = new TabPage();
            outputRefEdit1 = new OutputRefEdit();
            tabPageRoles.SuspendLayout();
            tabPageCodes.SuspendLayout();
            tabControl1.SuspendLayout();
            tabPageSettings.SuspendLayout();
            gbTypeInstruments.SuspendLayout();
            gbCoverage.SuspendLayout();
            tabPageFields.SuspendLayout();
            tabPageOutput.SuspendLayout();
            SuspendLayout();
            // 
            // okCancelHelp1
            // 
            okCancelHelp1.Dock = DockStyle.Bottom;
            okCancelHelp1.Location = new System.Drawing.Point(7, 604);
            okCancelHelp1.Margin = new Padding(1);
            okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            okCancelHelp1.Name = "okCancelHelp1";
            okCancelHelp1.Size = new System.Drawing.Size(725, 46);
            okCancelHelp1.TabIndex = 13;
            // 
            // tabPageRoles
            // 
            tabPageRoles.Controls.Add(filteredTree1);
            tabPageRoles.Controls.Add(llRolesDictionary);
            tabPageRoles.Location = new System.Drawing.Point(4, 25);
            tabPageRoles.Margin = new Padding(3, 2, 3, 2);
            tabPageRoles.Name = "tabPageRoles";
            tabPageRoles.Padding = new Padding(3, 2, 3, 2);
            tabPageRoles.Size = new System.Drawing.Size(717, 569);
            tabPageRoles.TabIndex = 1;
            tabPageRoles.Text = "Роли";
            tabPageRoles.UseVisualStyleBackColor = true;
            // 
            // filteredTree1
            // 
            filteredTree1.Dock = DockStyle.Fill;
            filteredTree1.Location = new System.Drawing.Point(3, 2);
            filteredTree1.Margin = new Padding(1);
            filteredTree1.Name = "filteredTree1";
            filteredTree1.Size = new System.Drawing.Size(711, 549);
            filteredTree1.TabIndex = 2;
            // 
            // llRolesDictionary
            // 
            llRolesDictionary.AutoSize = true;
            llRolesDictionary.Dock = DockStyle.Bottom;
            llRolesDictionary.Location = new System.Drawing.Point(3, 551);
            llRolesDictionary.Name = "llRolesDictionary";
            llRolesDictionary.Size = new System.Drawing.Size(130, 16);
            llRolesDictionary.TabIndex = 1;
            llRolesDictionary.TabStop = true;
            llRolesDictionary.Text = "Справочник ролей";
            // 
            // tabPageCodes
            // 
            tabPageCodes.Controls.Add(objectRefEdit1);
            tabPageCodes.Location = new System.Drawing.Point(4, 25);
            tabPageCodes.Margin = new Padding(3, 2, 3, 2);
            tabPageCodes.Name = "tabPageCodes";
            tabPageCodes.Padding = new Padding(3, 2, 3, 2);
            tabPageCodes.Size = new System.Drawing.Size(717, 569);
            tabPageCodes.TabIndex = 0;
            tabPageCodes.Text = "Инструменты";
            tabPageCodes.UseVisualStyleBackColor = true;
            // 
            // objectRefEdit1
            // 
            objectRefEdit1.Dock = DockStyle.Fill;
            objectRefEdit1.Location = new System.Drawing.Point(3, 2);
            objectRefEdit1.Margin = new Padding(5, 5, 5, 5);
            objectRefEdit1.Name = "objectRefEdit1";
            objectRefEdit1.Size = new System.Drawing.Size(711, 565);
            objectRefEdit1.TabIndex = 0;
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPageSettings);
            tabControl1.Controls.Add(tabPageCodes);
            tabControl1.Controls.Add(tabPageRoles);
            tabControl1.Controls.Add(tabPageFields);
            tabControl1.Controls.Add(tabPageOutput);
            tabControl1.Dock = DockStyle.Fill;
            tabControl1.Location = new System.Drawing.Point(7, 6);
            tabControl1.Margin = new Padding(3, 2, 3, 2);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(725, 598);
            tabControl1.TabIndex = 14;
            // 
            // tabPageSettings
            // 
            tabPageSettings.Controls.Add(gbTypeInstruments);
            tabPageSettings.Controls.Add(gbCoverage);
            tabPageSettings.Location = new System.Drawing.Point(4, 25);
            tabPageSettings.Name = "tabPageSettings";
            tabPageSettings.Size = new System.Drawing.Size(717, 569);
            tabPageSettings.TabIndex = 2;
            tabPageSettings.Text = "Параметры";
            tabPageSettings.UseVisualStyleBackColor = true;
            // 
            // gbTypeInstruments
            // 
            gbTypeInstruments.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            gbTypeInstruments.Controls.Add(rbDfa);
            gbTypeInstruments.Controls.Add(rbGlobal);
            gbTypeInstruments.Location = new System.Drawing.Point(3, 139);
            gbTypeInstruments.Name = "gbTypeInstruments";
            gbTypeInstruments.Size = new System.Drawing.Size(711, 83);
            gbTypeInstruments.TabIndex = 16;
            gbTypeInstruments.TabStop = false;
            gbTypeInstruments.Text = "Используемые инструменты";
            // 
            // rbDfa
            // 
            rbDfa.AutoCheck = false;
            rbDfa.AutoSize = true;
            rbDfa.Location = new System.Drawing.Point(25, 48);
            rbDfa.Name = "rbDfa";
            rbDfa.Size = new System.Drawing.Size(57, 20);
            rbDfa.TabIndex = 1;
            rbDfa.Text = "ЦФА";
            rbDfa.UseVisualStyleBackColor = true;
            // 
            // rbGlobal
            // 
            rbGlobal.AutoCheck = false;
            rbGlobal.AutoSize = true;
            rbGlobal.Checked = true;
            rbGlobal.Location = new System.Drawing.Point(25, 21);
            rbGlobal.Name = "rbGlobal";
            rbGlobal.Size = new System.Drawing.Size(197, 20);
            rbGlobal.TabIndex = 0;
            rbGlobal.TabStop = true;
            rbGlobal.Text = "Глобальные инструменты";
            rbGlobal.UseVisualStyleBackColor = true;
            // 
            // gbCoverage
            // 
            gbCoverage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            gbCoverage.Controls.Add(rbAny);
            gbCoverage.Controls.Add(rbNominal);
            gbCoverage.Controls.Add(rbFull);
            gbCoverage.Controls.Add(rbAll);
            gbCoverage.Location = new System.Drawing.Point(3, 2);
            gbCoverage.Margin = new Padding(3, 2, 3, 2);
            gbCoverage.Name = "gbCoverage";
            gbCoverage.Padding = new Padding(3, 2, 3, 2);
            gbCoverage.Size = new System.Drawing.Size(711, 132);
            gbCoverage.TabIndex = 15;
            gbCoverage.TabStop = false;
            gbCoverage.Text = "Полнота покрытия";
            // 
            // rbAny
            // 
            rbAny.AutoSize = true;
            rbAny.Location = new System.Drawing.Point(25, 100);
            rbAny.Margin = new Padding(3, 2, 3, 2);
            rbAny.Name = "rbAny";
            rbAny.Size = new System.Drawing.Size(137, 20);
            rbAny.TabIndex = 3;
            rbAny.TabStop = true;
            rbAny.Text = "Любое покрытие";
            rbAny.UseVisualStyleBackColor = true;
            // 
            // rbNominal
            // 
            rbNominal.AutoSize = true;
            rbNominal.Location = new System.Drawing.Point(25, 76);
            rbNominal.Margin = new Padding(3, 2, 3, 2);
            rbNominal.Name = "rbNominal";
            rbNominal.Size = new System.Drawing.Size(161, 20);
            rbNominal.TabIndex = 2;
            rbNominal.TabStop = true;
            rbNominal.Text = "Покрытие номинала";
            rbNominal.UseVisualStyleBackColor = true;
            // 
            // rbFull
            // 
            rbFull.AutoSize = true;
            rbFull.Location = new System.Drawing.Point(25, 52);
            rbFull.Margin = new Padding(3, 2, 3, 2);
            rbFull.Name = "rbFull";
            rbFull.Size = new System.Drawing.Size(144, 20);
            rbFull.TabIndex = 1;
            rbFull.TabStop = true;
            rbFull.Text = "Полное покрытие";
            rbFull.UseVisualStyleBackColor = true;
            // 
            // rbAll
            // 
            rbAll.AutoSize = true;
            rbAll.Checked = true;
            rbAll.Location = new System.Drawing.Point(25, 28);
            rbAll.Margin = new Padding(3, 2, 3, 2);
            rbAll.Name = "rbAll";
            rbAll.Size = new System.Drawing.Size(52, 20);
            rbAll.TabIndex = 0;
            rbAll.TabStop = true;
            rbAll.Text = "Все";
            rbAll.UseVisualStyleBackColor = true;
            // 
            // tabPageFields
            // 
            tabPageFields.Controls.Add(columnsTreeControl1);
            tabPageFields.Location = new System.Drawing.Point(4, 25);
            tabPageFields.Name = "tabPageFields";
            tabPageFields.Size = new System.Drawing.Size(717, 569);
            tabPageFields.TabIndex = 3;
            tabPageFields.Text = "Поля";
            tabPageFields.UseVisualStyleBackColor = true;
            // 
            // columnsTreeControl1
            // 
            columnsTreeControl1.CodesSource = InputSource.UI;
            columnsTreeControl1.ColsetsVisible = true;
            columnsTreeControl1.DisplayMember = Models.HeaderTypes.Description;
            columnsTreeControl1.Dock = DockStyle.Fill;
            columnsTreeControl1.HeaderButtonsVisible = true;
            columnsTreeControl1.HeaderCase = Models.HeaderCaseEnum.Default;
            columnsTreeControl1.Location = new System.Drawing.Point(0, 0);
            columnsTreeControl1.Margin = new Padding(4, 4, 4, 4);
            columnsTreeControl1.Name = "columnsTreeControl1";
            columnsTreeControl1.Size = new System.Drawing.Size(717, 569);
            columnsTreeControl1.TabIndex = 0;
            columnsTreeControl1.UseTips = true;
            // 
            // tabPageOutput
            // 
            tabPageOutput.Controls.Add(outputRefEdit1);
            tabPageOutput.Location = new System.Drawing.Point(4, 25);
            tabPageOutput.Name = "tabPageOutput";
            tabPageOutput.Size = new System.Drawing.Size(717, 569);
            tabPageOutput.TabIndex = 4;
            tabPageOutput.Text = "Вывод";
            tabPageOutput.UseVisualStyleBackColor = true;
            // 
            // outputRefEdit1
            // 
            outputRefEdit1.Dock = DockStyle.Fill;
            outputRefEdit1.Location = new System.Drawing.Point(0, 0);
            outputRefEdit1.Margin = new Padding(5, 5, 5, 5);
            outputRefEdit1.Name = "outputRefEdit1";
            outputRefEdit1.Size = new System.Drawing.Size(717, 569);
            outputRefEdit1.TabIndex = 0;
            // 
            // OrganizersByFintoolIdSettingsForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(739, 656);
            Controls.Add(tabControl1);
            Controls.Add(okCancelHelp1);
            Margin = new Padding(4, 4, 4, 4);
            MaximizeBox = false;
            MaximumSize = new System.Drawing.Size(1591, 1089);
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(551, 573);
            Name = "OrganizersByFintoolIdSettingsForm";
            Padding = new Padding(7, 6, 7, 6);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Организации по инструментам";
            tabPageRoles.ResumeLayout(false);
            tabPageRoles.PerformLayout();
            tabPageCodes.ResumeLayout(false);
            tabControl1.ResumeLayout(false);
            tabPageSettings.ResumeLayout(false);
            gbTypeInstruments.ResumeLayout(false);
            gbTypeInstruments.PerformLayout();
            gbCoverage.ResumeLayout(false);
            gbCoverage.PerformLayout();
            tabPageFields.ResumeLayout(false);
            tabPageOutput.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
