/*
 * Collects the settings for aggregated company ratings on a nonmodal form and passes them to a
 * caller-supplied callback. The constructor connects the child controls to the providers and loads
 * the scale ratios before the form exists. InitForm then binds the input controls to the
 * worksheet, loads the rating lists, applies any saved settings and shows the form. On OK,
 * GetSettings merges the companies, columns and ratings control settings with the values on the
 * settings tab, and CheckSettings checks the result. The caller assigns the Action properties, and
 * links and ratings-control events raise them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Efir.DataHub.Models.Requests.V2.Rating;
using DataHubAdapter;
using RennoTra.Models;
using RennoTra.Caches;
using RennoTra.Providers;
using RennoTra.Providers.ControlInitializers;
using RennoTra.UI;
using RennoTra.UI.Controls;
using RennoTra.UI.Controls.RefEdit;
using System.Threading.Tasks;

namespace RennoTra.Forms
{
	public class CompanyAggregatedRatingsForm : BaseNonmodalForm, ICompanyAggregatedRatingsForm
	{
		/// <summary>
		/// Filled once in the constructor and read only by CheckSettings, so it is never null once
		/// construction completes.
		/// </summary>
		private HashSet<string> _scaleRatios;

		private IContainer components;
		private ToolTip toolTip;
		private OkCancelHelp okCancelHelp1;
		private TabControl tabControl1;
		private TabPage companiesTabPage;
		private ObjectRefEdit oreCompanies;
		private TabPage ratingsTabPage;
		private Label label1;
		private Label label2;
		private TabPage columnsTabPage;
		private ColumnsControl columnsControl1;
		private DateRef dateRef1;
		private TabPage settingsTabPage;
		private Label label3;
		private ComboRef usingTypeComboRef;
		private Label label4;
		private TextRef depthInMonthsTextRef;
		private ComboRef freezingTypeComboRef;
		private ComboRef scaleRatioComboRef;
		private ComboRef priorityAgencyComboRef;
		private Label label8;
		private Label label7;
		private Label label6;
		private Label label5;
		private TableLayoutPanel tlpSettings;
		private CheckRef atLeast2RACheckBoxRef;
		private ComboRef aggTypeComboRef;
		private TabPage outputTabPage;
		private OutputRefEdit outputRefEdit1;
		private RatingsControl ratingsControl1;
		private LinkLabel llScaleRatioDictionary;

		/// <summary>
		/// Each of these callbacks is invoked with ?.Invoke, so leaving one unassigned makes its
		/// link or event do nothing.
		/// </summary>
		public Action RatingsDictionary { get; set; }
		public Action<CompanyAggregatedRatingsSettings, object> OnSuccess { get; set; }
		public Action AggregationScaleRatios { get; set; }
		public Action RatingsList { get; set; }

		/// <summary>
		/// Has no storage of its own. Reads and writes go straight to the ratings control.
		/// </summary>
		public Func<IEnumerable<Efir.DataHub.Models.Models.Rating.AggregationList>> AggregationListGetter
		{
			get { return ratingsControl1.AggregationListGetter; }
			set { ratingsControl1.AggregationListGetter = value; }
		}

		public CompanyAggregatedRatingsForm(IEfirContainer requirements, ICompaniesCache companiesCache, IUniversalFieldsProvider fieldsProvider, IRatingsProvider ratingsProvider, IRatingComProvider ratingComProvider)
			: base(requirements)
		{
			InitializeComponent();

			oreCompanies.ResolveCache<ICompaniesCache>(false);

			// Clicking OK collects the settings and validates them. OnSuccess runs only if
			// CheckSettings returns true.
			okCancelHelp1.OnOk += () => TryValidate(GetSettings, CheckSettings, OnSuccess);
			// The link raises only the caller's callback. The form itself does not act on the
			// click.
			llScaleRatioDictionary.Click += (s, e) => AggregationScaleRatios?.Invoke();

			// The ratings cache is built on the first ObjectLoader call, not when the form is
			// constructed.
			var ratingsCache = Lazy.Create(CommonFunc.CreateRatingsCache(ratingsProvider));
			ratingsControl1.ObjectLoader = typedIds => ratingsCache.Value.ToFindResult(typedIds);
			// The request runs on the thread pool so its await does not resume on the UI thread
			// that is blocked on Result. Any failure reaches the caller wrapped in an
			// AggregateException.
			ratingsControl1.ListRatingsGetter = (listId) =>
				Task.Run(async () =>
					 await ratingComProvider.GetAggregationListAsync(listId)
				).Result;

			// The sender and event arguments from the ratings control are dropped. The callbacks
			// take no parameters.
			ratingsControl1.OnRatingsList += (s, e) => RatingsList?.Invoke();
			ratingsControl1.OnRatingsClassifier += (s, e) => RatingsDictionary?.Invoke();

			columnsControl1.FieldsProvider = fieldsProvider;
			columnsControl1.SetFields(fieldsProvider.GetFields<CompanyAggRatingsFields>());

			usingTypeComboRef.SetEnumValues<UsingTypePriority>();
			aggTypeComboRef.SetEnumValues<Models.Ratings.MinMaxAggregationMethod>();
			priorityAgencyComboRef.SetEnumValues<AgencyCode>(true);
			freezingTypeComboRef.SetEnumValues<FreezingType>(true);

			// The constructor blocks until the scale ratios arrive. If the request fails, the form
			// is never built and an AggregateException leaves the constructor.
			var task = Task.Run(async () =>
				 await ratingComProvider.GetScaleRatiosAsync()
			);

			// ToArray enumerates the response once, so the same array feeds both the id set and
			// the combo initializer. For example, a ratio with id 5 becomes an entry whose Value
			// is "5" and whose Text is its name.
			var scaleRatios = task.Result.Select(v => new ScaleRatio { Value = v.id.ToString(), Text = v.name }).ToArray();

			// Holds only the ratio ids, as strings. It is used only to list the valid values in
			// the warning shown by CheckSettings.
			_scaleRatios = scaleRatios.Select(r => r.Value).ToHashSetInvariant();

			// The combo receives the full entries with their names, while _scaleRatios keeps only
			// the ids.
			scaleRatioComboRef.Initializer = new ScaleRatioInitializer(scaleRatios);
		}

		public void InitForm(CompanyAggregatedRatingsSettings settings, object worksheet)
		{
			// Exactly these twelve controls get the worksheet. The OK/Cancel bar and the
			// scale-ratio link are left out.
			CommonFunc.SetWorksheet(new IWorksheet[]
				{
					usingTypeComboRef, aggTypeComboRef, priorityAgencyComboRef, atLeast2RACheckBoxRef, depthInMonthsTextRef, freezingTypeComboRef, scaleRatioComboRef,
					oreCompanies, ratingsControl1, dateRef1, columnsControl1, outputRefEdit1
				},
				worksheet);

			// Order matters here: the lists load first, then saved settings are applied, and
			// ShowForm comes last so the form appears already filled.
			ratingsControl1.LoadLists();

			ApplySettings(settings);

			ShowForm(worksheet);

			// Focus runs after ShowForm because WinForms does not move focus to a control that is
			// not yet visible.
			dateRef1.Focus();
		}

		private void ApplySettings(CompanyAggregatedRatingsSettings settings)
		{
			// With no saved settings, every control keeps its designer default.
			if (settings == null) return;

			// A missing date address is replaced by an empty one, so the date control always
			// receives settings.
			dateRef1.Settings = (settings.DateValueAddress ?? new ValueAddress<DateTime?>()).ToSettings();
			// The whole settings object goes to each of the three composite controls. GetSettings
			// later merges their Settings back through CombineSettings.
			oreCompanies.Settings = settings;
			ratingsControl1.Settings = settings;
			columnsControl1.Settings = settings;

			usingTypeComboRef.Value = settings.UsingType;
			aggTypeComboRef.Value = settings.AggType;
			priorityAgencyComboRef.Value = settings.PriorityAgency;
			atLeast2RACheckBoxRef.Value = settings.AtLeast2RA;
			depthInMonthsTextRef.Value = settings.DepthInMonths;
			freezingTypeComboRef.Value = settings.FreezingType;
			scaleRatioComboRef.Value = settings.ScaleRatioId;
		}

		public CompanyAggregatedRatingsSettings GetSettings()
		{
			// The cast assumes CombineSettings returns a CompanyAggregatedRatingsSettings; any
			// other type throws InvalidCastException.
			CompanyAggregatedRatingsSettings settings = (CompanyAggregatedRatingsSettings)CommonFunc.CombineSettings(
				oreCompanies.Settings,
				columnsControl1.Settings,
				ratingsControl1.Settings);

			// The date comes straight from the date control and is not part of the merged control
			// settings.
			settings.DateValueAddress = dateRef1.Settings;
			// If a control holds a value of a different type, "as" stores null instead of
			// throwing.
			settings.UsingType = usingTypeComboRef.Value as ValueAddress<UsingTypePriority?>;
			settings.AggType = aggTypeComboRef.Value as ValueAddress<Models.Ratings.MinMaxAggregationMethod?>;
			settings.PriorityAgency = priorityAgencyComboRef.Value as ValueAddress<AgencyCode?>;
			// The check box value is assigned without a cast, unlike the combo and text values
			// below.
			settings.AtLeast2RA = atLeast2RACheckBoxRef.Value;
			settings.DepthInMonths = depthInMonthsTextRef.Value as ValueAddress<int?>;
			settings.FreezingType = freezingTypeComboRef.Value as ValueAddress<FreezingType?>;
			settings.ScaleRatioId = scaleRatioComboRef.Value as ValueAddress<int?>;

			return settings;
		}

		/// <summary>
		/// The checks run in a fixed order and stop at the first failure. Every failure except the
		/// companies check also switches to the settings tab.
		/// </summary>
		public bool CheckSettings(CompanyAggregatedRatingsSettings settings)
		{
			if (!SettingsValidator.TryValidateCompanies(settings, out var message))
			{
				ShowWarning(message);
				return false;
			}

			// The combo checks ask each control whether its current value is correct. The depth
			// check below reads the settings object instead. Each warning lists the valid values
			// from Enum.GetNames joined by ", ": an enum with members A and B gives "A, B".
			if (!usingTypeComboRef.IsValueCorrect())
			{
				ShowWarning("Задано некорректное значение в настройке \"Учёт иностранных КРА\". Доступные значения: " + Enum.GetNames(typeof(UsingTypePriority)).Join(", "));
				settingsTabPage.Select();
				return false;
			}
			if (!aggTypeComboRef.IsValueCorrect())
			{
				ShowWarning("Задано некорректное значение в настройке \"Метод агрегации\". Доступные значения: " + Enum.GetNames(typeof(Models.Ratings.MinMaxAggregationMethod)).Join(", "));
				settingsTabPage.Select();
				return false;
			}
			if (!priorityAgencyComboRef.IsValueCorrect())
			{
				ShowWarning("Задано некорректное значение в настройке \"Приоритетное агенство\". Доступные значения: " + Enum.GetNames(typeof(AgencyCode)).Join(", "));
				settingsTabPage.Select();
				return false;
			}
			// An empty depth passes this check. A set depth must lie in 1..36 inclusive: 0 and 37
			// are rejected, while 1 and 36 are accepted.
			if (settings.DepthInMonths.Value.HasValue && (settings.DepthInMonths.Value < 1 || settings.DepthInMonths.Value > 36))
			{
				ShowWarning("Глубина поиска должна быть больше 0 и не превышать 36 месяцев");
				settingsTabPage.Select();
				return false;
			}
			if (!freezingTypeComboRef.IsValueCorrect())
			{
				ShowWarning("Задано некорректное значение в настройке \"Тип заморозки\". Доступные значения: " + Enum.GetNames(typeof(FreezingType)).Join(", "));
				settingsTabPage.Select();
				return false;
			}
			if (!scaleRatioComboRef.IsValueCorrect())
			{
				// The valid values listed here are the ratio ids, not their display names.
				ShowWarning("Задано некорректное значение в настройке \"Соотношения шкал\". Доступные значения: " + (_scaleRatios.Select(r => r.ToString())).Join(", "));
				settingsTabPage.Select();
				return false;
			}
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			// The container holds only the tool tip. The child controls are disposed by the base
			// Form when base.Dispose runs.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The settings tab is added first and SelectedIndex is 0, so the form opens on it.
		/// tlpSettings has a fixed 225-pixel label column and a stretching input column. It has
		/// eight 35-pixel rows for label and input pairs, and a last 20-pixel row holds the
		/// scale-ratio link, which spans both columns.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			toolTip = new ToolTip(components);
			okCancelHelp1 = new OkCancelHelp();
			tabControl1 = new TabControl();
			settingsTabPage = new TabPage();
			tlpSettings = new TableLayoutPanel();
			llScaleRatioDictionary = new LinkLabel();
			scaleRatioComboRef = new ComboRef();
			label8 = new Label();
			freezingTypeComboRef = new ComboRef();
			depthInMonthsTextRef = new TextRef();
			label1 = new Label();
			label3 = new Label();
			label2 = new Label();
			label7 = new Label();
			label4 = new Label();
			label6 = new Label();
			dateRef1 = new DateRef();
			label5 = new Label();
			usingTypeComboRef = new ComboRef();
			priorityAgencyComboRef = new ComboRef();
			atLeast2RACheckBoxRef = new CheckRef();
			aggTypeComboRef = new ComboRef();
			companiesTabPage = new TabPage();
			oreCompanies = new ObjectRefEdit();
			ratingsTabPage = new TabPage();
			ratingsControl1 = new RatingsControl();
			columnsTabPage = new TabPage();
			columnsControl1 = new ColumnsControl();
			outputTabPage = new TabPage();
			outputRefEdit1 = new OutputRefEdit();
			tabControl1.SuspendLayout();
			settingsTabPage.SuspendLayout();
			tlpSettings.SuspendLayout();
			companiesTabPage.SuspendLayout();
			ratingsTabPage.SuspendLayout();
			columnsTabPage.SuspendLayout();
			outputTabPage.SuspendLayout();
			SuspendLayout();

			// okCancelHelp1
			okCancelHelp1.Dock = DockStyle.Bottom;
			okCancelHelp1.Location = new Point(0, 507);
			okCancelHelp1.Margin = new Padding(1);
			okCancelHelp1.MaximumSize = new Size(0, 46);
			okCancelHelp1.MinimumSize = new Size(444, 46);
			okCancelHelp1.Name = "okCancelHelp1";
			okCancelHelp1.Size = new Size(732, 46);
			okCancelHelp1.TabIndex = 14;

			// tabControl1
			tabControl1.Controls.Add(settingsTabPage);
			tabControl1.Controls.Add(companiesTabPage);
			tabControl1.Controls.Add(ratingsTabPage);
			tabControl1.Controls.Add(columnsTabPage);
			tabControl1.Controls.Add(outputTabPage);
			tabControl1.Dock = DockStyle.Fill;
			tabControl1.Location = new Point(0, 0);
			tabControl1.Margin = new Padding(3, 2, 3, 2);
			tabControl1.Name = "tabControl1";
			tabControl1.SelectedIndex = 0;
			tabControl1.Size = new Size(732, 507);
			tabControl1.TabIndex = 15;

			// settingsTabPage
			settingsTabPage.Controls.Add(tlpSettings);
			settingsTabPage.Location = new Point(4, 25);
			settingsTabPage.Name = "settingsTabPage";
			settingsTabPage.Size = new Size(724, 478);
			settingsTabPage.TabIndex = 5;
			settingsTabPage.Text = "Параметры агрегации";
			settingsTabPage.UseVisualStyleBackColor = true;

			// tlpSettings
			tlpSettings.ColumnCount = 2;
			tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 225F));
			tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpSettings.Controls.Add(llScaleRatioDictionary, 0, 8);
			tlpSettings.Controls.Add(scaleRatioComboRef, 1, 7);
			tlpSettings.Controls.Add(label8, 0, 7);
			tlpSettings.Controls.Add(freezingTypeComboRef, 1, 6);
			tlpSettings.Controls.Add(depthInMonthsTextRef, 1, 5);
			tlpSettings.Controls.Add(label1, 0, 0);
			tlpSettings.Controls.Add(label3, 0, 1);
			tlpSettings.Controls.Add(label2, 0, 2);
			tlpSettings.Controls.Add(label7, 0, 6);
			tlpSettings.Controls.Add(label4, 0, 3);
			tlpSettings.Controls.Add(label6, 0, 5);
			tlpSettings.Controls.Add(dateRef1, 1, 0);
			tlpSettings.Controls.Add(label5, 0, 4);
			tlpSettings.Controls.Add(usingTypeComboRef, 1, 1);
			tlpSettings.Controls.Add(priorityAgencyComboRef, 1, 3);
			tlpSettings.Controls.Add(atLeast2RACheckBoxRef, 1, 4);
			tlpSettings.Controls.Add(aggTypeComboRef, 1, 2);
			tlpSettings.Dock = DockStyle.Fill;
			tlpSettings.Location = new Point(0, 0);
			tlpSettings.Name = "tlpSettings";
			tlpSettings.RowCount = 9;
			tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
			tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
			tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
			tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
			tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
			tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
			tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
			tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
			tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			tlpSettings.Size = new Size(724, 478);
			tlpSettings.TabIndex = 38;

			// llScaleRatioDictionary
			llScaleRatioDictionary.AutoSize = true;
			tlpSettings.SetColumnSpan(llScaleRatioDictionary, 2);
			llScaleRatioDictionary.Location = new Point(3, 285);
			llScaleRatioDictionary.Margin = new Padding(3, 5, 0, 0);
			llScaleRatioDictionary.Name = "llScaleRatioDictionary";
			llScaleRatioDictionary.Size = new Size(421, 16);
			llScaleRatioDictionary.TabIndex = 42;
			llScaleRatioDictionary.TabStop = true;
			llScaleRatioDictionary.Text = "Выгрузить на лист справочник соотношения рейтинговых шкал";

			// scaleRatioComboRef
			scaleRatioComboRef.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			scaleRatioComboRef.DropDownStyle = ComboBoxStyle.DropDownList;
			scaleRatioComboRef.Location = new Point(228, 248);
			scaleRatioComboRef.Margin = new Padding(3, 2, 3, 2);
			scaleRatioComboRef.Name = "scaleRatioComboRef";
			scaleRatioComboRef.NullText = "<пусто>";
			scaleRatioComboRef.Size = new Size(493, 28);
			scaleRatioComboRef.SplitSizeType = SizeType.Percent;
			scaleRatioComboRef.SplitWidth = 50F;
			scaleRatioComboRef.TabIndex = 31;

			// label8
			label8.Anchor = AnchorStyles.Left;
			label8.AutoSize = true;
			label8.Location = new Point(3, 254);
			label8.Name = "label8";
			label8.Size = new Size(131, 16);
			label8.TabIndex = 37;
			label8.Text = "Соотношение шкал";

			// freezingTypeComboRef
			freezingTypeComboRef.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			freezingTypeComboRef.DropDownStyle = ComboBoxStyle.DropDownList;
			freezingTypeComboRef.Location = new Point(228, 213);
			freezingTypeComboRef.Margin = new Padding(3, 2, 3, 2);
			freezingTypeComboRef.Name = "freezingTypeComboRef";
			freezingTypeComboRef.NullText = "<не применять>";
			freezingTypeComboRef.Size = new Size(493, 28);
			freezingTypeComboRef.SplitSizeType = SizeType.Percent;
			freezingTypeComboRef.SplitWidth = 50F;
			freezingTypeComboRef.TabIndex = 32;

			// depthInMonthsTextRef
			depthInMonthsTextRef.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			depthInMonthsTextRef.BackColor = SystemColors.Window;
			depthInMonthsTextRef.Location = new Point(228, 178);
			depthInMonthsTextRef.Margin = new Padding(3, 2, 3, 2);
			depthInMonthsTextRef.Name = "depthInMonthsTextRef";
			depthInMonthsTextRef.Size = new Size(493, 28);
			depthInMonthsTextRef.SplitSizeType = SizeType.Percent;
			depthInMonthsTextRef.SplitWidth = 50F;
			depthInMonthsTextRef.TabIndex = 33;

			// label1
			label1.Anchor = AnchorStyles.Left;
			label1.AutoSize = true;
			label1.Location = new Point(3, 9);
			label1.Name = "label1";
			label1.Size = new Size(110, 16);
			label1.TabIndex = 16;
			label1.Text = "Дата агрегации";

			// label3
			label3.Anchor = AnchorStyles.Left;
			label3.AutoSize = true;
			label3.Location = new Point(3, 44);
			label3.Name = "label3";
			label3.Size = new Size(156, 16);
			label3.TabIndex = 25;
			label3.Text = "Учет иностранных КРА";

			// label2
			label2.Anchor = AnchorStyles.Left;
			label2.AutoSize = true;
			label2.Location = new Point(3, 79);
			label2.Name = "label2";
			label2.Size = new Size(120, 16);
			label2.TabIndex = 22;
			label2.Text = "Метод агрегации";

			// label7
			label7.Anchor = AnchorStyles.Left;
			label7.AutoSize = true;
			label7.Location = new Point(3, 219);
			label7.Name = "label7";
			label7.Size = new Size(107, 16);
			label7.TabIndex = 36;
			label7.Text = "Тип заморозки";

			// label4
			label4.Anchor = AnchorStyles.Left;
			label4.AutoSize = true;
			label4.Location = new Point(3, 114);
			label4.Name = "label4";
			label4.Size = new Size(132, 16);
			label4.TabIndex = 28;
			label4.Text = "Приоритетное КРА";

			// label6
			label6.Anchor = AnchorStyles.Left;
			label6.AutoSize = true;
			label6.Location = new Point(3, 184);
			label6.Name = "label6";
			label6.Size = new Size(127, 16);
			label6.TabIndex = 35;
			label6.Text = "Устаревание, мес.";

			// dateRef1
			dateRef1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			dateRef1.Checked = false;
			dateRef1.Location = new Point(228, 3);
			dateRef1.Name = "dateRef1";
			dateRef1.Size = new Size(493, 28);
			dateRef1.TabIndex = 24;

			// label5
			label5.Anchor = AnchorStyles.Left;
			label5.AutoSize = true;
			label5.Location = new Point(3, 149);
			label5.Name = "label5";
			label5.Size = new Size(174, 16);
			label5.TabIndex = 34;
			label5.Text = "Оценка хотя бы от 2-х КРА";

			// usingTypeComboRef
			usingTypeComboRef.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			usingTypeComboRef.DropDownStyle = ComboBoxStyle.DropDownList;
			usingTypeComboRef.Location = new Point(228, 38);
			usingTypeComboRef.Margin = new Padding(3, 2, 3, 2);
			usingTypeComboRef.Name = "usingTypeComboRef";
			usingTypeComboRef.NullText = "<пусто>";
			usingTypeComboRef.Size = new Size(493, 28);
			usingTypeComboRef.SplitSizeType = SizeType.Percent;
			usingTypeComboRef.SplitWidth = 50F;
			usingTypeComboRef.TabIndex = 26;

			// priorityAgencyComboRef
			priorityAgencyComboRef.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			priorityAgencyComboRef.DropDownStyle = ComboBoxStyle.DropDownList;
			priorityAgencyComboRef.Location = new Point(228, 108);
			priorityAgencyComboRef.Margin = new Padding(3, 2, 3, 2);
			priorityAgencyComboRef.Name = "priorityAgencyComboRef";
			priorityAgencyComboRef.NullText = "<не применять>";
			priorityAgencyComboRef.Size = new Size(493, 28);
			priorityAgencyComboRef.SplitSizeType = SizeType.Percent;
			priorityAgencyComboRef.SplitWidth = 50F;
			priorityAgencyComboRef.TabIndex = 29;

			// atLeast2RACheckBoxRef
			atLeast2RACheckBoxRef.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			atLeast2RACheckBoxRef.Checked = false;
			atLeast2RACheckBoxRef.Location = new Point(228, 143);
			atLeast2RACheckBoxRef.Name = "atLeast2RACheckBoxRef";
			atLeast2RACheckBoxRef.Size = new Size(493, 29);
			atLeast2RACheckBoxRef.TabIndex = 40;

			// aggTypeComboRef
			aggTypeComboRef.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			aggTypeComboRef.DropDownStyle = ComboBoxStyle.DropDownList;
			aggTypeComboRef.Location = new Point(228, 72);
			aggTypeComboRef.Margin = new Padding(3, 2, 3, 2);
			aggTypeComboRef.Name = "aggTypeComboRef";
			aggTypeComboRef.NullText = "<пусто>";
			aggTypeComboRef.Size = new Size(493, 31);
			aggTypeComboRef.SplitSizeType = SizeType.Percent;
			aggTypeComboRef.SplitWidth = 50F;
			aggTypeComboRef.TabIndex = 41;

			// companiesTabPage
			companiesTabPage.Controls.Add(oreCompanies);
			companiesTabPage.Location = new Point(4, 25);
			companiesTabPage.Margin = new Padding(3, 2, 3, 2);
			companiesTabPage.Name = "companiesTabPage";
			companiesTabPage.Size = new Size(724, 478);
			companiesTabPage.TabIndex = 1;
			companiesTabPage.Text = "Компании";
			companiesTabPage.UseVisualStyleBackColor = true;

			// oreCompanies
			oreCompanies.Dock = DockStyle.Fill;
			oreCompanies.Location = new Point(0, 0);
			oreCompanies.Margin = new Padding(0);
			oreCompanies.Name = "oreCompanies";
			oreCompanies.Size = new Size(724, 478);
			oreCompanies.TabIndex = 0;

			// ratingsTabPage
			ratingsTabPage.Controls.Add(ratingsControl1);
			ratingsTabPage.Location = new Point(4, 25);
			ratingsTabPage.Margin = new Padding(3, 2, 3, 2);
			ratingsTabPage.Name = "ratingsTabPage";
			ratingsTabPage.Size = new Size(724, 478);
			ratingsTabPage.TabIndex = 3;
			ratingsTabPage.Text = "Рейтинги";
			ratingsTabPage.UseVisualStyleBackColor = true;

			// ratingsControl1
			ratingsControl1.Dock = DockStyle.Fill;
			ratingsControl1.Location = new Point(0, 0);
			ratingsControl1.Name = "ratingsControl1";
			ratingsControl1.Size = new Size(724, 478);
			ratingsControl1.TabIndex = 0;

			// columnsTabPage
			columnsTabPage.Controls.Add(columnsControl1);
			columnsTabPage.Location = new Point(4, 25);
			columnsTabPage.Margin = new Padding(4);
			columnsTabPage.Name = "columnsTabPage";
			columnsTabPage.Size = new Size(724, 478);
			columnsTabPage.TabIndex = 4;
			columnsTabPage.Text = "Поля";
			columnsTabPage.UseVisualStyleBackColor = true;

			// columnsControl1
			columnsControl1.CodesSource = InputSource.UI;
			columnsControl1.ColsetsVisible = true;
			columnsControl1.DisplayMember = default(HeaderTypes);
			columnsControl1.Dock = DockStyle.Fill;
			columnsControl1.HeaderCase = default(HeaderCaseEnum);
			columnsControl1.Location = new Point(0, 0);
			columnsControl1.Margin = new Padding(5);
			columnsControl1.Name = "columnsControl1";
			columnsControl1.Size = new Size(724, 478);
			columnsControl1.TabIndex = 0;
			columnsControl1.UseTips = false;

			// outputTabPage
			outputTabPage.Controls.Add(outputRefEdit1);
			outputTabPage.Location = new Point(4, 25);
			outputTabPage.Name = "outputTabPage";
			outputTabPage.Padding = new Padding(3);
			outputTabPage.Size = new Size(724, 478);
			outputTabPage.TabIndex = 6;
			outputTabPage.Text = "Вывод";
			outputTabPage.UseVisualStyleBackColor = true;

			// outputRefEdit1
			outputRefEdit1.Dock = DockStyle.Fill;
			outputRefEdit1.Location = new Point(3, 3);
			outputRefEdit1.Margin = new Padding(3, 2, 3, 2);
			outputRefEdit1.Name = "outputRefEdit1";
			outputRefEdit1.Size = new Size(718, 472);
			outputRefEdit1.TabIndex = 0;

			// CompanyAggregatedRatingsForm
			AutoScaleDimensions = new SizeF(8F, 16F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(732, 553);
			Controls.Add(tabControl1);
			Controls.Add(okCancelHelp1);
			Margin = new Padding(4);
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new Size(750, 600);
			Name = "CompanyAggregatedRatingsForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Агрегированные рейтинги по компаниям";
			tabControl1.ResumeLayout(false);
			settingsTabPage.ResumeLayout(false);
			tlpSettings.ResumeLayout(false);
			tlpSettings.PerformLayout();
			companiesTabPage.ResumeLayout(false);
			ratingsTabPage.ResumeLayout(false);
			columnsTabPage.ResumeLayout(false);
			outputTabPage.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
