/*
 * Shows a picker of rating sets over an ObjectRefEdit list of ratings, and saves user-made sets as
 * JSON beside the parent form's settings. The combo box holds two fixed string entries at index 0
 * (new) and 1 (default), then items from LoadLists: sets saved locally and lists from
 * AggregationListGetter, whose ratings come from ListRatingsGetter. Picking an entry loads its
 * ratings into oreRatings. Editing the ratings moves the picker back to the new entry. Settings
 * reads the current ratings and list id back from both controls into the same IRatingSettings
 * object.
 */
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.Forms;
using RennoTra.Models;
using NetOffice.ExcelApi;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using RennoTra.Providers;
using Excel = NetOffice.ExcelApi;
using Button = System.Windows.Forms.Button;
using ComboBox = System.Windows.Forms.ComboBox;
using Form = System.Windows.Forms.Form;
using Label = System.Windows.Forms.Label;
using Panel = System.Windows.Forms.Panel;

namespace RennoTra.UI.Controls
{
    public partial class RatingsControl : System.Windows.Forms.UserControl, IWorksheet
    {
		private class AggregationListFieldsEx : ICacheItem
		{
			public long Id { get; set; }
			public string Name { get; set; }
			public string Descr { get; set; }
			public string GetDescription() => this.Descr;
			public long GetPrimaryId() => this.Id;
			public string GetPrimaryName() => this.Name;
		}

		private class RatingComboItem
		{
			public long Id { get; set; }
			public string Name { get; set; }
			/// <summary>
			/// A positive Id is taken as a list from AggregationListGetter and labelled system;
			/// zero or negative is a locally saved set and is labelled user.
			/// </summary>
			public override string ToString() => $"[{(this.Id > 0 ? "Сист" : "Польз")}] {this.Name}";
		}
        
		/// <summary>
		/// These match the designer's two string items, so they hold only while those come first in
		/// the combo box.
		/// </summary>
		const int NEW_SET = 0;
		const int DEFAULT_SET = 1;
		
		private RennoTra.Models.IRatingSettings _settings;
		
		public RatingsControl()
        {
            InitializeComponent();

			this.btnSaveColSet.Click += (s, a) => SaveRatingSet();
			this.btnDelColSet.Click += (s, a) => DelRatingSet();
			this.AttachRatingsListChange();

			this.cbRatingSets.SelectedIndexChanged += (s, e) => SetSelectedRatings();
			llRatingsDictionary.LinkClicked += (s, e) => OnRatingsClassifier?.Invoke(s, e);
			llRatingsList.LinkClicked += (s, e) => OnRatingsList?.Invoke(s, e);
			this.oreRatings.CustomListsHidden = true;
        }

		public event EventHandler OnRatingsList, OnRatingsClassifier;

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<IEnumerable<AggregationList>> AggregationListGetter { get; set; }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<long, IEnumerable<AggregationListFields>> ListRatingsGetter { get; set; }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Worksheet Worksheet 
        { 
            get => this.oreRatings.Worksheet;
            set => this.oreRatings.Worksheet = value; 
        }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<IEnumerable<TypedId>, IEnumerable<FindResultItem>> ObjectLoader
        {
            get => this.oreRatings.ObjectLoader;
            set => this.oreRatings.ObjectLoader = value;
        }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IRatingSettings Settings
        {
            // When no settings object was ever assigned this returns null; otherwise it writes the
            // current ratings and list id into that same object before returning it.
            get
            {
				if (this._settings == null)
					return null;
				this._settings.Ratings = (GenericAddressSettings)this.oreRatings.Settings;
				this._settings.AggregationListId = this.AggregationListId;
				return this._settings;
			}
            set
            {
                this._settings = value;
                this.oreRatings.Settings = value?.Ratings;
                // The AggregationListId setter only matches items already in the combo box, so
                // LoadLists must run before Settings is assigned for the saved list to be
                // selected.
                this.AggregationListId = value?.AggregationListId;
            }
        }

		private long? AggregationListId 
		{
			// Only positive Ids are returned, so a locally saved set or a fixed entry gives null.
			get
            {
				var v = this.cbRatingSets.SelectedItem as RatingComboItem;
				return v != null && v.Id > 0 
					? v.Id 
					: default(long?);
            }
			set
            {
				// Null leaves the current selection as it is.
				if (!value.HasValue)
					return;
				var v = this.cbRatingSets.Items.OfType<RatingComboItem>().FirstOrDefault(r => r.Id == value);
				if (v != null)
					this.cbRatingSets.SelectedItem = v;
			}
		}

		public void LoadLists()
        {
			var saved = (this.AggregationListGetter?.Invoke() ?? Enumerable.Empty<AggregationList>()).Select(v => new RatingComboItem() { Id = v.id, Name = v.list_name});
			// Locally saved sets take their Id from GetHashNegative on the name and are placed
			// ahead of the lists from AggregationListGetter.
			var stored = this.GetSavedRatingSets().Keys.Select(v => new RatingComboItem() { Id = v.GetHashNegative(), Name = v, });
			this.cbRatingSets.Items.AddRange(stored.Concat(saved).ToArray());
		}

		private void SetSelectedRatings()
        {
			// Handlers are detached while items are loaded so that the load itself does not raise
			// OnItemsChanged and jump the picker back to the new entry.
			this.DetachRatingsListChange();
			System.Collections.Generic.IEnumerable<TypedId> typedIds;
			if (this.cbRatingSets.SelectedItem is RatingComboItem v)
            {
				// Delete is enabled only for negative Ids, that is for sets saved by
				// SaveRatingSet.
				this.btnDelColSet.Enabled = v.Id < 0;
				if (v.Id <= 0)
					typedIds = this.GetSavedRatingSets().GetValueOrDefault(v.Name)?.NoNulls().Select(id => new TypedId(id));
				else
					typedIds = this.ListRatingsGetter?.Invoke(v.Id).Select(f => new TypedId(f.id_rating));
			}
			else if (this.cbRatingSets.SelectedIndex == DEFAULT_SET)
			{
				this.oreRatings.RemoveItems();
				this.btnSaveColSet.Enabled = false;
				this.AttachRatingsListChange();
				return;
			}
            else
            {
				// The new entry keeps the current ratings; save is on only if there are any.
				this.btnSaveColSet.Enabled = this.cbRatingSets.SelectedIndex == NEW_SET && this.oreRatings.TypedIds.HasAny();
				this.AttachRatingsListChange();
				return;
            }
			this.oreRatings.LoadItems(typedIds, InputSource.None);
			this.AttachRatingsListChange();
		}

		private void AttachRatingsListChange()
        {
			this.oreRatings.OnObjectsLoaded += this.OnObjectsLoaded;
			this.oreRatings.OnItemsChanged += this.OnItemsChanged;
			this.oreRatings.OnAddressChanged += this.OnAddressChanged;
		}

		private void DetachRatingsListChange()
        {
			this.oreRatings.OnObjectsLoaded -= this.OnObjectsLoaded;
			this.oreRatings.OnItemsChanged -= this.OnItemsChanged;
			this.oreRatings.OnAddressChanged -= this.OnAddressChanged;
		}

        private void OnObjectsLoaded(IEnumerable<TypedId> typedIds)
        {
			if (this.cbRatingSets.SelectedIndex == NEW_SET)
				this.btnSaveColSet.Enabled = true;
			// Runs after items load; for example, choosing a saved set with Id -2 falls into the
			// default branch and turns on delete and save.
			this.EnableColsetButtons();
        }
        private void OnItemsChanged()
        {
			// Any edit to the ratings makes the list a new, unsaved set; the index change runs
			// SetSelectedRatings before save is forced on.
			this.cbRatingSets.SelectedIndex = NEW_SET;
			this.btnSaveColSet.Enabled = true;
		}
        private void OnAddressChanged()
        {
			// Only a list from AggregationListGetter is dropped when the address changes; a
			// locally saved set stays selected.
			if (this.cbRatingSets.SelectedItem is RatingComboItem v && v.Id > 0)
				this.cbRatingSets.SelectedIndex = NEW_SET;
		}

        private void SetDefaultSelected()
        {
			this.btnDelColSet.Enabled = false;
			this.btnSaveColSet.Enabled = false;
		}

        private void EnableColsetButtons()
        {
			switch (this.cbRatingSets.SelectedIndex)
			{
				case NEW_SET:
					this.btnDelColSet.Enabled = false;
					this.btnSaveColSet.Enabled = this.cbRatingSets.SelectedIndex != DEFAULT_SET;
					break;
				case DEFAULT_SET:
					this.SetDefaultSelected();
					break;
				default:
                    if (this.cbRatingSets.SelectedItem is RatingComboItem v && v.Id < 1)
                    {
						this.btnDelColSet.Enabled = true;
						this.btnSaveColSet.Enabled = true;
					}
                    break;
            }
        }

		private string EnterSetName()
		{
			using (var box = new QueryValueMsgBox())
			{
				box.TextMessage = "Введите наименование набора рейтингов";
				// Returns null when the dialog is cancelled or when the name is already in the
				// saved file, in which case a warning is shown first.
				if (box.ShowDialog(this.Handle.ToInt32()) != DialogResult.OK)
					return null;
				var name = box.Value.ToString();
				if (this.GetSavedRatingSets().ContainsKey(name))
				{
					MessageBox.ShowWarning($"Набор {name} уже существует");
					return null;
				}
				return name;
			}
		}

		private RatingSets GetSavedRatingSets()
		{
			// An empty set is returned when the parent is not a BaseNonmodalForm, when the file is
			// absent, or when its text cannot be read as JSON.
			if (!(this.ParentForm is BaseNonmodalForm form))
				return new RatingSets();
			var path = form.EfirContainer.AppFolders.GetFormSettingsFilePath(this.GetRatingsetsName());
			if (!File.Exists(path)) 
				return new RatingSets();
			try
            {
				return JsonConvert.DeserializeObject<RatingSets>(File.ReadAllText(path));
			}
			catch
            {
				return new RatingSets();
            }
		}

		private void DelRatingSet()
		{
			var sets = this.GetSavedRatingSets();
			// Only names present in the saved file are removed, so lists from
			// AggregationListGetter and the fixed entries are ignored.
			var name = (this.cbRatingSets.SelectedItem as RatingComboItem)?.Name;
			if (name == null || !sets.ContainsKey(name))
				return; 
			sets.Remove(name);
			this.cbRatingSets.Items.Remove(this.cbRatingSets.SelectedItem);
			this.SaveRatingSets(sets);
			// Selecting the default entry runs SetSelectedRatings, which clears the ratings list.
			this.cbRatingSets.SelectedIndex = DEFAULT_SET;
		}

        /// <summary>
        /// Saved sets are kept per parent form, in a file named after that form.
        /// </summary>
        private string GetRatingsetsName() => $"{this.ParentForm.Name}_Ratings";

		private void SaveRatingSet()
        {
			var ratings = this.oreRatings.TypedIds.GetIds().ToArray();
            var sets = this.GetSavedRatingSets();
			// On the new entry the user is asked for a name; otherwise the selected set is
			// overwritten only if its name is in the saved file.
			if (this.cbRatingSets.SelectedIndex == NEW_SET)
            {
				var set_name = this.EnterSetName();
				if (set_name.IsNone())
					return;
				sets.Add(set_name, ratings);
				this.SaveRatingSets(sets);
				// The new item gets Id minus the set count: with two sets already saved, the third
				// gets -3. Selecting it then reloads its ratings from the file.
				this.cbRatingSets.Items.Add(new RatingComboItem { Id = -sets.Count, Name = set_name });
				this.cbRatingSets.SelectedIndex = this.cbRatingSets.Items.Count - 1;
				return;
			}
			var name = (this.cbRatingSets.SelectedItem as RatingComboItem)?.Name;
			if (name != null && sets.ContainsKey(name))
			{
				sets[name] = ratings;
				this.SaveRatingSets(sets);
			}
		}

		private void SaveRatingSets(RatingSets ratingSets)
		{
			if (!(this.ParentForm is BaseNonmodalForm nonModal))
				return;
            // The whole file is written again with every set, not just the one changed.
            SystemExtensions.SuppressException(() =>
            {
                File.WriteAllText(
					nonModal.EfirContainer.AppFolders.GetFormSettingsFilePath(this.GetRatingsetsName()),
					JsonConvert.SerializeObject(ratingSets)
				);
            }, "SaveRatingSets");
		}

		/// <summary>
		/// Maps a set name to the rating ids as strings; SetSelectedRatings skips null ids when it
		/// turns them back into TypedIds.
		/// </summary>
		private class RatingSets : Dictionary<string, string[]> { }
    }
}
