/*
 * Builds a tabbed editor for any ICommandSettings object by reflection and checks it before
 * passing it on. InitForm stores the settings and worksheet. CreateTabs then lays out a general
 * tab of caption/editor rows, a tab for each ControlTab and codes property, and a factory tab for
 * each listed interface the settings implement, recording every editor in _valueControls. Pressing
 * OK runs TryValidateSettings, which walks _valueControls in order, writes plain values back, and
 * checks required values, allowed lists and resolved validators before calling ValidateSettings.
 * Only when all of these pass is the form hidden and OnSuccess called with the settings.
 */
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using RennoTra.UI.Controls;
using RennoTra.UI.Controls.RefEdit;
using RennoTra.UI.MethodExecutionConfigForm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace RennoTra.Forms
{
    /// <summary>
    /// The delegate properties below are the caller's hooks; the shown code reads them only while
    /// tabs are built or when OK is pressed.
    /// </summary>
    public class UniversalNonmodalForm : BaseNonmodalForm, IUniversalNonmodalForm
    {
        /// <summary>
        /// Background that a highlighted label returns to before each check. It is static, so the
        /// first form to set it fixes the colour for every later instance; it comes from the first
        /// general-tab panel or, if there is none, from the tab control.
        /// </summary>
        private static Color? _defaultVPanelColor;
        /// <summary>
        /// The settings object being edited; CheckSettings writes plain values and newly validated
        /// values into it.
        /// </summary>
        private ICommandSettings _commandSettings;
        /// <summary>
        /// Handed to every editor that implements IWorksheet as the tabs are built.
        /// </summary>
        private object _worksheet;
        /// <summary>
        /// Validation walks this list in insertion order and stops at the first failure: date range
        /// editor, then general settings, then ControlTab and codes properties, then factory tabs. For
        /// property controls labelControl stays null. For settings tabs it holds the TabPage, which
        /// is the part that gets highlighted.
        /// </summary>
        readonly List<(IValueControl valueControl, Type validator, Control labelControl, PropertyInfo propertyInfo, RequiredAttribute required)> _valueControls = new List<(IValueControl valueControl, Type validator, Control labelControl, PropertyInfo propertyInfo, RequiredAttribute required)>();

        /// <summary>
        /// Called after a successful check with the settings and the base form's Worksheet; if it
        /// is unset, OK shows an error instead.
        /// </summary>
        public Action<ICommandSettings, object> OnSuccess { get; set; }

        /// <summary>
        /// FieldsCommand and FieldsType are passed to the column editor on an IFullHeader tab, so
        /// both must be set before InitForm, because the column list starts loading when that tab
        /// is created.
        /// </summary>
        public Action FieldsCommand { get; set; }

        public Type FieldsType { get; set; }
        public Action<Type> RunCommand { get; set; }
        /// <summary>
        /// CheckSettings calls this every time the editors pass, so it must be assigned before OK
        /// is pressed. Its third item names the culprit: a PropertyInfo or a tab Type.
        /// </summary>
        public Func<ICommandSettings, (bool Valid, string ErrorMessage, object Object)> ValidateSettings { get; set; }

        public UniversalNonmodalForm(IEfirContainer requirements) : base(requirements)
        {
            // OK is routed to TryValidateSettings, and its bool result goes back to the OK bar.
            InitializeComponent();
            okCancelHelp1.OnOk += TryValidateSettings;
        }

        /// <summary>
        /// Settings and worksheet are stored first because CreateTabs and every editor it builds
        /// read them; the form is shown only after all tabs exist.
        /// </summary>
        public void InitForm(ICommandSettings settings, object worksheet)
        {
            _commandSettings = settings;
            _worksheet = worksheet;
            CreateTabs();
            ShowForm(worksheet);
        }

        private bool TryValidateSettings()
        {
            try
            {
                // Validate commits the focused editor's pending input before any value is read
                // from the editors.
                this.Validate();
                if (!CheckSettings())
                {
                    return false;
                }
                if (OnSuccess == null)
                {
                    ShowError("Действие сохранения не задано. Обратитесь к разработчику.");
                    return false;
                }
                // The form is hidden before OnSuccess runs; if OnSuccess or any check throws, the
                // catch shows the form again and reports the full exception message.
                Hide();
                OnSuccess(
                    _commandSettings,
                    Worksheet);
                return true;
            }
            catch (Exception ex)
            {
                Show();
                ShowError("При сохранении настроек произошла ошибка:\r\n\r\n" + ex.FullMessage());
                return false;
            }
        }

        /// <summary>
        /// Stops at the first failing editor, selects its tab, warns, and may highlight and focus
        /// it; ValidateSettings runs only when every editor has passed.
        /// </summary>
        private bool CheckSettings()
        {
            string GetPropertyDescr(PropertyInfo pi) => pi?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? pi?.Name;
            // Finds TryValidate(T, out string) on the ISettingValidator<T> that the validator
            // implements; a validator without that interface throws here, which
            // TryValidateSettings reports as an error.
            MethodInfo GetValidationMethod(ISettingValidator validator)
            {
                var interfaceType = validator.GetType()
                    .GetInterfaces().FirstOrDefault(@is => @is.IsGenericType && @is.GetGenericTypeDefinition() == typeof(ISettingValidator<>));
                var typeGenericArgument = interfaceType.GetGenericArguments()[0];
                return interfaceType.GetMethod("TryValidate", new Type[] { typeGenericArgument, typeof(string).MakeByRefType() });
            }
            // A validator type that the container cannot resolve only raises a warning, and the
            // setting is then checked as if it had no validator.
            ISettingValidator resolved(Type t, Control c)
            {
                if (EfirContainer.Resolve(t) is ISettingValidator r)
                {
                    return r;
                }
                ShowWarning("Валидатор типа " + t.Name + " для настройки " + c.Name + " не найден");
                return null;
            }
            // Only setting tabs pass a label, so only they turn pink. An address error selects the
            // tab but neither highlights nor focuses anything.
            void Select(Control control, Control label, string errMessage, bool setColorAndFocus)
            {
                var tab = control.GetParentTab();
                if (tab != null)
                {
                    tabControl1.SelectTab(tab);
                }
                if (label != null && setColorAndFocus)
                {
                    label.BackColor = Color.LightPink;
                }
                if (errMessage != null)
                {
                    ShowWarning(errMessage);
                }
                if (setColorAndFocus)
                {
                    control.Focus();
                }
            }
            foreach ((IValueControl valueControl, Type validator, Control labelControl, PropertyInfo propertyInfo, RequiredAttribute required) in _valueControls)
            {
                // Clears any highlight left by an earlier failed check.
                if (labelControl != null)
                    labelControl.BackColor = _defaultVPanelColor.Value;
                // A setting tab has no property, so its caption comes from the text of the tab's
                // control, or from the tab's own caption when that text is empty. The date range
                // editor has neither, so its errors carry no prefix.
                var propertyDescr = GetPropertyDescr(propertyInfo) ?? labelControl?.Controls[0].Text;
                var labelText = propertyDescr == string.Empty ? labelControl?.Text : propertyDescr;
                var errPrefix = labelText == null ? default : $"Некорректное значение в настройке \"{labelText}\".";
                // The validator is named by ControlValidatorAttribute, or is IDateFromToValidator
                // for the date range; it is resolved again on every check.
                var sv = validator == default(Type) ? null : resolved(validator, labelControl);
                switch (valueControl)
                {
                    // An editor that carries its own address check runs it before anything else,
                    // and it supplies a validator when none was named.
                    case IControlWithValidator addr:
                        if (!addr.IsAddressCorrect())
                        {
                            Select(valueControl as Control, labelControl, $"В настроке \"{labelText}\" указан некорректный диапазон.", setColorAndFocus: false);
                            return false;
                        }
                        sv = sv ?? addr.Validator;
                        break;
                }
                var valIsRequerd = required != null;
                var newValue = valueControl.GetControlValue();
                // A plain setting takes its editor's value; an editor that a form took off for its own (the report type of
                // MsfoReportSettingsForm) was not the one chosen from.
                if (propertyInfo?.PropertyType.IsPlainValue() == true && ((Control)valueControl).Parent != null)
                    propertyInfo.SetValue(_commandSettings, newValue);
                // A required value that is empty fails at once, whatever the validator. The
                // message joins the label prefix with RequiredAttribute.ErrorMessage or a default
                // text.
                var valIsEmpty = newValue.IsValueEmpty();
                if (valIsRequerd && valIsEmpty)
                {
                    errPrefix = new[] { errPrefix, required.ErrorMessage ?? "Значение не задано." }.Join(" ");
                    Select(valueControl as Control, labelControl, errPrefix, true);
                    return false;
                }
                // With no validator, only a required list editor is checked: a non-empty value
                // must match, as text, one of its initializer's item values. Example: with item
                // values A and B, the value C fails and the warning lists A and B.
                if (sv == null)
                {
                    switch (valueControl)
                    {
                        case IControlWithInitializer icon:
                            if (!(icon.Initializer is IValueTextInitializer vtInit))
                            {
                                continue;
                            }
                            var availableValues = vtInit.Items.Select(v => v.Value).ToHashSetInvariant();
                            if (!valIsRequerd)
                            {
                                continue;
                            }

                            if (valIsEmpty || availableValues.Contains(newValue.ToString()))
                            {
                                continue;
                            }

                            var newErr = "Список доступных значений: " + availableValues.ToCommaDelimitedText() + ".";
                            errPrefix = errPrefix.Is() ? errPrefix + " " + newErr : newErr;
                            Select(valueControl as Control, labelControl, errPrefix, true);
                            return false;
                    }
                    continue;
                }
                // By the first parameter of TryValidate, the validator receives either the whole
                // settings or the editor's value; the second array slot receives its out message.
                MethodInfo method = GetValidationMethod(sv);
                var validateParam = typeof(ICommandSettings).IsAssignableFrom(method.GetParameters().First().ParameterType) ? (object)_commandSettings : newValue; // kostyl!!
                var array = new object[] { validateParam, null };
                if ((bool)method.Invoke(sv, array))
                {
                    // After a pass, a property is filled from the editor only while it is still
                    // null, so an object already on the settings is kept.
                    if (propertyInfo != null && propertyInfo.GetValue(_commandSettings) == null)
                    {
                        propertyInfo.SetValue(_commandSettings, newValue);
                    }
                }
                else
                {
                    // The validator's out message follows the label prefix, or stands alone when
                    // there is no prefix.
                    errPrefix = errPrefix.Is() ? $"{errPrefix} {array[1]}" : (string)array[1];
                    Select(valueControl as Control, labelControl, errPrefix, true);
                    return false;
                }
            }
            // Reached only when every editor has passed its own checks.
            var (valid, message, @object) = ValidateSettings(_commandSettings);
            if (valid)
            {
                return true;
            }
            // A PropertyInfo result focuses that property's editor, and a Type result selects the
            // settings tab tagged with that type; in both cases the message is shown and the check
            // fails.
            if (@object is PropertyInfo pi)
            {
                // When no editor matches, the default tuple leaves valueControl null, so nothing
                // is selected.
                var (valueControl, _, control, _, _) = _valueControls.FirstOrDefault(v => v.propertyInfo == pi);
                if (valueControl != null)
                {
                    Select((Control)valueControl, control, default, setColorAndFocus: true);
                }
            }
            else if (@object is Type type)
            {
                var tabPage = tabControl1.TabPages.Cast<TabPage>().FirstOrDefault(v => v.Tag as Type == type);
                if (tabPage != null)
                {
                    tabControl1.SelectTab(tabPage);
                }
            }
            ShowWarning(message);
            return false;
        }
        /// <summary>
        /// Tab order is the general tab, then one tab per ControlTab property and per codes property, then one factory tab
        /// for each listed interface the settings implement, in factory order.
        /// </summary>
        private void CreateTabs()
        {
            // The general tab comes first so that its panels can seed _defaultVPanelColor; the tab
            // control's colour is used only when no panel was made.
            AddGeneralTab();
            _defaultVPanelColor = _defaultVPanelColor ?? tabControl1.BackColor;
            // Each ControlTab property gets the control named by its attribute and is bound
            // through SetValueControl.
            _commandSettings.GetType().GetProperties()
                .Select(p => (p, attr: p.GetCustomAttribute<ControlTabAttribute>()?.ControlType)).Where(v => v.attr != null)
                .ForEach(prop => AddControlTab(prop.p, prop.attr.Value.ControlByControlType()));
            // Codes of a settings object of their own (RatingActions' instruments, companies and ratings) get the code editor
            // of its type on a tab; codes of no such type are ratings.
            _commandSettings.GetType().GetProperties()
                .Where(p => typeof(IObjectsAddressSettings).IsAssignableFrom(p.PropertyType) && p.GetCustomAttribute<DescriptionAttribute>() != null)
                .ForEach(p => AddControlTab(p, CreateTabsFactory().FirstOrDefault(v => v.type.IsAssignableFrom(p.PropertyType)).func?.Invoke() ?? RatingsRefEdit()));
            // Each call to CreateTabsFactory builds fresh delegates, and a control is created only
            // for entries whose interface the settings type implements.
            foreach ((var t, var func) in CreateTabsFactory())
            {
                if (t.IsAssignableFrom(_commandSettings.GetType()))
                {
                    var ctl = func();
                    // Codes that a ControlTab property already edits get no second editor: bound to the same
                    // settings, it would overwrite them with its own list when the form is confirmed.
                    if (ctl is ObjectRefEdit && _valueControls.Any(v => v.propertyInfo != null && v.valueControl is ObjectRefEdit))
                        continue;
                    AddSettingsTab(t, ctl);
                }
            }
        }
        /// <summary>
        /// Puts one property's control on its own tab, captioned by the property's Description or
        /// name, and binds it when it edits a value. The entry is recorded with no label, so a
        /// failure selects and focuses the tab but highlights nothing.
        /// </summary>
        private void AddControlTab(PropertyInfo pi, Control ctl)
        {
            var tabPage = new TabPage()
            {
                Text = pi.GetCustomAttribute<DescriptionAttribute>()?.Description ?? pi.Name
            };
            tabPage.Controls.Add(ctl);
            tabControl1.Controls.Add(tabPage);
            if (ctl is IWorksheet worksheet)
            {
                worksheet.SetWorksheet(_worksheet);
            }
            if (typeof(IValueControl).IsAssignableFrom(ctl.GetType()))
            {
                SetValueControl((IValueControl)ctl, pi);
            }
            ctl.ApplyDefaults();
        }
        /// <summary>
        /// Binds the control to the whole settings object on a tab tagged with the interface type,
        /// which lets CheckSettings find the tab when ValidateSettings names that type. The TabPage
        /// is recorded as the label, so a failure highlights the tab itself.
        /// </summary>
        private void AddSettingsTab(Type type, Control ctl)
        {
            if (ctl is IWorksheet worksheet)
            {
                worksheet.SetWorksheet(_worksheet);
            }
            var caption = type.GetCustomAttribute<DescriptionAttribute>()?.Description ?? type.Name;
            var tabPage = new TabPage()
            {
                Text = caption,
                Tag = type
            };
            // The control is on the form before it gets the settings: an ObjectRefEdit resolves its cache through the form.
            tabPage.Controls.Add(ctl);
            tabControl1.Controls.Add(tabPage);
            if (typeof(IValueControl).IsAssignableFrom(ctl.GetType()))
            {
                var valueControl = (IValueControl)ctl;
                valueControl.SetValue(_commandSettings);
                _valueControls.Add((valueControl: valueControl, validator: default(Type), labelControl: (Control)tabPage, propertyInfo: default(PropertyInfo), required: default(RequiredAttribute)));
            }
            ctl.ApplyDefaults(type.Name);
        }
        /// <summary>
        /// Builds a two-column table with captions on the left and editors on the right; the date
        /// range editor spans row 0 when the settings have a period. With no settings and no
        /// period, no tab is added.
        /// </summary>
        private void AddGeneralTab()
        {
            var isDateFromTo = _commandSettings is IDateFromToRef;
            // The period is edited by the date range editor alone, though its settings describe it.
            var generalSettings = _commandSettings.GetType().GetProperties().Where(UniversalNonmodalFormExt.IsGeneralSetting)
                .Where(pi => !isDateFromTo || typeof(IDateFromToRef).GetProperty(pi.Name) == null).ToArray();
            // Example: a period plus three settings gives shift 1 and rowCount 4, so rows 0–3 are
            // filled and RowCount is 5, leaving a last autosized row for the spare height.
            var shift = isDateFromTo ? 1 : 0;
            var rowCount = generalSettings.Length + shift;
            if (rowCount == 0)
            {
                return;
            }
            // It is static, so it can reach only _defaultVPanelColor; the first panel made seeds
            // that colour.
            static Control GetPanel(PropertyInfo pi)
            {
                var caption = pi.GetCustomAttribute<DescriptionAttribute>()?.Description ?? pi.Name;
                var panel = new Panel
                {
                    Dock = DockStyle.Top,
                    Margin = new Padding
                    {
                        Bottom = 4
                    },
                };

                _defaultVPanelColor = _defaultVPanelColor ?? panel.BackColor;
                panel.Controls.Add(label().ApplyDefaults());
                return panel;
                Label label() => new Label()
                {
                    Text = caption
                };
            }
            LinkLabel GetActionLink(PropertyInfo pi)
            {
                var linkLabel = new LinkLabel()
                {
                    Text = pi.GetCustomAttribute<DescriptionAttribute>().Description
                }.ApplyDefaults();
                // The Action is read when the link is clicked, not when it is built, so a later
                // change to the property takes effect; a null Action does nothing.
                linkLabel.LinkClicked += (s, e) => ((Action)pi.GetValue(_commandSettings))?.Invoke();
                return linkLabel;
            }
            var table = new TableLayoutPanel
            {
                ColumnCount = 2,
                RowCount = rowCount + 1,
                Padding = new Padding()
                {
                    All = 5
                }
            }.ApplyDefaults();
            if (isDateFromTo)
            {
                var refEdit = new DateFromToRef().ApplyDefaults("DateFromToRef");
                refEdit.SetWorksheet(_worksheet);
                // Recorded first, so the period is checked before any other setting.
                _valueControls.Add((refEdit, typeof(IDateFromToValidator), default, default, default));
                table.Controls.Add(refEdit, 0, 0);
                table.SetColumnSpan(refEdit, 2);
                table.RowStyles.Add(new RowStyle(SizeType.Absolute, UniversalNonmodalFormExt.DATEFROMTO_ROW_HEIGHT));
                refEdit.SetValue(_commandSettings);
            }
            // Action properties become links spanning both columns; every other property gets a
            // caption panel and an editor in the same row.
            generalSettings.ForEach((pi, i) =>
            {
                if (pi.PropertyType == typeof(Action))
                {
                    var linkLabel = GetActionLink(pi);
                    table.Controls.Add(linkLabel, 0, i + shift);
                    table.SetColumnSpan(linkLabel, 2);
                }
                else
                {
                    var label = GetPanel(pi);
                    table.Controls.Add(label, 0, i + shift);
                    table.Controls.Add(GetValueControl(pi, label), 1, i + shift);
                }
            });
            // The caption column is as wide as the widest caption text plus label and panel
            // margins, or 0 when the table holds only links or the date range.
            var captionWidth = table.Controls.OfType<Panel>().Select(v =>
            {
                var label = v.Controls.OfType<Label>().FirstOrDefault();
                var testStr = label?.Text ?? string.Empty;
                return TextRenderer.MeasureText(testStr, label.Font).Width + label.Margin.Left + label.Margin.Right + v.Margin.Left + v.Margin.Right;
            }).DefaultIfEmpty(0).Max();
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, captionWidth));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize, 0));
            // Row styles go in row order: the date range row added above, one fixed row per
            // setting, then the autosized last row.
            for (var i = 0; i < generalSettings.Length; i++)
            {
                table.RowStyles.Add(new RowStyle(SizeType.Absolute, UniversalNonmodalFormExt.GENERAL_ROW_HEIGHT));
            }
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize, 0));
            var tab = new TabPage()
            {
                Text = "Параметры",
                Padding = new Padding
                {
                    Top = 5,
                }
            };
            tab.Controls.Add(table);
            tabControl1.Controls.Add(tab);
        }
        private void SetValueControl(IValueControl valueControl, PropertyInfo pi)
        {
            // A null IValueAddress property gets a fresh instance, so the control always edits an
            // object. Other null values are passed on as null. A plain value (bool, enum, string, number, date) goes to the control as a ValueAddress
            // of its value.
            var value = pi.GetValue(_commandSettings) ?? (typeof(IValueAddress).IsAssignableFrom(pi.PropertyType) ? Activator.CreateInstance(pi.PropertyType) : null);
            valueControl.SetValue(pi.PropertyType.IsPlainValue() ? Activator.CreateInstance(typeof(ValueAddress<>).MakeGenericType(pi.PropertyType), value) : value);
            // The validator and the required attribute are read from the property; the entry has
            // no label control.
            var validator = pi.GetCustomAttribute<ControlValidatorAttribute>()?.Validator;
            var required = pi.GetCustomAttribute<RequiredAttribute>();
            _valueControls.Add((valueControl, validator, labelControl: default, propertyInfo: pi, required));
        }
        /// <summary>
        /// ControlTypeAttribute picks the control, otherwise the property type does. An initializer
        /// is resolved only for a control that has none, from the attribute's ControlInitializer or
        /// from ControlInitializerAttribute.
        /// </summary>
        private Control GetValueControl(PropertyInfo pi, Control label)
        {
            var attr = pi.GetCustomAttribute<ControlTypeAttribute>();
            var res = attr?.ControlType.ControlByControlType() ?? UniversalNonmodalFormExt.ControlByType(pi.PropertyType);
            res.ApplyDefaults(pi.Name);
            if (res is IWorksheet worksheet)
            {
                worksheet.SetWorksheet(_worksheet);
            }
            if (res is IControlWithInitializer controlWitInitializer && controlWitInitializer.Initializer == null)
            {
                var initType = attr?.ControlInitializer ?? pi.GetCustomAttribute<ControlInitializerAttribute>()?.InitializerType;
                controlWitInitializer.Initializer = EfirContainer.Resolve(initType) as IControlInitializer;
            }
            if (res is IValueControl valueControl)
            {
                SetValueControl(valueControl, pi);
            }
            return res;
        }
        /// <summary>
        /// Rating codes, looked up in the list of ratings as CompanyAggregatedRatingsForm does.
        /// </summary>
        private ObjectRefEdit RatingsRefEdit()
        {
            // Lazy, so the ratings cache is built on the first lookup rather than when the tab is
            // made, and is reused after that.
            var ratings = new Lazy<VeryLightCache<RatingCacheItem>>(() => EfirContainer.Resolve<IRatingsProvider>().CreateRatingsCache());
            return new ObjectRefEdit { ObjectLoader = codes => ratings.Value.ToFindResult(codes), CustomListsHidden = true };
        }
        /// <summary>
        /// Order matters: a codes property takes the first entry whose interface its type
        /// implements, and factory tabs appear in this order.
        /// </summary>
        private (Type type, Func<Control> func)[] CreateTabsFactory()
        {
            return new(Type t, Func<Control> func)[]
            {
                (typeof(IInstrumentsAddress), () => ControlType.InstrumentsTree.ControlByControlType()),
                (typeof(ICompaniesAddress), () => ControlType.CompaniesTree.ControlByControlType()),
                (typeof(IIndexesAddress), () => ControlType.IndexesTree.ControlByControlType()),
                (typeof(IMoexSecuritiesAddress), () => ControlType.MoexSecuritiesRef.ControlByControlType()),
                (typeof(IFullHeader), () =>
                {
                    var columnsTree = new ColumnsControl()
                    {
                        FieldsProvider = EfirContainer.Resolve<IUniversalFieldsProvider>(),
                        FieldsCommand = FieldsCommand,
                    };
                    // Column loading for FieldsType starts in the background as soon as this
                    // control is built.
                    columnsTree.LoadColumnsInBackgroundAsync(FieldsType, null);
                    return columnsTree;
                }),
                (typeof(IBoardsTreeSettings), () => new FilteredTree()),
                (typeof(IFilterSettings), () => new FilterControl()),
                (typeof(IRatingSettings), () => new RatingsControl()),
                (typeof(IOutput), () => new OutputRefEdit { EditMode = EditMode }),
            };
        }

        /// <summary>
        /// Releases the designer container, then lets the base form dispose the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the tab control fills the form above an OK bar docked at the bottom,
        /// and all tabs are added later at run time.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.okCancelHelp1 = new RennoTra.UI.Controls.OkCancelHelp();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(736, 511);
            this.tabControl1.TabIndex = 10;
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.Location = new System.Drawing.Point(0, 507);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(2);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.Size = new System.Drawing.Size(740, 46);
            this.okCancelHelp1.TabIndex = 14;
            // 
            // UniversalNonmodalForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(740, 553);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.tabControl1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(758, 576);
            this.Name = "UniversalNonmodalForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ценные бумаги, индексы";
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl1;
        private RennoTra.UI.Controls.OkCancelHelp okCancelHelp1;
    }
}
