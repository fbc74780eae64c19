/*
 * Edits the Language of an ILanguageSettings object with one radio button per Language value, each
 * holding its value in Tag. The settings object is kept by reference. Setting it copies its
 * language into the buttons, and reading it writes the checked button back into it, so the object
 * is updated only when Settings or GetValue is read. GetValue and SetValue give the same access
 * without the type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.UI;

namespace RennoTra.Forms
{
    /// <summary>
    /// Выбор языка заголовков (настройки ILanguageSettings): по переключателю на каждое значение Language.
    /// </summary>
    public class LanguageControl : UserControl, ISettingsControl<ILanguageSettings>
    {
        private const string CAPTION = "Язык заголовков";
        private readonly GroupBox _group = new GroupBox { Dock = DockStyle.Fill, Text = CAPTION };
        private readonly RadioButton[] _buttons;
        private ILanguageSettings _settings;

        public LanguageControl()
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            // Button captions are the enum descriptions, in the order GetEnumItems returns them.
            _buttons = EnumExtensions.GetEnumItems<Language>()
                .Select(v => new RadioButton { Text = v.Descr, Tag = v.Val, AutoSize = true })
                .ToArray();
            // The first button starts checked so that Language always finds a checked button.
            // Radio buttons in one panel then keep the choice to a single button.
            _buttons.First().Checked = true;
            panel.Controls.AddRange(_buttons);
            _group.Controls.Add(panel);
            Controls.Add(_group);
            Size = new Size(300, 100);
        }

        /// <summary>
        /// Показывать подпись "Язык заголовков".
        /// </summary>
        [DefaultValue(true)]
        public bool WithCaption
        {
            get => _group.Text.Is();
            set => _group.Text = value ? CAPTION : string.Empty;
        }

        public Language Language
        {
            get => (Language)_buttons.First(v => v.Checked).Tag;
            // A value with no matching button makes First throw InvalidOperationException.
            set => _buttons.First(v => (Language)v.Tag == value).Checked = true;
        }

        /// <summary>
        /// При чтении выбранный язык записывается в настройки.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ILanguageSettings Settings
        {
            get
            {
                // With no settings object the getter returns null, and the choice stays only in
                // the buttons.
                if (_settings != null)
                    _settings.Language = Language;
                return _settings;
            }
            set
            {
                _settings = value;
                // A null object or a null Language leaves the current button as it is, while the
                // object itself is still stored.
                if (value?.Language != null)
                    Language = value.Language.Value;
            }
        }

        public object GetValue() => Settings;

        /// <summary>
        /// Any object that is not ILanguageSettings is stored as null.
        /// </summary>
        public void SetValue(object value) => Settings = value as ILanguageSettings;
    }
}
