/*
 * Asks whether a long operation should go on. Captions are set as properties before ShowDialog,
 * which applies them with defaults for nulls and returns the form's result converted to
 * UI.DialogResult. The continue button gives OK and the stop button gives Abort. The link sets
 * DontAskAnymore and then closes with OK, so callers get OK both ways and tell the two apart by
 * that flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoTra.Forms
{
    /// <summary>
    /// Вопрос о продолжении долгой операции: "Продолжить" (OK), "Прервать" (Abort) и ссылка
    /// "Не спрашивать в этот раз" (продолжить, DontAskAnymore = true; пустая подпись скрывает ссылку).
    /// </summary>
    public class ProgressInterruptMsgBox : BaseForm, IProgressInterruptMsgBox
    {
        private readonly Label _lblMessage = new Label { Dock = DockStyle.Fill, Padding = new Padding(8) };
        private readonly LinkLabel _llDontAsk = new LinkLabel { Dock = DockStyle.Bottom, Padding = new Padding(8, 0, 0, 0) };
        private readonly Button _btnContinue = new Button { DialogResult = DialogResult.OK, AutoSize = true };
        private readonly Button _btnStop = new Button { DialogResult = DialogResult.Abort, AutoSize = true };

        public ProgressInterruptMsgBox()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // A right-to-left flow puts the stop button, added first, at the right edge, with
            // continue to its left.
            buttons.Controls.AddRange(new Control[] { _btnStop, _btnContinue });
            Controls.Add(_lblMessage);
            Controls.Add(_llDontAsk);
            Controls.Add(buttons);
            ClientSize = new Size(420, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Enter presses continue.
            AcceptButton = _btnContinue;
            _llDontAsk.LinkClicked += (s, e) =>
            {
                // Nothing in this class sets DontAskAnymore back to false, so a reused instance
                // keeps it true.
                DontAskAnymore = true;
                DialogResult = DialogResult.OK;
            };
        }

        public bool IsModal => true;

        public string TextMessage { get => _lblMessage.Text; set => _lblMessage.Text = value; }

        public string Title { get => Text; set => Text = value; }

        public bool DontAskAnymore { get; set; }

        public string DontAskAnymoreCaption { get; set; }

        public string BtnContinueCaption { get; set; }

        public string BtnStopCaption { get; set; }

        public UI.DialogResult ShowDialog(int? hwnd = null)
        {
            _btnContinue.Text = BtnContinueCaption ?? "Продолжить";
            _btnStop.Text = BtnStopCaption ?? "Прервать";
            _llDontAsk.Text = DontAskAnymoreCaption ?? "Не спрашивать в этот раз";
            // Null captions get the defaults, so only a caption the caller sets to empty can hide
            // the link.
            _llDontAsk.Visible = _llDontAsk.Text.Is();
            // In test mode nothing is shown and the answer is continue.
            if (TestMode)
                return UI.DialogResult.OK;
            var owner = UI.MessageBox.GetOwner(hwnd);
            // The WinForms result is converted by its number; for example, OK (1) becomes the
            // UI.DialogResult value 1.
            return (UI.DialogResult)(int)(owner == null ? base.ShowDialog() : base.ShowDialog(owner));
        }
    }
}
