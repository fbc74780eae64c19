/*
 * Builds a form footer: the help link fills the stretched left column, and OK and Cancel sit in
 * auto-sized columns on the right. OK runs the OnOk handlers in subscription order and stops at
 * the first false. The hosting form is closed only when every handler passes or none is
 * subscribed. Closing sets DialogResult on a modal form, which ends ShowDialog, and calls Close on
 * a modeless one.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Forms;

namespace RennoTra.UI.Controls
{
    /// <summary>
    /// Нижняя панель формы: ссылка на справку, кнопки OK и Отмена.
    /// OK закрывает форму, если все обработчики OnOk вернули true (модальная форма получает DialogResult.OK).
    /// </summary>
    public class OkCancelHelp : UserControl
    {
        private readonly LinkLabel _llHelp = new LinkLabel { Text = "Справка", AutoSize = true, Anchor = AnchorStyles.Left };
        private readonly Button _btnOk = new Button { Text = "OK", Size = new Size(100, 30), Anchor = AnchorStyles.Right, UseVisualStyleBackColor = true };
        private readonly Button _btnCancel = new Button { Text = "Отмена", Size = new Size(100, 30), Anchor = AnchorStyles.Right, UseVisualStyleBackColor = true };

        /// <summary>
        /// Проверка и применение настроек по кнопке OK; false оставляет форму открытой.
        /// </summary>
        public event Func<bool> OnOk;

        public OkCancelHelp()
        {
            SuspendLayout();
            var table = new TableLayoutPanel { ColumnCount = 3, RowCount = 1, Dock = DockStyle.Fill };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            table.Controls.Add(_llHelp, 0, 0);
            table.Controls.Add(_btnOk, 1, 0);
            table.Controls.Add(_btnCancel, 2, 0);
            Controls.Add(table);
            Size = new Size(444, 46);
            ResumeLayout(false);

            _btnOk.Click += (s, e) => Ok();
            _btnCancel.Click += (s, e) => Close(System.Windows.Forms.DialogResult.Cancel);
            _llHelp.LinkClicked += (s, e) => ShowHelp();
        }

        [DefaultValue(true)]
        public bool LinkVisible { get => _llHelp.Visible; set => _llHelp.Visible = value; }

        [DefaultValue(true)]
        public bool OkEnabled { get => _btnOk.Enabled; set => _btnOk.Enabled = value; }

        private void Ok()
        {
            // GetInvocationList is needed because invoking a multicast Func<bool> directly returns
            // only the last handler's result. With no subscribers, the empty sequence makes All
            // return true, so OK closes the form.
            var handlers = OnOk?.GetInvocationList().Cast<Func<bool>>() ?? Enumerable.Empty<Func<bool>>();
            // All short-circuits, so handlers after the first false are not run.
            if (handlers.All(handler => handler()))
                Close(System.Windows.Forms.DialogResult.OK);
        }

        private void Close(System.Windows.Forms.DialogResult result)
        {
            // FindForm gives null while the control is not on a form, and both that case and a
            // disposed form do nothing.
            var form = FindForm();
            if (form == null || form.IsDisposed)
                return;
            // For a modal dialog, setting DialogResult ends ShowDialog with that result; a
            // modeless form is simply closed.
            if (form.Modal)
                form.DialogResult = result;
            else
                form.Close();
        }

        private void ShowHelp()
        {
            // The as-cast gives null for a form that is not a BaseForm, and the link is started
            // only when Is() accepts it.
            var link = (FindForm() as BaseForm)?.HelpLink;
            if (link.Is())
                Process.Start(link);
        }
    }
}
