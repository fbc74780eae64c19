/*
 * Shows one radio button per SessionType value in a single non-wrapping row and raises
 * SessionChanged each time the selected session changes. Each button's Tag holds its enum value,
 * and SelectedSession and SetSession both read it back. The first button starts checked, so
 * SelectedSession has a checked button to read from the start.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Models;

namespace RennoTra.UI.Controls
{
    /// <summary>
    /// Выбор торговой сессии Московской биржи: по переключателю на каждое значение SessionType.
    /// </summary>
    public class MoexSessions : UserControl
    {
        private readonly RadioButton[] _buttons;

        public event Action SessionChanged;

        public MoexSessions()
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.LeftToRight, WrapContents = false };
            _buttons = EnumExtensions.GetEnumItems<SessionType>()
                .Select(v => new RadioButton { Text = v.Descr, Tag = v.Val, AutoSize = true })
                .ToArray();
            // Checked before the handlers are attached, so the initial selection raises no
            // SessionChanged.
            _buttons.First().Checked = true;
            // Событие - только у включенного переключателя, один раз на смену сессии.
            _buttons.ForEach(v => v.CheckedChanged += (s, e) => { if (v.Checked) SessionChanged?.Invoke(); });
            panel.Controls.AddRange(_buttons);
            Controls.Add(panel);
            Size = new Size(584, 34);
        }

        public SessionType SelectedSession => (SessionType)_buttons.First(v => v.Checked).Tag;

        /// <summary>
        /// First throws if no button carries the value. Checking a button unchecks the checked one
        /// in the same panel, so SessionChanged fires once, from the newly checked button, and not
        /// at all if that session was already selected.
        /// </summary>
        public void SetSession(SessionType session) => _buttons.First(v => (SessionType)v.Tag == session).Checked = true;
    }
}
