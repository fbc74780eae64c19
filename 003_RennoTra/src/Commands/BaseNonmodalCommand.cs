using System;
using Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using NetOffice.ExcelApi;


namespace RennoTra.Commands
{
    /// <summary>
    /// Базовый класс для немодальных команд, связыванием форма-команда через outSolution (не по имени). Полу устаревшая реализация.
    /// </summary>
    /// <typeparam name="TForm"></typeparam>
    /// <typeparam name="TSettings"></typeparam>
    /// <typeparam name="TFieldsCommand"></typeparam>
    internal abstract class BaseNonmodalCommand<TForm, TSettings, TFieldsCommand> : BaseCommandWithSettings<TSettings>, IBaseNonmodalCommand
        where TForm : IEditableForm
        where TSettings : class, ICommandSettings, new()
        where TFieldsCommand : IEfirCommand
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; the help button then does
        /// nothing, because the call goes through "?.".
        /// </summary>
        private readonly IUniversalFieldsProvider _fieldsProvider;

        /// <summary>
        /// Used as the fallback when the binding holds no saved settings; the base returns an empty
        /// TSettings.
        /// </summary>
        protected virtual TSettings GetDefaultSettings(Worksheet worksheet)
        {
            return new TSettings();
        }

        /// <summary>
        /// Hook that runs before InitForm, so values set on the form here are in place when the
        /// form reads its settings.
        /// </summary>
        protected virtual void SetForm(TForm form, TSettings settings, Worksheet worksheet)
        {
        }

        public BaseNonmodalCommand()
        {}
        
        public BaseNonmodalCommand(IUniversalFieldsProvider fieldsProvider)
        {
            _fieldsProvider = fieldsProvider;
        }

        /// <summary>
        /// Отображает немодальную ("проводник") форму.
        /// </summary>
        /// <param name="worksheet">Лист Excel.</param>
        /// <param name="binding">Связка с листом excel.</param>
        /// <param name="editMode">Флаг, определяющий немодальную форму в режиме создания (true) или редактирования (false) </param>
        public bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            //если форма с таким названием и ассоциацией уже существует то именно она и будет отображаться
            if (FormsController.IsFormLoaded(typeof(TForm), EfirCommandMenu.GetMenuName(this))) return false;
            // The form is resolved from the container, so each open gets whatever instance the
            // container's registration yields.
            var form = Container.Resolve<TForm>();

            form.EditMode = editMode;
            // Saved settings of the binding win over the defaults, which is how edit mode reopens
            // with the previous choices.
            var settings = GetSettings(binding, GetDefaultSettings(worksheet));
            if (settings is IFieldsSettings fieldsSettings)
                fieldsSettings.CommandTypes = (GetType(), typeof(TFieldsCommand));

            //регистрация кнопки справки
            if (form is IFieldsDictionary fieldsDictionary)
                fieldsDictionary.ShowFieldsDictionary = () => _fieldsProvider?.RunFieldsCommand((GetType(), typeof(TFieldsCommand)));
            // Help link and text are set before InitForm so the form can show them when it first
            // draws.
            SetHelpLinkAndText(form);

            SetForm(form, settings, worksheet);

            // Case order matters: a form implementing several of these interfaces gets the
            // settings type of the first case it matches. A form matching none is never
            // initialised, yet false is still returned.
            switch (form)
            {
                case IOrganizersByIdsSettingsForm _:
                    InitForm<BaseOrganizersByIdsSettings>();
                    break;
                case IObjectsPeriodFieldsSettingsForm _:
                    InitForm<ObjectsPeriodFieldsSettings>();
                    break;
                // Общие формы выбора и задания параметров вычислений полей
                case ISelectObjectsForm _:
                    InitForm<GenericAddressSettings>();
                    break;
                case IGenericFieldsFormNonModal _:
                    InitForm<GenericColumnSettings>();
                    break;
                case INonModalForm _:
                    InitForm<TSettings>();
                    break;
            }
            return false;
            
            //обработывает настройки
            void InitForm<T>()
            {
                // OnSuccess and InitForm are looked up by name through reflection, so renaming
                // them on a form breaks this path at run time rather than at compile time.
                var type = form.GetType();
                var prop = type.GetProperty("OnSuccess");
                // A handler the form already has is kept; only a missing one is replaced with
                // FinishSettings.
                if (prop.GetValue(form) == null)
                {
                    var genTypes = prop.PropertyType.GenericTypeArguments[0];
                    Action<object, object> method = (obj, sh) => FinishSettings((T) obj, sh, binding);
                    // The delegate is rebuilt as the property's exact delegate type, since an
                    // Action<object, object> cannot be assigned to a differently typed property.
                    // The property type must take two object parameters.
                    var del = Delegate.CreateDelegate(prop.PropertyType, method.Target, method.Method);
                    prop.SetValue(form, del);
                }

                // Throws if the form has no public InitForm(settings, worksheet) method.
                type.GetMethod("InitForm")
                    .Invoke(form, new object[] { settings, worksheet });
            }
        }

        protected void FinishSettings(object settings, object worksheet, ListObjectBinding binding)
        {
            // Null settings mean the form was cancelled; nothing is saved or written.
            if (settings == null)
                return;

            var bind = binding;
            var newSheet = worksheet as Worksheet;

            Worksheet GetNewSheet()
            {
                // Falls back to the sheet name "Лист" when the binding has no command name.
                return newSheet.GetWorkbook().AddWorksheetWithName(binding.CommandName ?? "Лист");
            }

            // ReplaceSheet takes precedence over any output choice in the settings, so field
            // reference commands always get a fresh sheet; settings without an output choice take
            // the new sheet chosen in the filled-sheet warning.
            if (binding.TableAction == TableAction.ReplaceSheet
                || binding.TableAction == TableAction.AddNewSheet && settings is not IOutput)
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
                // The binding is taken from the destination sheet, so the table is tied to the
                // sheet it lands on and not to the one the form was opened from.
                bind = newSheet.BindingFor(this);
            }

            bind.Worksheet = newSheet;

            // Settings are saved before FinishCommand so that the command reads them back from the
            // binding.
            bind.SaveObject(settings);

            newSheet.Activate();

            if (this != null)
                EfirCommandMenu.FinishCommand(this, bind);
            // Brings Excel to the front after the non-modal form, so the user sees the result.
            newSheet.SetExcelForeground();
        }

    }


    /// <summary>
    /// Упрощенная демонстрация немодальной формы. Не привязана к ListObject и нужна только для отображения справочной информации. 
    /// </summary>
    internal abstract class BaseNonmodalSystemCommand : IBaseNonmodalCommand, INonbindableCommand
    {
        protected BaseNonmodalSystemCommand()
        {
        }
        /// <summary>
        /// Commands of this kind only show reference information; they get no binding and no edit
        /// mode.
        /// </summary>
        public abstract void ShowForm(Worksheet worksheet);

        public bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            ShowForm(worksheet);
            // Always false, the same as the bound commands.
            return false;
        }
    }
}
