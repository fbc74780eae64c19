/*
 * Lets COM code run a ribbon command against a worksheet. SetParameter fills the command's
 * settings object, and Execute stores that object into the sheet's binding, so parameters must be
 * set before Execute. Execute resolves the target sheet and gets update options from
 * EfirCommandMenu. It then reports a failure to the sheet and log, hands paging to the pagers
 * form, or refreshes the sheet's list object with screen updating suspended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using Common;
using RennoTra.Commands;
using RennoTra.Log;
using RennoTra.UI;
using NetOffice.ExcelApi;
using RennoTra.UI.PagingForm;
using Application = NetOffice.ExcelApi.Application;

namespace RennoTra
{
	[Guid("35A15974-28F2-415E-A603-59FB34C8CCED")]
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), Description("Класс для запуска команд меню риббона")]
	public class EfirRibbonCommand : IEfirRibbonCommand
	{
		private readonly IEfirCommand _command;
		private readonly object _settings;
		private readonly Dictionary<string, PropertyInfo> _settingsProps;
        private readonly IAddInLogger _logger = Container.Resolve<IAddInLogger>();

		/// <summary>
		/// Only commands with settings get a settings object and its property map; for other
		/// commands both stay null and SetParameter does nothing.
		/// </summary>
		internal EfirRibbonCommand(IEfirCommand command)
		{
			_command = command;

			if (command is ICommandWithSettings commandWithSettings)
			{
				_settings = commandWithSettings.GetNewSettings();
				_settingsProps = _settings.GetType().GetPropertiesDict();
			}
		}

		/// <summary>
		/// targetSheet may be null for the active sheet, a name or index into the active workbook's
		/// worksheets, or a sheet object itself.
		/// </summary>
		public void Execute(object targetSheet = null)
		{
			using var excel = ExcelAppExtensions.GetExcel();
            var ws = GetWorksheet(excel);
            if (ws is null)
                return;

            var binding = GetBinding(ws);
            var settings = GetSettings(binding);
            // A null result means there is nothing to update, and Execute ends without a message.
            var updateOptions = Task.Run(async () => await EfirCommandMenu.GetOptionsAsync(_command, binding, settings, EfirCommandMenu.CommandMode.New)).Result;
            if (updateOptions == null)
                return;
            
            
            // Missing options mark a failure. A CommandException is unwrapped to its inner
            // exception, and the message goes both to the sheet and to the log.
            if (updateOptions.Options == null)
            {
                string errorMessage = $"Вызов {nameof(EfirRibbonCommand)} для команды \"{updateOptions.Binding.CommandName}\" завершился ошибкой";
                Exception exception = updateOptions.Exception is CommandException commandException ? commandException.InnerException : updateOptions.Exception;
                EfirCommandMenu.AddMessageToSheet(updateOptions.Binding, updateOptions.Binding.Worksheet, $"{errorMessage}: {exception.FullMessage()}", true);
                _logger.ErrorException(errorMessage, exception);
                return;
            }
            
            // A page fetcher delivers the data itself through the pagers form, so the list-object
            // update below is skipped.
            if (updateOptions.Options.PageFetcher != null)
            {
                EfirCommandMenu.PreparePagersForm(excel.Hwnd);
                updateOptions.Options.PageFetcher(binding, updateOptions.Options, PagersConsole.PagersForm);
                return;
            }
            using (new ScreenUpdateDisabler(() => excel))
            {
                if (_command is ICustomUpdateCommand updateCommand)
                {
                    updateCommand.CustomUpdate(binding, updateOptions.Options);
                }
                else
                {
                    ws.UpdateListObject(binding, updateOptions.Options);
                }
            }

			// Any COMException while resolving the sheet, such as an unknown name or index, yields
			// null.
			Worksheet GetWorksheet(Application app)
			{
				try
				{
					if (targetSheet == null || targetSheet is string || targetSheet is int)
					{
						return (targetSheet == null
							? app.ActiveWorkbook.ActiveSheet
							: app.ActiveWorkbook.Worksheets[targetSheet]) as Worksheet;
					}

					// A sheet object passed in is found again through its parent workbook's name
					// and its index, which yields a typed Worksheet from this Excel instance.
					dynamic sheet = targetSheet;
					var workbook = app.Workbooks[sheet.Parent.Name] as Workbook;
					int index = (int)sheet.Index;
					return workbook.Worksheets[index] as Worksheet;
				}
				catch (COMException)
				{
					return null;
				}
			}
		}

		 /// <summary>
		 /// The current settings are saved into the binding before it is returned, so GetSettings
		 /// reads back what SetParameter wrote.
		 /// </summary>
		 private ListObjectBinding GetBinding(Worksheet ws)
		 {
			var binding = ws.BindingFor(_command.GetType());
			if (_settings != null)
			{
				binding.SaveObject(_settings);
			}
			
			binding.WsName = ws.Name; // нужна для тех случаев, когда имя листа указано пользователем (GetBinding вернет binding только по имени команды без указания листа - это проблема для команд, которые находятся в разных книгах, но при этом внутренне имя листа совпадает - в этом случае можно будет сделать разделение по WsName) 

			return binding;
		}
		

		/// <summary>
		/// Prefers the settings stored in the binding and falls back to fresh ones from the
		/// command; commands without settings get null.
		/// </summary>
		private object GetSettings(ListObjectBinding binding)
		{
			if (!(_command is ICommandWithSettings commandWithSettings)) return null;

			var bindingSettings = binding.GetSettings(commandWithSettings);

			return bindingSettings ?? commandWithSettings.GetNewSettings();
		}

		public void SetParameter(string name, object value)
		{
			SetParameter(_settings, _settingsProps, name, value);
		}

		/// <summary>
		/// name is either a property ("period") or a two-part path ("curve.name"), and any parts
		/// after the second are ignored. For "curve.name" the code reads the object held in curve,
		/// sets its name property, then writes that object back.
		/// </summary>
		internal static void SetParameter(object settings, Dictionary<string, PropertyInfo> settingsProps, string name, object value)
		{
			if (settings == null) return;

			var nameParts = name.Split('.');
			name = nameParts[0];

			if (!settingsProps.TryGetValue(name, out var prop))
			{
				throw new ArgumentException($"У настроек {settings.GetType().Name} нет параметра {name}");
			}

			if (nameParts.Length == 1)
			{
				try
				{
					// TryAssign gets the first chance to convert and set the value, and the raw
					// value is set directly only if it declines. Any failure is rethrown with the
					// property name and value.
					if (!BaseParamsParser.TryAssign(prop, settings, value))
					{
					prop.SetValue(settings, value);
					}
				}
				catch (Exception e)
				{
					throw new Exception($"Не удалось присвоить свойству \"{name}\" значение \"{value}\" из-за ошибки: {e.FullMessage()}");
				}
				return;
			}

			// если указан путь (curve.name), то может быть параметр объектом с атрибутом
			// обрабатываем этот вариант, иначе можно будет присвоить только простой тип
			var nameProp = prop.GetValue(settings);

			var prop2 = nameProp.GetType().GetProperties().FirstOrDefault(v => v.Name.EqualsInvariant(nameParts[1]));
			if (prop2 == null)
			{
				throw new ArgumentException($"У параметра {name} нет свойства {nameParts[1]}");
			}

			// The value is parsed to the inner property's type first; a failed parse throws before
			// anything is assigned.
			if (!BaseParamsParser.TryParse(prop2.PropertyType, value, out var value2))
			{
				throw new ArgumentException($"Не удалось привести значение {value} к типу {prop2.PropertyType.Name}");
			}

			if (!BaseParamsParser.TryAssign(prop2, nameProp, value))
			{
			prop2.SetValue(nameProp, value2);
			}
			// Writing the object back matters when the property holds a value type, because
			// GetValue then returned a boxed copy.
			prop.SetValue(settings, nameProp);
		}
	}
}
