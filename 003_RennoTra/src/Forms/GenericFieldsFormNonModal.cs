/*
 * Hosts a non-modal settings dialog whose tabs each edit one part of a GenericColumnSettings
 * object. InitForm gives the worksheet and the settings to every tab control, and it removes each
 * tab whose interface the settings object does not implement. SetColumns loads the field list in
 * the background, then passes the loaded columns to the filter tab. Pressing OK passes
 * GetSettings, CheckSettings and OnSuccess to TryValidate. GetSettings merges the values from the
 * tab controls and copies the classificator and category selections back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using ExcelDna.Integration;

using RennoTra.Caches;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;

namespace RennoTra.Forms
{
    public partial class GenericFieldsFormNonModal : BaseNonmodalForm, IGenericFieldsFormNonModal
    {
        /// <summary>
        /// The MOEX provider builds the boards tree in SetBoards, and the InfoCom provider supplies
        /// the classification columns in SetClassification.
        /// </summary>
        private readonly IMoexProvider _moexProvider;
        private readonly IInfoComProvider _infoComProvider;
        private readonly IDfaProvider _dfaProvider;

        /// <summary>
        /// Chooses which classification and category columns are loaded. Set it before InitForm
        /// whenever the settings implement IClassificationSettings, because SetClassification reads
        /// its Value.
        /// </summary>
        public ClassificationType? CodesUsage { get; set; }

        /// <summary>
        /// Runs when the exchanges link is clicked; if it is null, the click does nothing.
        /// </summary>
        public Action ExchangesDictionary { get; set; }

        public Action<GenericColumnSettings, object> OnSuccess { get; set; }

        /// <summary>
        /// Holds the selection edited by ccClassification and ccCategories. GetSettings reads
        /// SelectedFields and SelectedFieldsAddress back from it.
        /// </summary>
        private class GenericFieldsSettings : BaseSettings, IFieldsSettings
        {
            public string[] SelectedFields { get; set; }
            public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
            public HeaderCaseEnum HeaderCase { get; set; }

            public string SelectedFieldsAddress { get; set; }

            public GenericFieldsSettings(string[] selected)
            {
                this.SelectedFields = selected;
            }
            /// <summary>
            /// If the ValueAddress is null, both SelectedFields and SelectedFieldsAddress stay
            /// null.
            /// </summary>
            public GenericFieldsSettings(ValueAddress<string[]> selected)
            {
                this.SelectedFields = selected?.Value;
                this.SelectedFieldsAddress = selected?.Address;
            }
        }

        private class ClassificatorsSettings : GenericFieldsSettings
        {
            public ClassificatorsSettings(ValueAddress<string[]> selected) : base(selected) { }
        }
        private class CategoriesSettings : GenericFieldsSettings
        {
            public CategoriesSettings(ValueAddress<string[]> selected) : base(selected) { }
        }

        public Action ClassificatorsDictionary { get; set; }
        public Action CategoriesDictionary { get; set; }

        /// <summary>
        /// Blocks the calling thread until the classification list arrives. Task.Run starts the
        /// async call off the UI synchronization context before the result is awaited with
        /// GetResult. Example: Instrument becomes Fintool, while Emitent is passed through
        /// unchanged; the value is then cast by number to the request enum. An empty result leaves
        /// the control's fields as they were.
        /// </summary>
        private void SetClassification(IClassificationSettings settings)
        {
            this.ccClassification.Settings = new ClassificatorsSettings(settings.ClassificatorsValueAddress);
            ClassificationType? cCode = this.CodesUsage == ClassificationType.Instrument ? ClassificationType.Fintool : this.CodesUsage;
            var classifications = Task.Run<IEnumerable<ClassificationColumnDefinition>>(async () => await _infoComProvider.GetClassificationAsync((Efir.DataHub.Models.Requests.V2.Info.ClassificationCodesUsage)cCode.Value)).GetAwaiter().GetResult();
            if (classifications.HasAny())
            {
                this.ccClassification.SetFields(classifications);
            }
        }

        /// <summary>
        /// Picks the category model from CodesUsage: Emitent, Fintool, or the Dfa type groups for
        /// null and for every other value. The load call is not awaited here, so SetFields receives
        /// whatever LoadedFields holds at that moment.
        /// </summary>
        private void SetCategories(ICategoriesSettings categoriesSettings)
        {
            if (this.CodesUsage == ClassificationType.Emitent)
                this.ccCategories.LoadColumnsInBackgroundAsync<Efir.DataHub.Models.Models.Dictionary.EmitentTypeCategoryFields>();
            else if (this.CodesUsage == ClassificationType.Fintool)
                this.ccCategories.LoadColumnsInBackgroundAsync<Efir.DataHub.Models.Models.Dictionary.FintoolTypeCategoryFields>();
            else
                this.ccCategories.LoadColumnsInBackgroundAsync<Efir.DataHub.Models.Models.Dfa.TypeGroupsFields>();

            this.ccCategories.Settings = new CategoriesSettings(categoriesSettings.CategoriesValueAddress);
            this.ccCategories.SetFields(this.ccCategories.LoadedFields);
        }

        /// <summary>
        /// Loads the MOEX board tree synchronously through Result. The cache built from it is
        /// passed to the tree view, and CheckSettings later reads it back through TreeCache.
        /// </summary>
        private void SetBoards(IBoardsTreeSettings settings)
        {
            IEnumerable<Models.UI.MoexBoardTreeRecord> tree = Task.Run<IEnumerable<Models.UI.MoexBoardTreeRecord>>(async () =>
            {
                return await _moexProvider.GetMarketsTreeAsync();
            }).Result;

            //Формируем Cache, для дальнейшего использования его компонентами, работающими с деревом, иначе каждый компонент будет пытаться построить свой кэш
            VeryLightCache<Models.ITreeRecord> tradeSiteCache = SimpleCacheFactory.CreateMoexBoardsCache(tree);

            //Кэширование id площадок и вывод Id вместо полных названий на книгу
            var ids = tradeSiteCache
                .FindItems(settings.Boards.Codes)
                .Item1
                .Values
                .Select(z => z.GetId())
                .ToTypedIds();
            // Replaces the stored codes with typed ids only when at least one code was found in
            // the cache. If none match, the codes are kept as they were.
            if(ids.Length>0)
            settings.Boards.Codes = ids;

            //Дерево далее получает дерево и Cache, построенные ранее
            this.tradeSiteTriStateTreeView.LoadTree(tree, tradeSiteCache);
            // Settings.Boards is assigned here after its codes may have been rewritten above.
            this.tradeSiteTriStateTreeView.Settings = settings.Boards;
        }

        /// <summary>
        /// The same fieldsProvider is shared by all three ColumnsControls. The classification and
        /// category controls have their defaults and header buttons turned off.
        /// </summary>
        public GenericFieldsFormNonModal(IEfirContainer requirements, IMoexProvider moexProvider, IInfoComProvider infoComProvider, IDfaProvider dfaProvider, IUniversalFieldsProvider fieldsProvider) : base(requirements)
        {
            InitializeComponent();

            this._moexProvider = moexProvider;
            this._infoComProvider = infoComProvider;
            this._dfaProvider = dfaProvider;

            this.columnsControl1.FieldsProvider = ccClassification.FieldsProvider = ccCategories.FieldsProvider = fieldsProvider;

            this.llExchanges.LinkClicked += (s, e) => this.ExchangesDictionary?.Invoke();
            this.ccClassification.NoDefaults = true;
            this.ccClassification.HeaderButtonsVisible = false;
            this.ccCategories.NoDefaults = true;
            this.ccCategories.HeaderButtonsVisible = false;

            // On OK, TryValidate receives the builder, the checker and the success callback; the
            // order in which it calls them is decided inside TryValidate.
            okCancelHelp1.OnOk += () => this.TryValidate(this.GetSettings, this.CheckSettings, this.OnSuccess);
            this.labCategColour.BackColor = ClassificationColors.CategoriesColor;
            this.labClassColour.BackColor = ClassificationColors.ClassificatorsColor;
            this.llCategories.LinkClicked += (s, e) => this.CategoriesDictionary?.Invoke();
            this.llClassificators.LinkClicked += (s, e) => this.ClassificatorsDictionary?.Invoke();
        }

        /// <summary>
        /// The column load finishes on the UI synchronization context, so the filter control is
        /// only touched on the UI thread. The filter's Model and cache type are set at once,
        /// without waiting for the columns.
        /// </summary>
        public void SetColumns<T>(Func<BaseColumns, bool> filter = null)
        {
            // Выводим колоночки в фон, чтобы форма открывалось быстрее
            this.columnsControl1.LoadColumnsInBackgroundAsync<T>(filter).ContinueWith(async task =>
                    {
                        var columns = await task;
                        // The form may be closed before the background load completes; in that
                        // case the loaded columns are dropped.
                        if (!this.IsDisposed && !this.Disposing)
                            this.filterControl1.Columns = columns;
                    }, TaskScheduler.FromCurrentSynchronizationContext());
            
            this.filterControl1.Model = typeof(T).GetPropertiesDict();
            var cacheType = EfirContainer.Resolve<CacheFactory>().GetCacheType<T>();
            // A null cache type leaves the filter's cache type unset.
            if (cacheType != null)
                this.filterControl1.SetCacheType(cacheType.Value);
        }

        // для отложенной загрузки
        public void InitForm(GenericColumnSettings settings, object worksheet)
        {
            this.outputRefEdit1.EditMode = EditMode;
            // The worksheet is handed to the five worksheet-aware controls before any of them
            // receives its settings.
            CommonFunc.SetWorksheet(new IWorksheet[] { columnsControl1, ccClassification, ccCategories, tradeSiteTriStateTreeView, outputRefEdit1 }, worksheet);
            this.columnsControl1.Settings = settings;

            // Each optional tab is either filled from the matching interface or removed. For
            // example, settings that implement only IOutput keep just the Fields and Output tabs.
            if (settings is IBoardsTreeSettings boards)
                this.SetBoards(boards);
            else
                this.tabControl1.TabPages.Remove(this.tabMarkets);

            if (settings is IFilterSettings filter)
                this.filterControl1.Settings = filter;
            else
                this.tabControl1.TabPages.Remove(this.tabFilter);

            if (settings is IClassificationSettings classification)
                this.SetClassification(classification);
            else
                this.tabControl1.TabPages.Remove(this.tabClass);

            if (settings is ICategoriesSettings categories)
                this.SetCategories(categories);
            else
                this.tabControl1.TabPages.Remove(this.tabCategories);

            if (settings is IOutput output)
                this.outputRefEdit1.Settings = output;
            else
                this.tabControl1.TabPages.Remove(this.tabOutput);
            
            // Called only after every tab has been configured or removed.
            ShowForm(worksheet);
        }        

        /// <summary>
        /// Checks run in this order: selected fields, boards, filter. The first failure switches to
        /// its tab and returns false. The boards check runs only when the settings hold at least
        /// one code, and a failed filter check shows no warning from here.
        /// </summary>
        public bool CheckSettings(GenericColumnSettings settings)
        {
            if (!SettingsValidator.TryValidateSelectedFields(settings, out var error))
            {
                this.tabControl1.SelectTab("tabFields");
                this.ShowWarning(error);
                return false;
            }

            if (settings is IBoardsTreeSettings && (settings as IBoardsTreeSettings)?.Boards?.Codes?.HasAny() == true
                && !SettingsValidator.TryValidateBoardsSettings((IBoardsTreeSettings)settings, this.tradeSiteTriStateTreeView.TreeCache, out error))
            {
                this.tabControl1.SelectTab("tabMarkets");
                this.ShowWarning(error);
                return false;
            }

            if (settings is IFilterSettings && !this.filterControl1.IsFilterValid())
            {
                this.tabControl1.SelectTab("tabFilter");
                return false;
            }

            return true;
        }

        public GenericColumnSettings GetSettings()
        {
            // Merges the settings from the fields, filter, tree and output controls into one
            // object.
            GenericColumnSettings complete = CommonFunc.CombineSettings(this.columnsControl1.Settings as GenericColumnSettings
                , filterControl1.Settings, this.tradeSiteTriStateTreeView.Settings, outputRefEdit1.Settings);

            // When CodesUsage is null, the classificator and category addresses are left as
            // CombineSettings returned them.
            if (this.CodesUsage.HasValue)
            {
                if(complete is IClassificationSettings ics)
                {
                    var settings = this.ccClassification.Settings as GenericFieldsSettings;
                    ics.ClassificatorsValueAddress = new ValueAddress<string[]> { Address = settings.SelectedFieldsAddress, Value = settings.SelectedFields };
                }
            }

            if (this.CodesUsage.HasValue)
            {
                if (complete is ICategoriesSettings icts)
                {
                    var settings = this.ccCategories.Settings as GenericFieldsSettings;
                    icts.CategoriesValueAddress = new ValueAddress<string[]> { Address = settings.SelectedFieldsAddress, Value = settings.SelectedFields };
                }
            }

            return complete;
        }
    }
}
