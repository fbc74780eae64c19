/*
 * Persists how an Excel table is tied to a command: names of the table, data source class and
 * method, the table action, and a Parameters map of settings JSON keyed by settings type name.
 * SaveObject writes a settings object into Parameters and hands the binding to its Worksheet;
 * GetObject, GetSettings and GetGenericSettings read it back, then fill properties that point at
 * worksheet addresses by reading those cells. GetCommandType maps the stored names to a type from
 * the RennoTra.Commands namespace, and ToJson/TryFromJson round-trip the whole binding. Worksheet
 * must be assigned before saving or resolving any address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Common;
using RennoTra.Forms;
using RennoTra.Models;
using Newtonsoft.Json;
using NetOffice.ExcelApi;
using ListObject = NetOffice.ExcelApi.ListObject;

namespace RennoTra.Commands
{
	internal class ListObjectBinding
	{
		/// <summary>
		/// Filled once by the static constructor, keyed by ClassName() of each full type name;
		/// ToDictionary throws if two types yield the same key, which would fail type
		/// initialization.
		/// </summary>
		private static readonly IDictionary<string, Type> _backwardCompatTypes;
		private string _dataSourceMethodUI;

		public string ListObjectName { get; set; }
		public string DataSourceClass { get; set; }

		/// <summary>
		/// Computed from the running add-in on each read and has no setter, so a binding read back
		/// by TryFromJson always reports the current version, not the one it was written with.
		/// </summary>
		public string Version => EfirAddin.Instance.Version.GetVersionString();

		public string DataSourceMethod { get; set; }

		public string CommandName { get; set; }

		public TableAction TableAction { get; set; }

		public string DataSourceMethodUI
		{
			get => _dataSourceMethodUI;
			// Every occurrence of "RatingQuialifier" becomes "RatingQualifier" on assignment,
			// including during JSON deserialization, so GetCommandType looks up the corrected
			// name; null stays null.
			set => _dataSourceMethodUI = value?.Replace( "RatingQuialifier", "RatingQualifier" );
		}

		public bool? AllowNewSheetSelection { get; set; }

		/// <summary>
		/// Runtime-only flag; JsonIgnore keeps it out of ToJson output.
		/// </summary>
		[JsonIgnore]
		public bool? WorksheetAdded { get; set; }

		/// <summary>
		/// Returns false only for null. Otherwise stamps the current Version onto BaseSettings,
		/// stores the JSON under the runtime type's short name (replacing any earlier entry for
		/// that type) and asks Worksheet to persist the binding.
		/// </summary>
		public bool SaveObject( object settings )
		{
			if ( settings == null )
			{
				return false;
			}

			if ( settings is BaseSettings bs )
			{
				bs.Version = Version;
			}

			var settingsJson = JsonConvert.SerializeObject( settings );

			Parameters[settings.GetType().Name] = settingsJson;

			Worksheet.SaveListObjectBinding( this );

			return true;
		}
		#region Читает одиночные объекты настроек

		public T GetObject<T>() where T : new()
		{
			return ReturnObject( new T() );
		}

		public T GetObject<T>( T defaultObject ) where T : new()
		{
			return ReturnObject( defaultObject );
		}
		#endregion

		/// <summary>
		/// Returns null for a null command or when no base class in its chain has an
		/// ICommandSettings first generic argument; otherwise loads that settings type through the
		/// private GetSettings overload.
		/// </summary>
		public object GetSettings( ICommandWithSettings command )
		{
			if ( command == null )
			{
				return null;
			}

			var settingsType = FindBaseGeneric( command.GetType() );

			if ( settingsType != null )
			{
				return GetSettings( settingsType );
			}

			return null;

			//declaring recursive function
			Type FindBaseGeneric( Type t )
			{
				if ( t.BaseType == null )
				{
					return null;
				}

				// Only the first generic argument of each base is examined; for a command deriving
				// from Base<S, X>, S is returned if it implements ICommandSettings, else the
				// search moves one base up.
				var genericArgument = t.BaseType.GetGenericArguments().FirstOrDefault();
				if ( genericArgument != null && typeof( ICommandSettings ).IsAssignableFrom( genericArgument ) )
				{
					return genericArgument;
				}

				return FindBaseGeneric( t.BaseType );
			}

		}

		/// <summary>
		/// Passes ignoreTypeKey, so the first Parameters entry is deserialized as T whatever key it
		/// was stored under.
		/// </summary>
		public T GetGenericSettings<T>() where T : new()
		{
			return (T)GetSettings( typeof( T ), true );
		}

		/// <summary>
		/// Deserializes the settings, then resolves address-driven values on the object itself and
		/// on each of its public property values, one level deep. Address reads can throw
		/// CommandExceptionExpected for a missing sheet or table, or Exception for a missing name
		/// or an unparsable value.
		/// </summary>
		private object GetSettings( Type t, bool ignoreTypeKey = false )
		{
			var obj = ReturnObject( t, Activator.CreateInstance( t ), ignoreTypeKey );

			void ProcessObjectProps( object target, Type type )
			{
				if ( typeof( IObjectsAddressSettings ).IsAssignableFrom( type ) )
				{
					if ( target is IObjectsAddressSettings objectSettings &&
						 objectSettings.CodesAddress.Is() )
					{
						// A null from GetAddressArray, for a failed or empty read, keeps the Codes
						// already present.
						objectSettings.Codes = GetAddressArray<TypedId>( address: objectSettings.CodesAddress ) ?? objectSettings.Codes;
					}
				}
				if ( typeof( IValueAddress ).IsAssignableFrom( type ) )
				{
					if ( target is IValueAddress valueSettings &&
						 valueSettings.Address.Is() )
					{
						// t is the outer settings type and is used only in error messages.
						var value = GetAddressValue( valueSettings.Address, t );

						// && binds tighter than ||, so the value is cleared when it is null or an
						// array whose first dimension is empty.
						if ( value is Array array && array.GetLength( 0 ) == 0 ||
							 value == null)
						{
							valueSettings.SetValue( null );
						}
						else
						{
							// A value that cannot be parsed to GetValueType() is an error rather
							// than a silent null, and the message names the address and target
							// type.
							if ( BaseParamsParser.TryParse( valueSettings.GetValueType(), value, out var result, false ) )
							{
								valueSettings.SetValue( result );
							}
							else
							{
								throw new Exception( string.Format( "Значение по адресу {0} не удалось привести к типу {1}",
									valueSettings.Address, valueSettings.GetValueType() ) );
							}

						}

					}
				}
				if ( typeof( IFieldsSettings ).IsAssignableFrom( type ) )
				{
					if ( target is IFieldsSettings columnsSettings &&
						 columnsSettings.SelectedFieldsAddress.Is() )
					{
						columnsSettings.SelectedFields = GetAddressArray<string>( address: columnsSettings.SelectedFieldsAddress ) ?? columnsSettings.SelectedFields;
					}
				}
				if ( typeof( IDefaultHeaderSettings ).IsAssignableFrom( type ) )
				{
					if ( target is IDefaultHeaderSettings headerSettings )
					{
						var riskSettings = EfirContainer.AppSettings;
						// Only null header options are filled from application defaults; values
						// loaded from settings win.
						headerSettings.HeaderCase = headerSettings.HeaderCase ?? riskSettings.HeaderCaseDefault;
						headerSettings.HeaderType = headerSettings.HeaderType ?? riskSettings.HeaderTypeDefault;
						headerSettings.WithTooltips = headerSettings.WithTooltips ?? riskSettings.WithTooltipsDefault;
					}
				}

				// Returns null when the address is empty or its range cannot be resolved, so
				// callers keep their current value; otherwise parses the cells into TArray[] and
				// drops duplicates, e.g. cells A, B, A give two items.
				TArray[] GetAddressArray<TArray>( string address )
				{
					if ( address.IsNone() )
					{
						return null;
					}

					Range addressRange;

					try
					{
						addressRange = GetAddressRange( address, t );
					}
					catch ( Exception e )
					{
						return null;
					}
					

					var rangeValue = addressRange.GetValueFiltered();

					if ( addressRange != null )
					{
						var fields = BaseParamsParser.Parse( rangeValue, (TArray[])null );

						return fields?.Distinct().ToArray();
					}

					return null;
				}
			}


			ProcessObjectProps( obj, t );

			// Property values that are null fail every "target is" test above and are skipped.
			obj.GetType()
				.GetProperties()
				.ForEach( prop =>
				{
					ProcessObjectProps( prop.GetValue( obj ), prop.PropertyType );
				} );

			return obj;
		}

		/// <summary>
		/// Null for an empty address; otherwise reads the range, which throws when the sheet, table
		/// or name cannot be found.
		/// </summary>
		public object GetAddressValue( string address, Type t )
		{
			if ( !address.Is() )
			{
				return null;
			}

			var range = GetAddressRange( address, t );

			return range.GetValueFiltered();
		}

		/// <summary>
		/// Three address forms: a table reference resolves to that table's first data column,
		/// matched by table name with EqualsInvariant; a defined name resolves through the
		/// worksheet; anything else must name an existing sheet and is read as a plain range.
		/// </summary>
		private Range GetAddressRange( string address, Type t )
		{
			var addr = Address.FromString( address );

			if ( addr.IsListObject )
			{
				var sheet = (_Worksheet)Worksheet.GetWorkbook().GetWorksheetByName( addr.Worksheet );

				if ( sheet == null )
				{
					throw new CommandExceptionExpected( $"Не найден лист, на который ссылается адрес, сохраненный в настройках {t.Name}: {address}" );
				}

				var tableRange = sheet.ListObjects.FirstOrDefault( v => v.Name.EqualsInvariant( addr.Range ) );

				if ( tableRange == null )
				{
					throw new CommandExceptionExpected( $"Не найдена таблица, на которую ссылается адрес, сохраненный в настройках {t.Name}: {address}" );
				}

				// Columns is 1-based, so this is the first column of the data body, excluding
				// header and totals.
				return tableRange.DataBodyRange.Columns[1];
			}

			if ( addr.IsName )
			{
				if ( Worksheet.TryGetNamedRange( addr.Range, out Range result ) )
				{
					return result;
				}

				throw new Exception( $"Не найден именованный диапазон, сохраненный в настройках {t.Name}: {address}" );
			}

			if ( !addr.Worksheet.Is() || Worksheet.GetWorkbook().GetWorksheetByName( addr.Worksheet ) == null)
			{
				throw new CommandExceptionExpected( $"Не найден лист, на который ссылается адрес, сохраненный в настройках {t.Name}: {address}" );
			}

			return Worksheet.GetRange( address );
		}

		private T ReturnObject<T>( T defaultObject )
		{
			return (T)ReturnObject( typeof( T ), defaultObject );
		}

		/// <summary>
		/// Loads settings of type t from Parameters or falls back to defaultObject, applies
		/// TableAction to IOutput.NewSheet, copies flat Parameters entries onto matching properties
		/// when no typed entry exists, and always carries CommandTypes over from defaultObject.
		/// </summary>
		private object ReturnObject( Type t, object defaultObject, bool ignoreTypeKey = false )
		{
			var key = FindKey( t );

			object settings = ReturnSettings();

			//Сделано для того чтобы после сохранения таблицы, она загружалась в режиме добавления нового листа.
			if ( settings is IOutput output )
			{
				// AddNewSheet forces NewSheet true and Refresh forces it false; any other action
				// keeps the loaded value.
				if ( TableAction == TableAction.AddNewSheet )
				{
					output.NewSheet = true;
				}

				if ( TableAction == TableAction.Refresh )
				{
					output.NewSheet = false;
				}
			}

			// FindKey returns a name only when Parameters holds it, so this runs only when no
			// entry is named after t or its bases; each entry whose key equals a property name of
			// t is then parsed into that property, e.g. {"NewSheet":"True"} sets NewSheet to true.
			if ( !Parameters.ContainsKey( key ) )
			{
				WriteSettings();
			}

			//Таким образом мы сохраняем уже потестованные типы фильтрации команд даже если будет загружен старый файл с настройками, в которых типы фильтрации отсутсвовали, т.к. они появились в более новой версии.
			if ( settings is IFieldsSettings fs && defaultObject is IFieldsSettings defaultFs )
			{
				// Deserialized CommandTypes are always replaced by the default object's, so loaded
				// files cannot change them.
				fs.CommandTypes = defaultFs.CommandTypes;
			}


			return settings;

			// Chooses the JSON to load: first entry when ignoring type keys, then the exact key,
			// then "Settings", then "GenericColumnSettings" when no key was found; null when none
			// apply.
			string GetSettingsKey()
			{
				if ( ignoreTypeKey )
				{
					return Parameters.Any() ? Parameters.First().Value : null;
				}
				if ( Parameters.ContainsKey( key ) )
				{
					return Parameters[key];
				}
				if ( Parameters.ContainsKey( "Settings" ) &&
					 ( key.Contains( "Settings" ) || key.IsNone() ) )
				{
					return Parameters["Settings"];
				}
				if ( Parameters.ContainsKey( "GenericColumnSettings" ) &&
					 key.IsNone() )
				{
					return Parameters["GenericColumnSettings"];
				}
				return null;
			}

			object ReturnSettings()
			{
				var settingsJson = GetSettingsKey();

				if ( settingsJson.IsNone() )
				{
					return defaultObject;
				}

				// An empty string or a null deserialization result makes the caller get
				// defaultObject.
				return SystemExtensions.SuppressException<object>( () =>
				{
					return JsonSettingsDeserializer.Deserialize( settingsJson, t );
				}, callerName: nameof( ReturnObject ) ) ?? defaultObject;
			}

			void WriteSettings()
			{
				var properties = t.GetPropertiesDict();

				foreach ( var pr in Parameters )
				{
					if ( properties.TryGetValue( pr.Key, out var property ) &&
						 BaseParamsParser.TryParse( property.PropertyType, pr.Value, out var result, false ) )
					{
						property.SetValue( settings, result );
					}
				}
			}

			// Walks the base chain; for Derived : Base with only a "Base" entry present, returns
			// "Base". Returns "" when no type in the chain, up to Object, has an entry.
			string FindKey( Type type )
			{
				if ( Parameters.ContainsKey( type.Name ) )
				{
					return type.Name;
				}

				if ( type.BaseType != null )
				{
					return FindKey( type.BaseType );
				}

				return "";
			}
		}

		/// <summary>
		/// Rejects null or text not starting with '{' without parsing; any deserialization
		/// exception returns false with binding left null. Parameters has no setter, so entries are
		/// added into the existing dictionary.
		/// </summary>
		public static bool TryFromJson( string json, out ListObjectBinding binding )
		{
			binding = null;
			if ( json?.StartsWith( "{" ) != true )
			{
				return false;
			}

			var sr = new StringReader( json );
			var jr = new JsonTextReader( sr );
			var serializer = new JsonSerializer();

			try
			{
				binding = (ListObjectBinding)serializer.Deserialize( jr, typeof( ListObjectBinding ) );

				return true;
			}
			catch
			{
				return false;
			}
		}

		public string ToJson()
		{
			var sw = new StringWriter();
			var jw = new JsonTextWriter( sw );
			var serializer = new JsonSerializer();
			serializer.Serialize( jw, this );

			return sw.ToString();
		}

		/// <summary>
		/// Ordinal comparison of table name, data source class and Version; since Version comes
		/// from the running add-in, two bindings in one session differ only by the first two.
		/// </summary>
		public override bool Equals( object obj )
		{
			return obj is ListObjectBinding o &&
					string.Equals( ListObjectName, o.ListObjectName ) &&
					 string.Equals( DataSourceClass, o.DataSourceClass ) &&
					  string.Equals( Version, o.Version );
		}

		/// <summary>
		/// Same three fields as Equals, combined with multiplier 397; unchecked lets the
		/// multiplication wrap on overflow, and null fields contribute 0.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = ListObjectName?.GetHashCode() ?? 0;
				hashCode = ( hashCode * 397 ) ^ ( DataSourceClass?.GetHashCode() ?? 0 );
				hashCode = ( hashCode * 397 ) ^ ( Version?.GetHashCode() ?? 0 );
				return hashCode;
			}
		}

		public override string ToString()
		{
			return $"{ListObjectName} - {DataSourceClass}, v.{Version}";
		}

		/// <summary>
		/// Returns null when no command type matches; otherwise the instance comes from
		/// Container.Resolve.
		/// </summary>
		public IEfirCommand GetCommand()
		{
			var commandType = GetCommandType();

			if ( commandType != null )
			{
				return (IEfirCommand)Container.Resolve( commandType );
			}

			return null;
		}

		/// <summary>
		/// Tries DataSourceClass, then DataSourceMethodUI, then DataSourceMethod, each reduced by
		/// ClassName(); the first match wins and an empty or unmatched value moves to the next.
		/// </summary>
		public Type GetCommandType()
		{
			//try find class by DataSourceClass
			if ( !DataSourceClass.IsNone() )
			{
				if ( _backwardCompatTypes.TryGetValue( DataSourceClass.ClassName(), out var commandTypeTmp1 ) )
				{
					return commandTypeTmp1;
				}
			}
			//try find class by DataSourceMethodUI
			if ( !DataSourceMethodUI.IsNone() )
			{
				if ( _backwardCompatTypes.TryGetValue( DataSourceMethodUI.ClassName(), out var commandTypeTmp2 ) )
				{
					return commandTypeTmp2;
				}
			}
			//try find class by DataSourceMethod
			if ( !DataSourceMethod.IsNone() )
			{
				if ( _backwardCompatTypes.TryGetValue( DataSourceMethod.ClassName(), out var commandTypeTmp3 ) )
				{
					return commandTypeTmp3;
				}
			}

			return null;
		}

		public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();
		/// <summary>
		/// Not public, so ToJson leaves these out; Worksheet must be set before SaveObject or any
		/// address lookup.
		/// </summary>
		internal Worksheet Worksheet { get; set; }
		internal string WsName { get; set; }

		/// <summary>
		/// Scans every type in the executing assembly whose full name starts with
		/// "RennoTra.Commands" and stores it under ClassName() of that full name.
		/// </summary>
		static ListObjectBinding()
		{
			//try find class by backward compat command name
			_backwardCompatTypes = System.Reflection.Assembly.GetExecutingAssembly().GetTypes().Where( t => t.FullName.StartsWith( "RennoTra.Commands" ) )
				.ToDictionary( key => key.FullName.ClassName(), v => v );
		}
	}
}
