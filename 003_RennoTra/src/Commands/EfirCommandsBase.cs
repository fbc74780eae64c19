/*
 * Base classes for the add-in's worksheet commands. BaseCommandWithSettings gives typed settings
 * to its subclasses. Its untyped entry points cast and then delegate to the typed ones.
 * ShowModalForm loads the settings stored on the binding, shows a form over them and saves what
 * the form returns; a new worksheet is created only at that save. BaseFieldsCommand shows field
 * lists through the generic fields form. BaseFileDictionary copies the first sheet of a workbook
 * resource into the user's workbook. BaseModelFieldsCommand lists a model's field codes and names.
 */
using Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static RennoTra.Commands.CommandsExt;

namespace RennoTra.Commands
{
    /// <summary>
    /// TSettings must be a class with a parameterless constructor, so fresh defaults can be created
    /// whenever a binding holds no saved settings.
    /// </summary>
    internal abstract class BaseCommandWithSettings<TSettings> : ICommandWithUpdate, ICommandWithSettings where TSettings : class, new()
    {
        /// <summary>
        /// This is a static field in a generic type, so it is resolved once for each constructed
        /// type. It is resolved at type initialization, which means the container must already hold
        /// IAppSettings before any subclass is first touched.
        /// </summary>
        private static readonly string _baseHelpUrl = Container.Resolve<IAppSettings>().DocumentationBaseUrl;

        public abstract Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(TSettings settings);

        public object GetNewSettings()
        {
            return new TSettings();
        }

        /// <summary>
        /// The cast throws InvalidCastException for an object of another type; a null passes
        /// through as a null TSettings.
        /// </summary>
        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(object settings)
        {
            return GetUpdateOptionsAsync((TSettings)settings);
        }

        protected static string GetHelpLink(string helpFileName)
        {
            // Trim('/') removes slashes at both ends before the path is appended, so a base of
            // "docs/" with "Foo" gives "docs/#/commands/Foo".
            return _baseHelpUrl.Trim('/') + "/#/commands/" + helpFileName;
        }

        protected void SetHelpLinkAndText(IForm form, string helpLink = null)
        {
            // With no explicit link, the help page is named after the runtime class name, so
            // renaming a subclass changes its help page.
            form.HelpLink = helpLink ?? GetHelpLink(GetType().Name);
            form.Text = EfirCommandMenu.GetMenuName(this);
        }

        /// <summary>
        /// Hook that runs after the help link and title are set and before the settings reach the
        /// form; it does nothing by default.
        /// </summary>
        protected virtual void SetModalForm(IForm form)
        {
        }

        /// <summary>
        /// Shows the command's modal form over the settings saved with the binding (or new ones)
        /// and saves the settings the user confirmed; false when the form was cancelled.
        /// </summary>
        protected bool ShowModalForm<TForm>(ListObjectBinding binding, string helpLink = null) where TForm : IModalForm<TSettings>
        {
            var form = Container.Resolve<TForm>();
            SetHelpLinkAndText(form, helpLink);
            SetModalForm(form);
            // A null result from SetAndGetSettings is treated as a cancel, and SaveSettings then
            // returns false without touching the binding.
            return SaveSettings(binding, form.SetAndGetSettings(GetSettings(binding)));
        }

        private bool SaveSettings<T>(ListObjectBinding binding, T settings) where T : class
        {
            if (settings == null)
                return false;

            // The new worksheet is added only after the form is confirmed, so a cancel leaves the
            // workbook unchanged. The binding is pointed at the new sheet, which is named after
            // the command.
            if (binding.TableAction == TableAction.MakeNewWorksheet)
            {
                binding.Worksheet = binding.Worksheet
                    .GetWorkbook()
                    .AddWorksheetWithName(binding.CommandName);
                binding.WorksheetAdded = true;
            }

            return binding.SaveObject(settings);

        }

        protected TSettings GetSettings(ListObjectBinding binding, TSettings defaultSettings = null)
        {
            // The given defaults, or a new TSettings when none are given, are the fallback that
            // GetObject uses.
            return binding.GetObject<TSettings>(defaultSettings ?? new TSettings());
        }

        /// <summary>
        /// Starts another command against the active sheet, always asking it to place its table on
        /// a new worksheet.
        /// </summary>
        protected void RunCommand<TCommand>()
        {
            var worksheet = ExcelAppExtensions.GetExcel().GetActiveSheet();
            var binding = typeof(TCommand).GetBinding();
            binding.TableAction = TableAction.MakeNewWorksheet;
            binding.Worksheet = worksheet;
            EfirCommandMenu.RunCommand(typeof(TCommand), worksheet, binding);
        }

        protected void FinishPaging<T>(ListObjectBinding binding, ListObjectUpdateOptions options, IEnumerable<T> data)
        {
            // The data is materialized into an object array, and its element type is recorded so
            // that paging can still tell what the rows are.
            options.Data = data.Cast<object>().ToArray();
            options.DataType = typeof(T);
            EfirCommandMenu.AddPagingResult(binding, options, this);
        }
    }

    #region Команды-справочники полей выгрузки

    internal abstract class BaseFieldsCommand<TFields> : BaseCommandWithSettings<GenericColumnSettings>, ICommandWithForm where TFields : new()
    {
        private const string FIELDS_CMD_HELP_FILE = "CommandFields";
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public BaseFieldsCommand(IUniversalFieldsProvider fieldsProvider)
        {
            _fieldsProvider = fieldsProvider;
        }

        public bool ShowForm(NetOffice.ExcelApi.Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            // Only a new run forces a new worksheet; in edit mode the binding keeps its existing
            // table action.
            if (!editMode)
                binding.TableAction = TableAction.MakeNewWorksheet;

            // The subclasses listed here have their own help pages named after the class; every
            // other fields command shares the CommandFields page.
            var helpFile = this is LoadMainReferenceFields or CompanyFieldsDictionary or TradingInstrumentsFieldsCmd or BondCalcFieldsCmd or BondCalculatorFieldsDictionary or BondDateFields or DictionariesHandler.CompanyRatingsCustomAggFields or EndOfDayFieldsCmd or RatingAggRoleForSecurityFieldsCmd ?
                GetHelpLink(GetType().Name) :
                GetHelpLink(FIELDS_CMD_HELP_FILE);

            return this.ShowModalForm<IGenericFieldsForm>(binding, helpLink: helpFile);
        }

        /// <summary>
        /// The cast holds because ShowForm opens only IGenericFieldsForm through ShowModalForm.
        /// </summary>
        protected override void SetModalForm(IForm form)
        {
            ((IGenericFieldsForm)form).Columns = GetSelfModel();
        }

        public override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(GenericColumnSettings settings)
        {
            var tuple = CommandsExt.GetSelectedTuple(GetSelfModel(), settings.SelectedFields, settings.HeaderType);
            var options = new ListObjectUpdateOptions(_fieldsProvider.GetFields<TFields>())
            {
                Fields = settings.SelectedFields ?? tuple.ModelFields,
                Captions = tuple.Captions,
                Tooltips = tuple.Tooltips,
                Formats = tuple.Formats, 
                TooltipsUsage = CommandsExt.GetTooltipsUsage(settings)
            };
            return Task.FromResult(options);
        }

        private IEnumerable<GenericColumnDefinition> GetSelfModel()
        {
            // A TFields that derives from BaseColumns describes itself. Otherwise the model is
            // taken from the first provider field, or from an empty definition when the provider
            // returns none.
            if (!(new TFields() is BaseColumns columns))
                return (_fieldsProvider.GetFields<TFields>().FirstOrDefault() ?? new GenericColumnDefinition()).GetSelfModel();

            return columns.GetSelfModel();
        }
    }

    #endregion

    #region Команды-справочники с листом файла шаблона

    internal abstract class BaseFileDictionary : ICustomUpdateCommand, ICommandWithUpdate, INonbindableCommand
    {
        private readonly IResourceFieldsProvider _resourceProvider;

        protected abstract string FileName { get; }

        public BaseFileDictionary(IResourceFieldsProvider resourceProvider)
        {
            _resourceProvider = resourceProvider;        
        }

        public void CustomUpdate(ListObjectBinding binding, ListObjectUpdateOptions options)
        {
            // The sheet name is picked against the target workbook before the copy, so the copy
            // does not clash with existing names.
            var workbook = OpenWorkbook(binding.Worksheet.Application, FileName);
            var worksheet = (NetOffice.ExcelApi.Worksheet)workbook.Worksheets[1];

            worksheet.Name = binding.Worksheet
                .GetWorkbook()
                .GetNextWorksheetName(binding.CommandName);

            try
            {
                // Copy(before) places the copy ahead of the binding's worksheet in the active
                // workbook.
                worksheet.Copy(binding.Worksheet);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                var message = $"Не удалось скопировать лист \"{worksheet.Name}\" в активную книгу, возможно она защищена от изменений.";

                // The message box appears only while Excel alerts are on, but the exception is
                // thrown in both cases so the caller sees the failure.
                if (workbook.Application.DisplayAlerts)
                    UI.MessageBox.ShowError(message);

                throw new Exception(message);
            }

            // удаление материнской книги
            string fileFullName = workbook.FullName;
            // The workbook is closed without saving before the delete, because the temporary file
            // cannot be removed while Excel holds it open.
            workbook.Close(false);
            System.IO.File.Delete(fileFullName);
        }

        private NetOffice.ExcelApi.Workbook OpenWorkbook(NetOffice.ExcelApi.Application app, string fileName)
        {
            var bytes = _resourceProvider.GetBinary(fileName);
            // The resource is written to the temp folder as fileName plus ".xlsx". Any copy left
            // there is deleted first, so the bytes always come from the current resource.
            var uriTemp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName) + ".xlsx";

            if (System.IO.File.Exists(uriTemp))
                System.IO.File.Delete(uriTemp);

            System.IO.File.WriteAllBytes(uriTemp, bytes);
            return app.Workbooks.Open(uriTemp, false, false);
        }

    }

    #endregion


    #region Команды-справочники полей выгрузки на основе модели

    internal abstract class BaseModelFieldsCommand<T> : IListUpdateCommand
    {
        private readonly IModelFieldsProvider _provider;

        public BaseModelFieldsCommand(IModelFieldsProvider provider)
        {
            _provider = provider;
        }

        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            // Each field value is cast to BaseColumns, so a provider value of another type throws.
            // The captions go to the UI only, and the columns are auto-fitted.
            return Task.FromResult<ListObjectUpdateOptions>(new ListObjectUpdateOptions<ModelField>(
                _provider.GetFields<T>().Values.Select(v => new ModelField() { Field = ((BaseColumns)v).Code, Caption = ((BaseColumns)v).NameRus }))
            {
                CaptionsUsage = DataUsage.OnlyUI,
                AutoFitColumns = true
            });
        }

        /// <summary>
        /// A two-column row type that holds a field code and its Russian name.
        /// </summary>
        private class ModelField : Efir.DataHub.Models.Models.IFields
        {
            [System.ComponentModel.Description("Код")]
            public string Field { get; set; }

            [System.ComponentModel.Description("Наименование")]
            public string Caption { get; set; }
        }
    }

    #endregion
}
