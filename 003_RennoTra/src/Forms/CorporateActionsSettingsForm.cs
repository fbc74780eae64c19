/*
 * Builds the settings dialog for corporate-action queries and converts between its controls and a
 * CorporateActionsSettings object. InitForm must run before the form is shown: it binds the
 * worksheet, loads the field list, pushes the incoming settings into the child controls, fills the
 * action-kind tree and the message-type list, and then shows the form. On OK, GetSettings gathers
 * the controls back into one settings object and CheckSettings validates it. The kind tree and the
 * message-type list both encode "everything selected" by storing null or nothing, and on reload an
 * empty selection checks every entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using RennoTra.UI.Controls;
using Efir.DataHub.Models.Models.CorporateAction;
using DataHubAdapter;
using RikTheVeggie;
using System.Linq.Expressions;

namespace RennoTra.Forms
{
    public partial class CorporateActionsSettingsForm : BaseNonmodalForm, ICorporateActionsSettingsForm
    {
        /// <summary>
        /// Only the first three entries appear in the date combo. All four are still matched when
        /// loading, so a stored "Event_Date" selects combo position 2, the same item as
        /// "Event_EffDate".
        /// </summary>
        private static readonly (string displayText, string fieldName, int index)[] _dateFields = new[]
            {
                    ("Дата КД", "Act_date", 0), 
                    ("Дата обновления", "Update_date", 1),
                    ("Дата вступления события в силу", "Event_EffDate", 2),
                    ("Дата события", "Event_Date", 2),
                };

        /// <summary>
        /// Sort key for groups and kinds with no Order, so they come after those with an Order
        /// below 1000.
        /// </summary>
        private const int LAST_ENTITY = 1000;
        private readonly ICorporateActionsProvider _provider;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public Action CAKindsDictionary { get; set; }

        public Action<CorporateActionsSettings, object> OnSuccess { get; set; }

        public CorporateActionsSettingsForm(IEfirContainer requirements
            , ICorporateActionsProvider provider
            , IUniversalFieldsProvider fieldsProvider) : base(requirements)
        {
            this.InitializeComponent();

            _provider = provider;
            _fieldsProvider = fieldsProvider;
            cmbDate.Items.AddRange
                (
                    _dateFields
                        .Take(3) // нужно 3 поля
                        .Select(v => new DateComboItem(v)).ToArray()
                );
            columnsControl1.FieldsProvider = fieldsProvider;

            oreInstruments.ResolveCache<IFinToolCache>(false);
            oreCompanies.ResolveCache<ICompaniesCache>(false);

            // The lambda reads OnSuccess when OK is clicked, so a callback assigned after
            // construction still takes effect.
            okCancelHelp1.OnOk += () => TryValidate(GetSettings, CheckSettings, OnSuccess);

            // If CAKindsDictionary is unset, the link click does nothing.
            CAkinds_linkLabel.LinkClicked += (s, e) => CAKindsDictionary?.Invoke();
        }

        public void InitForm(CorporateActionsSettings settings, object worksheet)
        {
            // The worksheet is bound to all four reference controls before they receive settings
            // or fields.
            CommonFunc.SetWorksheet(new IWorksheet[] { oreCompanies, oreInstruments, dateFromToRef1, this.columnsControl1 }, worksheet);
            var actionFields = _fieldsProvider.GetCastedFields<CAFields>();
            columnsControl1.SetFields(actionFields);

            // This must come before FillCAKindTree, which reads the settings back from
            // columnsControl1.
            columnsControl1.Settings = settings;
            dateFromToRef1.Settings = settings;

            this.InvokeExt((form) => this.FillCAKindTree());
            LoadSettings(settings, actionFields);
            ShowForm(worksheet);
        }

        public CorporateActionsSettings GetSettings()
        {
            // The combined column and date settings are the base object. The other controls then
            // add their own parts to it.
            var settings = CommonFunc.CombineSettings<ICommandSettings>(columnsControl1.Settings, dateFromToRef1.Settings) as CorporateActionsSettings;
            settings.CompanyCodes = oreCompanies.Settings as CorporateActionsSettings.CompCodes;
            settings.InstrumentCodes = oreInstruments.Settings as CorporateActionsSettings.InstrCodes;
            // SetDateFieldCombo always sets an index from 0 to 2, so a combo item is selected here
            // once InitForm has run.
            settings.DateField = (cmbDate.SelectedItem as DateComboItem).FieldName;

            settings.SelectedCAKinds = GetSelectedCAKinds();
            settings.ExpandedCAKindGroups = GetExpandedCAKindGroups();
            settings.SelectedMessageTypes = GetSelectedMessageTypes();
            return settings;
        }

        private void LoadSettings(CorporateActionsSettings settings, IEnumerable<CAFields> actionFields)
        {
            oreCompanies.Settings = settings.CompanyCodes;
            oreInstruments.Settings = settings.InstrumentCodes;
            SetDateFieldCombo(settings);

            // If there is no "Msg_type" field, the message-type list keeps its disabled
            // placeholder.
            var messageTypeField = actionFields.FirstOrDefault(f => f.Code.EqualsInvariant("Msg_type"));
            if (messageTypeField != null)
                SetMessageTypes(messageTypeField.Values.ToArray(), settings);
        }

        private void SetDateFieldCombo(CorporateActionsSettings settings)
        {
            // If no entry matches, FirstOrDefault returns a default tuple whose index is 0, so an
            // unknown stored value falls back to the first date field. For example, "Update_date"
            // or "Дата обновления" both select index 1.
            cmbDate.SelectedIndex = settings.DateField.Is()
                ? _dateFields.FirstOrDefault(i => i.fieldName.EqualsInvariant(settings.DateField) || i.displayText.EqualsInvariant(settings.DateField)).index
                : 0;
        }

        public bool CheckSettings(CorporateActionsSettings settings)
        {
            // The checks run in order and stop at the first failure. Each failure switches to the
            // tab that holds the offending control, focuses it and warns.
            if (settings.CompanyCodes.Codes.HasNothing() && settings.InstrumentCodes.Codes.HasNothing())
            {
                this.tabControl.SelectedTab = this.tabPageObjects;
                this.oreInstruments.Select();
                ShowWarning("В списке инструментов или компаний должен быть хотя бы один элемент");
                return false;
            }

            if (!SettingsValidator.TryValidateSelectedFields(settings, out string message))
            {
                this.tabControl.SelectedTab = this.tabPageFields;
                this.columnsControl1.Select();
                ShowWarning(message);
                return false;
            }

            if (!SettingsValidator.TryValidateDateFromTo(settings, out message))
            {
                this.tabControl.SelectedTab = this.tabPageFilter;
                this.dateFromToRef1.Select();
                ShowWarning(message);
                return false;
            }

            return true;
        }

        #region message types list

        /// <summary> Заполняет список типов сообщений допустимыми значениями и выделяет выбранные. </summary>
        /// <param name="messageTypes">Допустимые значения кодов типов сообщений.</param>
        /// <param name="settings">Настройки формы</param>
        private void SetMessageTypes(ActionFieldValue[] messageTypes, CorporateActionsSettings settings)
        {
            // If there are no values, the list is not cleared or enabled, so the placeholder
            // stays.
            if (messageTypes.HasNothing())
                return;
            listMessageType.Items.Clear();
            // If no selection was saved, every type is checked. This reverses
            // GetSelectedMessageTypes, which stores nothing when all types are checked.
            var allTypes = settings.SelectedMessageTypes.HasNothing();
            foreach (var item in messageTypes)
            {
                // A saved entry matches either the code exactly or the Russian description with an
                // invariant comparison.
                listMessageType.Items.Add(new MessageTypesListItem(item.Value, item.DescriptionRus), allTypes
                    || settings.SelectedMessageTypes.Contains(item.Value) || settings.SelectedMessageTypes.ContainsInvariant(item.DescriptionRus)
                );
            }
            listMessageType.Enabled = true;
        }

        /// <summary> Возвращает коды выделенных типов сообщений. </summary>
        /// <returns>Массив выбранных кодов или null если они не требуются.</returns>
        private string[] GetSelectedMessageTypes()
        {
            var itemsCount = listMessageType.Items.Count;
            var selectedItemsCount = listMessageType.CheckedItems.Count;
            // Returns null when nothing or everything is checked. For example, 5 items with 2
            // checked give those 2 codes, while 5 of 5 checked give null.
            return itemsCount > 0 && selectedItemsCount > 0 && (itemsCount != selectedItemsCount)
                ? (from MessageTypesListItem item in listMessageType.CheckedItems select item.Code).ToArray()
                : null;
        }

        private class MessageTypesListItem
        {
            public string Code { get; set; }
            public string Text { get; set; }

            public MessageTypesListItem(string code, string text)
            {
                Code = code;
                Text = text;
            }

            /// <summary>
            /// CheckedListBox shows items through ToString, so the list displays Text while Code is
            /// what gets saved.
            /// </summary>
            public override string ToString() => Text;
        }

        #endregion

        #region CA Kind

        /// <summary> Создает дерево типов корпоративных действий с отмеченными узлами из доступных настроек. </summary>
        private void FillCAKindTree()
        {
            var settings = columnsControl1.Settings as CorporateActionsSettings;
            // Each kind node starts checked when no kinds were saved.
            var allKinds = !settings.SelectedCAKinds.HasAny(); //ничего не выбрано - представлять как все выбрано

            var root = treeCAKind.Nodes[0];
            treeCAKind.BeginUpdate();
            root.Text = "Все";
            TreeNode selectedNode = null;

            // Blocks the calling thread until the provider returns the kind groups.
            var dict = Task.Run(async () => await _provider.GetActionKindsAsync()).Result;
            foreach (var group in dict.OrderBy(g => g.Order ?? LAST_ENTITY))
            {
                // Nodes are keyed by code, so TreeNode.Name holds the code that GetSelectedCAKinds
                // and GetExpandedCAKindGroups read back.
                var nGroup = root.Nodes.Add(group.Code, $"({group.Code}) {group.NameRus}");

                // The "PAY" group is remembered and used below as the default group to expand.
                if (group.Code == "PAY")
                    selectedNode = nGroup;

                foreach (var item in group.Kinds.OrderBy(k => k.Order ?? LAST_ENTITY))
                {
                    var node = nGroup.Nodes.Add(item.Code, $"({item.Code}) {item.NameRus}");
                    // Only kind nodes (the second level) receive a Checked value here.
                    node.Checked = allKinds || settings.SelectedCAKinds.Contains(item.Code);
                }

                if (settings.ExpandedCAKindGroups != null && settings.ExpandedCAKindGroups.Contains(group.Code))
                    nGroup.Expand();
            }

            root.Expand();
            root.EnsureVisible();

            // Null means no expansion state was ever saved. Once saved, even as an empty array,
            // this default expansion is skipped.
            if (settings.ExpandedCAKindGroups == null)
            {
                if (selectedNode != null)
                    selectedNode.Expand();
                else if (root.FirstNode != null)
                    root.FirstNode.Expand();
            }

            treeCAKind.EndUpdate();
            treeCAKind.Enabled = true;
        }

        /// <summary> Возвращает коды отмеченных видов корпоративных действий. </summary>
        /// <returns>Массив выбранных кодов или null если они не требуются.</returns>
        private string[] GetSelectedCAKinds()
        {
            if (treeCAKind.Nodes.Count == 0)
                return null;

            var root = treeCAKind.Nodes[0];
            // Kinds are returned only when the root is in the Mixed state. If all or none are
            // checked, the result is null, and a reload shows all as checked.
            if (root.StateImageIndex != (int)TriStateTreeView.CheckedState.Mixed)
                return null;

            var list = new List<string>();
            // Reads only the kind level under each group. Group and root nodes are never added.
            foreach (TreeNode d in root.Nodes) foreach (TreeNode n in d.Nodes)
                    if (n.Checked) list.Add(n.Name);

            return list.ToArray();
        }

        /// <summary> Возвращает коды развернутых групп видов корпоративных действий. </summary>
        /// <returns>Массив кодов развернутых групп или null если дерево пустое.</returns>
        private string[] GetExpandedCAKindGroups()
        {
            if (treeCAKind.Nodes.Count == 0)
                return null;

            var root = treeCAKind.Nodes[0];
            var list = new List<string>();
            foreach (TreeNode d in root.Nodes)
                if (d.IsExpanded) list.Add(d.Name);
            return list.ToArray();
        }
        #endregion
    }
}
