/*
 * Binds a combo box and its save and delete buttons to named lists of items held by an
 * IListEditor. Index 0 is a placeholder for an unsaved list. The caller supplies the current items
 * through LoadListItems and fills the combo through GetLists. Choosing a saved entry fetches its
 * items, stores them and raises OnListChanged with that list's id. Saving either asks for a unique
 * name and adds a new list, or updates the selected one. Deleting asks for confirmation and then
 * raises OnListChanged with -1. Two flags keep programmatic selection changes from re-entering the
 * selection handler or overriding button states.
 */
using Common;
using RennoTra.Forms;
using RennoTra.SystemEx;
using Efir.DataHub.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RennoTra.UI.Controls
{
    internal class ObjectListEditor<T>
    {
        /// <summary>
        /// The placeholder is always inserted first, so saved lists occupy index 1 onward.
        /// </summary>
        private const int NEW_SET = 0;
        private static readonly string[] _defaultItems = new[] { "<новый>" };
        private readonly IListEditor<T> _objectListEditor;
        private readonly ComboBox _cbFieldSets;
        private readonly Button _btnDelColSet;
        private readonly Button _btnSaveColSet;
        private readonly Func<IntPtr> _parentHandle;
        private IEnumerable<T> _listItems;
        /// <summary>
        /// True while OnSelectedIndexChanged runs, so a nested SetNewColset leaves the save button
        /// to that method.
        /// </summary>
        private bool _isListLoading;
        /// <summary>
        /// While true, SelectedIndexChanged events are ignored. It is raised around the ListItems
        /// assignment and in SetNewColset, where listeners or the index change could otherwise
        /// re-enter OnSelectedIndexChanged.
        /// </summary>
        private bool _ignoreIndexChange;
        public delegate void ListChanged(long listId);
        public event ListChanged OnListChanged;
        private class ComboListItem
        {
            public IListEditorItem ObjectList { get; set; }
            public override string ToString()
            {
                return ObjectList.GetName();
            }
        }

        public ObjectListEditor(IListEditor<T> objectListEditor, ComboBox cbFieldSets, Button btnDelColSet, Button btnSaveColSet, Func<IntPtr> parentHandle)
        {
            _objectListEditor = objectListEditor;
            _cbFieldSets = cbFieldSets;
            _btnDelColSet = btnDelColSet;
            _btnSaveColSet = btnSaveColSet;
            _parentHandle = parentHandle;

            cbFieldSets.Items.Clear();
            cbFieldSets.Items.AddRange(_defaultItems);
            cbFieldSets.SelectedIndexChanged += (s, a) =>
            {
                if (!_ignoreIndexChange)
                    OnSelectedIndexChanged();
            };
            // Selecting the placeholder here runs the handler registered above, which sets the
            // initial button states.
            cbFieldSets.SelectedIndex = NEW_SET;

            btnSaveColSet.Click += (s, a) => HandleAction(SaveList);
            btnDelColSet.Click += (s, a) => HandleAction(DeleteList);
        }

        /// <summary>
        /// Any exception from a button action is shown as an error message rather than escaping the
        /// click handler.
        /// </summary>
        private void HandleAction(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                e.Message.ShowError();
            }
        }

        public void LoadListItems(IEnumerable<T> items)
        {
            _listItems = items;
            // If a saved list is selected, new items mark it as modified. Otherwise the combo
            // returns to the placeholder.
            if (_cbFieldSets.SelectedItem is ComboListItem)
                _btnSaveColSet.Enabled = true;
            else
                SetNewColset();
        }

        public IEnumerable<T> ListItems
        {
            get { return _listItems; }
            private set
            {
                _listItems = value;
                // Raises OnListChanged only when a saved list is selected and passes its id to
                // listeners.
                if (_cbFieldSets.SelectedItem is ComboListItem li)
                    OnListChanged?.Invoke(li.ObjectList.GetId());
            }
        }

        public void GetLists()
        {
            var lists = _objectListEditor.GetLists();
            _cbFieldSets.Items.Clear();
            _cbFieldSets.Items.AddRange(_defaultItems);
            // Selecting the placeholder before the saved lists are added resets the buttons
            // through OnSelectedIndexChanged.
            _cbFieldSets.SelectedIndex = NEW_SET;
            _cbFieldSets.Items.AddRange(lists.Select(v => new ComboListItem { ObjectList = v }).ToArray());
        }

        private void OnSelectedIndexChanged()
        {
            _isListLoading = true;
            if (_cbFieldSets.SelectedIndex == NEW_SET)
            {
                _btnDelColSet.Enabled = false;
                _btnSaveColSet.Enabled = ListItems.HasAny();
            }
            else
            {
                var li = _cbFieldSets.SelectedItem as ComboListItem;
                _ignoreIndexChange = true;
                // ToArray materializes the fetched items, so listeners get a fixed snapshot rather
                // than a lazy query.
                ListItems = _objectListEditor.GetListItems(li.ObjectList.GetId()).Cast<T>().ToArray();
                _ignoreIndexChange = false;
                _btnDelColSet.Enabled = true;
                // A freshly loaded list is unchanged, so saving stays disabled until LoadListItems
                // supplies new items.
                _btnSaveColSet.Enabled = false;
            }
            _isListLoading = false;
        }
        private string EnterListName()
        {
            using (var vform = new QueryValueMsgBox())
            {
                vform.TextMessage = "Введите наименование списка";
                // Cancelling the dialog, or entering a name already in use, returns null, and
                // SaveList then aborts.
                if (vform.ShowDialog(_parentHandle().ToInt32()) != DialogResult.OK)
                    return null;
                var set_name = vform.Value.ToString();
                if (_objectListEditor.ContainsName(set_name))
                {
                    ($"Список с названием \"{set_name}\" уже существует").ShowWarning();
                    return null;
                }
                return set_name;
            }
        }
        private void DeleteList()
        {
            if (!(_cbFieldSets.SelectedItem is ComboListItem li))
                return;
            if ($"Вы действительно хотите удалить список \"{li.ObjectList.GetName()}\"?".AskYesNo("Подтвердите удаление списка") == DialogResult.No)
                return;
            if (!_objectListEditor.DeleteList(li.ObjectList.GetId()))
                return;
            // The entry is removed only after the editor reports success, and -1 then tells
            // listeners that no saved list is selected.
            _cbFieldSets.Items.RemoveAt(_cbFieldSets.SelectedIndex);
            _cbFieldSets.SelectedIndex = NEW_SET;
            OnListChanged?.Invoke(-1);
        }
        private void SaveList()
        {
            if (ListItems.HasNothing())
            {
                "Список пуст".ShowWarning();
                return;
            }
            var list_items = ListItems.Cast<T>();
            if (_cbFieldSets.SelectedIndex == NEW_SET)
            {
                var name = EnterListName();
                if (name.IsNone())
                    return;
                var id = _objectListEditor.AddList(name, list_items);
                _cbFieldSets.Items.Add(new ComboListItem { ObjectList = new GenericObjectList(id, name) });
                // Selecting the new entry runs OnSelectedIndexChanged, which reloads the stored
                // items, enables delete and disables save.
                _cbFieldSets.SelectedIndex = _cbFieldSets.Items.Count - 1;
                return;
            }
            if (_cbFieldSets.SelectedItem is ComboListItem li)
                _btnSaveColSet.Enabled = !_objectListEditor.UpdateList(li.ObjectList.GetId(), list_items);
        }

        private void SetNewColset()
        {
            _ignoreIndexChange = true;
            _cbFieldSets.SelectedIndex = NEW_SET;
            _ignoreIndexChange = false;
            _btnDelColSet.Enabled = false;
            // During a selection-driven load, OnSelectedIndexChanged sets the save button itself,
            // so it is left alone here.
            if (!_isListLoading)
                _btnSaveColSet.Enabled = ListItems.HasAny();
        }
    }
}
