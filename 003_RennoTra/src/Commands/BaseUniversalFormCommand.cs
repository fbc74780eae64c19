/*
 * Runs a command through one shared nonmodal settings form taken from the container. ShowForm
 * loads the settings, wires the form's success, validation and field-list callbacks, then
 * initialises the form. On success, FinishSettings picks the output sheet, saves the settings into
 * that sheet's binding and finishes the command through the menu. The field list is shown by
 * running TFieldsCommand, whose field type is the first generic argument of its base type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using NetOffice.ExcelApi;

namespace RennoTra.Commands
{
    /// <summary>
    /// Базовый класс проводника, использующий конкретный класс конкретной формы.
    /// В использовании - связывание через OutSolution и связывание с справкой команды.
    /// </summary>
    /// <typeparam name="TSettings"></typeparam>
    /// <typeparam name="TFieldsCommand"></typeparam>
    internal abstract class BaseUniversalFormCommand<TSettings, TFieldsCommand> : BaseCommandWithSettings<TSettings>,
        ICommandWithForm
        where TSettings : class, ICommandSettings, new()
    {
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public BaseUniversalFormCommand(IUniversalFieldsProvider fieldsProvider)
        {
            _fieldsProvider = fieldsProvider;
        }

        protected virtual TSettings GetDefaultSettings(Worksheet worksheet)
        {
            return new TSettings();
        }

        protected virtual void InitSettings(TSettings settings)
        {
        }

        /// <summary>
        /// Hook behind the form's validation callback. The default accepts any settings, with no
        /// message or data.
        /// </summary>
        protected virtual (bool flag, string message, object data) ValidateSettings(TSettings settings)
        {
            return (true, null, null);
        }

        /// <summary>
        /// Отображает немодальную ("проводник") форму.
        /// </summary>
        /// <param name="worksheet">Лист Excel.</param>
        /// <param name="binding">Связка с листом excel.</param>
        /// <param name="editMode">Флаг, определяющий немодальную форму в режиме создания (true) или редактирования (false) </param>
        public bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            var form = Container.Resolve<IUniversalNonmodalForm>();
            
            form.EditMode = editMode;
            // Settings come from GetSettings with the binding and this sheet's defaults.
            // InitSettings then adjusts them before the form receives them.
            var set = GetSettings(binding, GetDefaultSettings(worksheet));
            InitSettings(set);
            if (set is IFieldsSettings fieldsSettings)
                fieldsSettings.CommandTypes = (GetType(), typeof(TFieldsCommand));
            
            SetHelpLinkAndText(form);
         
            // These callbacks cast the form's object back to TSettings, so the form must return
            // the settings type it was given.
            form.OnSuccess = (sett, ws) => FinishSettings((TSettings) sett, ws, binding);
            form.ValidateSettings = sett => ValidateSettings((TSettings) sett);
            
            // Captures the sheet the form opened on. RunFieldsCommand builds its own binding for
            // the field list.
            form.FieldsCommand = () => RunFieldsCommand(worksheet);
            form.FieldsType = FieldsType;
            
            form.InitForm(set, worksheet);

            return false;
        }

        protected IEnumerable<BaseColumns> GetCommandFields()
        {
            return _fieldsProvider.GetFields(FieldsType).Cast<BaseColumns>();
        }

        /// <summary>
        /// Получить базовые характеристики колонок по умолчанию.
        /// </summary>
        /// <typeparam name="T">Тип колонок.</typeparam>
        /// <param name="data">Отображаемые данные.</param>
        /// <param name="settings">Настройки.</param>
        /// <returns></returns>
        protected ListObjectUpdateOptions GetCommonOptions<T>(IEnumerable<T> data, IFullHeader settings)
        {
            // Narrows the provider's fields to the settings' selected codes and header type, then
            // builds update options for the given data.
            return CommandsExt.GetCommonOptions<T>(CommandsExt.GetSelectedTuple<BaseColumns>(GetCommandFields(), 
                settings.SelectedFields, settings.HeaderType), data, settings);
        }

        #region Other

        /// <summary>
        /// For example, a fields command declared as BaseFieldsCommand&lt;RatingField&gt; gives
        /// RatingField. A base type with no generic arguments makes First throw.
        /// </summary>
        private Type FieldsType => typeof(TFieldsCommand).BaseType.GetGenericArguments().First();
        
        private void RunFieldsCommand(Worksheet worksheet)
        {
            // The type-name default command name is replaced with a caption that includes this
            // command's menu name. ReplaceSheet asks for the field list on a replacement sheet.
            var bind = typeof(TFieldsCommand).GetBinding();
            if (bind.CommandName == typeof(TFieldsCommand).Name)
                bind.CommandName = $"Поля команды \"{EfirCommandMenu.GetMenuName(this)}\"";
            bind.TableAction = TableAction.ReplaceSheet;
            EfirCommandMenu.RunCommand(typeof(TFieldsCommand), worksheet, bind);
        }
        private void FinishSettings(TSettings settings, object worksheet, ListObjectBinding binding)
        {
            if (settings == null)
                return;

            var bind = binding;
            var newSheet = worksheet as Worksheet;

            Worksheet GetNewSheet()
            {
                return newSheet.GetWorkbook().AddWorksheetWithName(binding.CommandName ?? "Лист");
            }

            // ReplaceSheet overrides any output choice in the settings and always creates a new
            // sheet. The sheet is named after the binding's command name, or "Лист" when that name
            // is null.
            if (binding.TableAction == TableAction.ReplaceSheet)
            {
                newSheet = GetNewSheet();
                bind = newSheet.BindingFor(this);
            }
            else if (settings is IOutput outSolution)
            {
                //определение листа назначения
                newSheet = outSolution.NewSheet is not true
                    ? outSolution.FirstCellAddress.IsNone()
                        ? newSheet
                        : newSheet.GetRange(outSolution.FirstCellAddress)?.Worksheet ??
                          throw new Exception(
                              $"Невозможно получить диапазон по адресу {outSolution.FirstCellAddress}")
                    : GetNewSheet();
                // The destination chosen above is the form's sheet when no new sheet is requested
                // and the address is empty. It is the sheet holding FirstCellAddress when an
                // address is set, or a new sheet when NewSheet is true. An address that gives no
                // range throws.
                bind = newSheet.BindingFor(this);
            }

            // When neither branch runs, the original binding is kept and only its worksheet is set
            // to the form's sheet.
            bind.Worksheet = newSheet;

            bind.SaveObject(settings);

            newSheet.Activate();

            if (this != null)
                EfirCommandMenu.FinishCommand(this, bind);
            newSheet.SetExcelForeground();
        }

        #endregion
    }
}
