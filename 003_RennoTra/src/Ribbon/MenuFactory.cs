/*
 * Builds the add-in's ribbon menus from several sources. These are embedded JSON resources for
 * commands and worksheet functions, a template catalog file on disk, and reflection over the
 * registered COM-visible assemblies. RebuildMenu is the entry point: it regenerates the COM menu,
 * merges every source into AllMenu, and refreshes subscription data. Through GetAllObjects it
 * fills in settings and argument submenus and stamps each node with a subscription status. GetMenu
 * then turns one named menu into customUI XML, in which each button's supertip and enabled
 * callback reflect version and subscription checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Text;
using Newtonsoft.Json;
using BridaZo.Common;
using System.IO;

using Common;
using RennoTra.Models.UI;
using RennoTra.Commands;
using RennoTra.EfirFunctions;
using RennoTra.Providers;
using ExcelDna.Integration;

namespace RennoTra.Ribbon
{
    internal static class MenuFactory
    {
        #region Generic Values

        // Template menus by relative file path
        public static Dictionary<string, RennoTra.Models.UI.RibbonMenu> Templates;
        public static Dictionary<string, RennoTra.Models.UI.RibbonMenu[]> AllMenu { get; private set; }

        /// <summary>
        /// Keyed by simple type name, so two non-abstract command types with the same name in
        /// different namespaces make ToDictionary throw during static initialization.
        /// </summary>
        public static Dictionary<string, Type> CommandTypes { get; } =
            Assembly.GetExecutingAssembly()
                .GetTypes()
                .Where(t => typeof(IEfirCommand).IsAssignableFrom(t) && !t.IsAbstract)
                .ToDictionary(t => t.Name);

        /// <summary>
        /// Maps a command name to its settings type, which is the generic argument of the base
        /// found by FindBase. For example, a command deriving from
        /// BaseCommandWithSettings&lt;XSettings&gt; maps to XSettings. Commands without such a base
        /// get a null Type and are dropped by NoNulls.
        /// </summary>
        static readonly Dictionary<string, Type> _commandSettingsTypes =
            CommandTypes.Select(t => new { Name = t.Value.Name, Type = FindBase(t.Value)?.GetGenericArguments().FirstOrDefault() })
                .NoNulls(t => t.Type)
                .ToDictionary(t => t.Name, t => t.Type);

        public static Dictionary<string, RennoTra.Models.UI.RibbonMenu[]> CommandsMenu { get; }
            = RennoTra.Models.UI.RibbonMenu.Deserialize(GetStringFromResource("RibbonMenu"));
        public static Dictionary<string, RennoTra.Models.UI.RibbonMenu[]> FunctionsMenu { get; }
            = RennoTra.Models.UI.RibbonMenu.Deserialize(GetStringFromResource("FunctionsMenu"));

        public static List<Assembly> ComAssemblies { get; } = new List<Assembly> { };

        public static Dictionary<string, RibbonMenu[]> ComFunctionsMenu { get; private set; } = new Dictionary<string, RibbonMenu[]>();

        /// <summary>
        /// Every method carrying ExcelFunctionAttribute on concrete BaseFunction types, keyed by
        /// method name without regard to case; a repeated name throws at initialization.
        /// </summary>
        static readonly Dictionary<string, (MethodInfo method, ExcelFunctionAttribute ExcelFunction)> _worksheetFunctions =
            Assembly.GetExecutingAssembly()
                .GetTypes()
                .Where(t => typeof(BaseFunction).IsAssignableFrom(t) && !t.IsAbstract)
                .SelectMany(
                    t => t.GetMethods()
                        .NoNulls(m => m.GetCustomAttribute<ExcelFunctionAttribute>())
                ).ToDictionary(m => m.Name, m => (method: m, ExcelFunction: m.GetCustomAttribute<ExcelFunctionAttribute>()), StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Concatenates three resource maps into one lookup that SetSubscriptionStatus uses. Keys
        /// are "Class.Method" for COM methods, handler names for commands, and function names for
        /// worksheet functions; values are the required subscription method names.
        /// </summary>
        static readonly Dictionary<string, string[]> _fullDhMap =
            JsonConvert.DeserializeObject<Dictionary<string, string[]>>(GetStringFromResource("DhMethodsForCom"))
                .Concat(JsonConvert.DeserializeObject<Dictionary<string, string[]>>(GetStringFromResource("DhMethodsForCommands")))
                .Concat(JsonConvert.DeserializeObject<Dictionary<string, string[]>>(GetStringFromResource("DhMethodsForSheetFunctions")))
                .ToDistinctDictionary(v => v.Key, v => v.Value);

        /// <summary>
        /// Reads the catalog file again on every access, so each use sees the current file, and a
        /// missing file yields an empty menu set.
        /// </summary>
        static Dictionary<string, RennoTra.Models.UI.RibbonMenu[]> TemplatesMenu
        {
            get
            {
                var jsonPath = EfirContainer.AppFolders.TemplatesCatalogFile;
                return !File.Exists(jsonPath)
                    ? new Dictionary<string, RennoTra.Models.UI.RibbonMenu[]> { }
                    : RennoTra.Models.UI.RibbonMenu.Deserialize(File.ReadAllText(jsonPath));
            }
        }

        public static void RebuildMenu()
        {
            // Runs first so the merge below includes menus for assemblies added to ComAssemblies
            // since the last rebuild.
            UpdateComFunctionsMenu();
            // ToDictionary throws if two sources share a top-level key.
            AllMenu = CommandsMenu.Concat(FunctionsMenu)
                    .Concat(TemplatesMenu)
                    .Concat(ComFunctionsMenu)
                    .ToDictionary(v => v.Key, v => v.Value);
            TempNames = TemplatesMenu
                .SelectMany(v => v.Value.SelectMany(menu => menu.GetSubMenuNames(new List<string>())))
                .Where(v => v.Is())
                .Select(v => v)
                .OrderBy(v => v).ToHashSetInvariant();

            // Passing true reloads subscriptions before statuses are computed, and this happens
            // before the ribbon is invalidated.
            var allObjects = GetAllObjects(true);
            EfirRibbon.InvalidateAndActivate();
            Templates = allObjects.Where(v => v.RelativeFilePath.Is()).ToLookup(v => v.RelativeFilePath, v => v)
                .ToDictionaryInvariant(v => v.Key, v => v.First());
        }

        static void UpdateComFunctionsMenu()
        {
            // Builds one class menu per concrete, non-obsolete COM type in each registered
            // assembly, and flattens them all under the single key "ComFunctions".
            var o = ComAssemblies.Select(ass => ass.GetExportedTypes()
                .Where(t => t.IsClass && t.IsComType() && !t.IsAbstract && t.GetCustomAttribute<ObsoleteAttribute>() == null)
                .Distinct()
                .Select(c =>
                {
                    var menu = c.CreateClassMenu();
                    // The name is the text before the first comma of the assembly's full name, for
                    // example "Foo" from "Foo, Version=...".
                    menu.Parent = new RibbonMenu(RibbonMenu.ObjectTypeEnum.Assembly) { Name = ass.FullName.Substring(0, ass.FullName.IndexOf(",")) }; //Name темплейтов в подменю .Net функций
                    return menu;
                })
            ).SelectMany(m => m)
                .ToArray();

            ComFunctionsMenu = new Dictionary<string, RibbonMenu[]> { { "ComFunctions", o } };
        }

        /// <summary>
        /// SubMenus holds mapped interface methods (property accessors and obsolete methods
        /// excluded) plus all public properties, keeping only entries that have a Description. When
        /// the type has no COM interface, GetMappedMethods returns null and SubMenus stays null.
        /// </summary>
        static RibbonMenu CreateClassMenu(this Type t)
        {
            var menu = new RibbonMenu(RibbonMenu.ObjectTypeEnum.Class)
            {
                Name = t.ToGenericString(),
                Supertip = t.GetCustomAttribute<DescriptionAttribute>()?.Description,
                SubMenus = t.GetMappedMethods()?
                    .Where(m => !m.Name.StartsWith("get_") && !m.Name.StartsWith("set_")
                        && m.GetCustomAttribute<ObsoleteAttribute>() == null)
                    .Select(CreateMethodMenu)
                    .Concat(t.GetProperties().Select(CreatePropMenu))
                    .Where(HasSupertip).ToArray()
            };

            return menu;
        }

        private static RibbonMenu CreateMethodMenu(this MethodInfo m)
            => new RibbonMenu(RibbonMenu.ObjectTypeEnum.Method)
            {
                Name = m.Name,
                Type = m.ReturnType.ToGenericString(),
                Supertip = m.GetCustomAttribute<DescriptionAttribute>()?.Description,
                SubMenus = m.GetParameters().Select(CreateParamMenu).ToArray()
            };

        static RibbonMenu CreateParamMenu(this ParameterInfo p)
        {
            // Optionality comes only from OptionalAttribute, not from a C# default value.
            var optional = p.IsOptional();

            var defaultValueAtribute = p.GetCustomAttribute<DefaultValueAttribute>();
            // A parameter without a compiled default reports Missing, so the DefaultValueAttribute
            // is used instead; when neither exists, DefaultVal becomes the text "null".
            var defaultVal = p.DefaultValue is Missing ? defaultValueAtribute?.Value : p.DefaultValue;

            return new RibbonMenu(RibbonMenu.ObjectTypeEnum.Parameter)
            {
                Name = p.Name,
                Type = p.ParameterType.ToGenericStringVba(),
                Supertip = p.GetCustomAttribute<DescriptionAttribute>()?.Description,
                Required = !optional,
                DefaultVal = (defaultVal ?? "null").ToString()
            };
        }

        private static RibbonMenu CreatePropMenu(this PropertyInfo p)
            => new RibbonMenu(RibbonMenu.ObjectTypeEnum.Property)
            {
                Name = p.Name,
                Type = p.PropertyType.ToGenericStringVba(),
                Supertip = p.GetCustomAttribute<DescriptionAttribute>()?.Description
            };

        static IEnumerable<MethodInfo> GetMappedMethods(this Type type)
        {
            // Uses the first COM-visible interface, and only methods that implement it count as
            // mapped.
            var classInterface = type?.GetInterfaces().FirstOrDefault(v => v.IsComType());
            // A default InterfaceMapping has null TargetMethods, which callers handle with a
            // null-conditional operator.
            var map = classInterface != null ? type.GetInterfaceMap(classInterface) : default(InterfaceMapping);
            return map.TargetMethods;
        }

        /// <summary>
        /// Requires both ComVisible(true) and an explicit Guid; ComVisible alone is not enough.
        /// </summary>
        static bool IsComType(this Type t)
            => t?.GetCustomAttribute<ComVisibleAttribute>()?.Value == true && t?.GetCustomAttribute<GuidAttribute>() != null;
        #endregion

        #region Menu Updates

        static IEnumerable<RibbonMenu> UpdateMenu(this IEnumerable<RibbonMenu> sourceMenu)
        {
            sourceMenu.ForEach(v => UpdateMenu(v));
            return sourceMenu;
        }

        /// <summary>
        /// Mutates the node in place. A ButtonCommand gets one CommandSetting child per described
        /// property of its settings type. A WorksheetFunction gets its type label, a fallback
        /// supertip, and one FunctionArgument child per parameter. Other kinds are left unchanged.
        /// </summary>
        internal static void UpdateMenu(RibbonMenu menu)
        {
            if (menu == null)
                return;

            switch (menu.ObjectType)
            {
                case RibbonMenu.ObjectTypeEnum.ButtonCommand:
                    if (!_commandSettingsTypes.TryGetValue(menu.Handler, out var settingsType))
                        return;

                    // A fresh settings instance supplies the default values shown for each
                    // setting, so the settings type needs a public parameterless constructor.
                    var settings = Activator.CreateInstance(settingsType);
                    menu.SubMenus = settingsType?.GetProperties()
                        .Select(p => new RibbonMenu(RibbonMenu.ObjectTypeEnum.CommandSetting)
                        {
                            Name = p.Name,
                            Supertip = p.GetDescription(),
                            Type = p.PropertyType.ToGenericString(),
                            DefaultVal = p.GetDefaultValue(settings)
                        })
                        .NoNulls(v => v.Supertip)
                        .ToArray();
                    return;

                case RibbonMenu.ObjectTypeEnum.WorksheetFunction:
                    if (_worksheetFunctions.TryGetValue(menu.Name, out var func))
                    {
                        // A supertip from the menu JSON wins over the ExcelFunction description.
                        menu.Supertip = menu.Supertip ?? func.ExcelFunction?.Description;
                        menu.Type = func.method.GetWsFunctionType();
                        menu.SubMenus = func.method.GetParameters().Select(CreateArgumentMenu).ToArray();
                    }
                    return;
            }
        }

        static RibbonMenu CreateArgumentMenu(ParameterInfo p)
        {
            var acceptableModel = p.GetCustomAttribute<AcceptableModelAttribute>();
            var acceptableValues = p.GetCustomAttribute<AcceptableValuesAttribute>();
            var efirArgument = p.GetCustomAttribute<RennoTraArgumentAttribute>();
            var excelArgument = p.GetCustomAttribute<ExcelArgumentAttribute>();
            var defaultValueAttribute = p.GetCustomAttribute<DefaultValueAttribute>();

            // An argument counts as required unless a DefaultValueAttribute exists or the RennoTra
            // argument attribute marks its default as set.
            var hasDefault = defaultValueAttribute != null || (efirArgument?.IsDefaultSet ?? false);
            var defaultVal = defaultValueAttribute?.Value
                ?? (efirArgument?.IsDefaultSet == true ? (object)efirArgument.Default : null);

            // Name and description prefer the RennoTra argument attribute, then the Excel one, and
            // the name finally falls back to the parameter name.
            return new RibbonMenu(RibbonMenu.ObjectTypeEnum.FunctionArgument)
            {
                Name = ((ExcelArgumentAttribute)efirArgument)?.Name ?? excelArgument?.Name ?? p.Name,
                Supertip = ((ExcelArgumentAttribute)efirArgument)?.Description ?? excelArgument?.Description,
                Required = !hasDefault,
                DefaultVal = defaultVal?.ToString(),
                Type = acceptableModel != null
                    ? "String"
                    : defaultVal?.GetType().Name
                        ?? ((object[])acceptableValues?.AcceptableValues)?.FirstOrDefault()?.GetType().Name
                        ?? efirArgument?.Type?.Name
            };
        }

        /// <summary>
        /// Returns the Russian display label for the function's result kind, decided by the base
        /// class of the declaring type: table, array, or otherwise a single value.
        /// </summary>
        static string GetWsFunctionType(this MethodInfo method)
        {
            if (typeof(BaseTableFunction).IsAssignableFrom(method.DeclaringType))
            {
                return "Макро-таблица";
            }
            if (typeof(BaseArrayFunction).IsAssignableFrom(method.DeclaringType))
            {
                return "Массив";
            }
            return "Значение";
        }

        static string GetDefaultValue(this PropertyInfo prop, object settings)
        {
            var value = prop.GetValue(settings);
            if (value == null)
            {
                return null;
            }
            // A numeric setting whose value parses to integer zero is shown as having no default,
            // so 0 gives null while 5 gives "5".
            if (prop.PropertyType.IsNumeric() && BaseParamsParser.TryParse(value, out int intVal) && intVal == 0)
            {
                return null;
            }
            return value.ToString();
        }

        static string GetDescription(this PropertyInfo property)
        {
            // When the property itself has no Description, the same-named property on any
            // implemented interface supplies it.
            string description =
                property.GetCustomAttribute<DescriptionAttribute>()?.Description ??
                property?.DeclaringType.GetInterfaces()
                    .SelectMany(v => property.DeclaringType.GetInterfaceMap(v).InterfaceType.GetProperties())
                    .FirstOrDefault(v => v.Name == property.Name)?.GetCustomAttribute<DescriptionAttribute>()?.Description;

            // Enum hints are appended only when a description exists. For example, an enum with
            // values 0 and 1 yields "text (0 - A, 1 - B)" from the enum descriptions.
            if (description.IsNone() || !property.PropertyType.IsEnumType(out Type enumType))
            {
                return description;
            }

            string enumValuesPart = Enum.GetValues(enumType)
                .Cast<object>().Select(v => $"{(int)v} - {enumType.GetEnumDescription(v)}")
                .Join(", ");
            description += $" ({enumValuesPart})";
            return description;
        }

        public static IEnumerable<RibbonMenu> GetAllObjects(bool refreshSubscriptions = false)
            => Task.Run(() => GetAllObjectsAsync(refreshSubscriptions)).GetAwaiter().GetResult();

        public static async Task<IEnumerable<RibbonMenu>> GetAllObjectsAsync(bool refreshSubscriptions)
        {
            if (refreshSubscriptions)
            {
                await UpdateSubscriptionsFromDHAsync().ConfigureAwait(false);
            }

            var allObjects = new List<RibbonMenu>();

            // Only command and function nodes go through UpdateMenu; template and COM nodes
            // already carry their details.
            allObjects.AddRange(
                UpdateMenu(CommandsMenu.SelectMany(v => v.Value.SelectMany(menu => menu.GetAllObjects())))
                );
            allObjects.AddRange(
                UpdateMenu(FunctionsMenu.SelectMany(v => v.Value.SelectMany(menu => menu.GetAllObjects())))
                );
            allObjects.AddRange(
                TemplatesMenu.SelectMany(v => v.Value.SelectMany(menu => menu.GetAllObjects()))
                );
            allObjects.AddRange(
                ComFunctionsMenu.SelectMany(v => v.Value.SelectMany(menu => menu.GetAllObjects()))
                );

            // The flattened list is in pre-order, so a class node is processed before its methods.
            // Its call assigns Parent to them, which SetSubscriptionStatus needs to build the
            // "Class.Method" key.
            allObjects.ForEach(menu => UpdateSubscriptionStatus(menu));

            // Settings, arguments, parameters and properties are generated detail nodes and are
            // filtered out here.
            return allObjects.Where(v => v != null ? IsVisibleInRibbon(v.ObjectType) : false);
        }

        /// <summary>
        /// Pre-order flatten: the node first, then each descendant depth-first.
        /// </summary>
        static List<RibbonMenu> GetAllObjects(this RibbonMenu menu)
        {
            if (menu == null)
                return new List<RibbonMenu>();

            IEnumerable<RibbonMenu> subObjects = menu.SubMenus?.SelectMany(m => m.GetAllObjects()) ?? new List<RibbonMenu>();
            return new List<RibbonMenu>(new[] { menu }.Concat(subObjects));
        }

        static void UpdateSubscriptionStatus(RibbonMenu menu)
        {
            SetSubscriptionStatus(menu);

            var subMenuType = menu.SubMenus?.FirstOrDefault()?.ObjectType;
            // Children of template type are neither given a Parent nor visited further from here.
            if (subMenuType == null || subMenuType == RibbonMenu.ObjectTypeEnum.Template)
                return;

            foreach (var subMenu in menu.SubMenus)
            {
                subMenu.Parent = menu;
                UpdateSubscriptionStatus(subMenu);
            }
        }

        /// <summary>
        /// Clears the provider cache so fresh data is fetched. Any failure leaves an empty
        /// subscription set, which marks every mapped item with a non-empty requirement list as
        /// Unavailable.
        /// </summary>
        static async Task UpdateSubscriptionsFromDHAsync()
        {
            try
            {
                var provider = Container.Resolve<ISubscriptionProvider>();
                provider.ClearSubscriptionsCache();
                _subscriptions = await provider.GetSubscriptionDataAsync();
            }
            catch { _subscriptions = new Dictionary<string, Models.SubscriptionPrivilegeEx>(); }
        }

        /// <summary>
        /// Sorted, non-empty names of template entries gathered from the catalog during
        /// RebuildMenu.
        /// </summary>
        public static System.Collections.Generic.HashSet<string> TempNames { get; private set; }

        /// <summary>
        /// For mapped nodes, all required methods present gives Free, some gives Limitted, and none
        /// gives Unavailable. For example, requirements [A, B] with only A subscribed give Limitted
        /// and a lack set of {B}. An empty requirement list gives Free, since All is true. Unmapped
        /// nodes with a name or handler are marked Own.
        /// </summary>
        public static void SetSubscriptionStatus(RibbonMenu menu)
        {
            if ((menu.ObjectType == RibbonMenu.ObjectTypeEnum.Method && _fullDhMap.TryGetValue($"{menu.Parent.Name}.{menu.Name}", out var dhMethods))
                || (menu.ObjectType == RibbonMenu.ObjectTypeEnum.ButtonCommand && _fullDhMap.TryGetValue(menu.Handler, out dhMethods))
                || (menu.ObjectType == RibbonMenu.ObjectTypeEnum.WorksheetFunction && _fullDhMap.TryGetValue(menu.Name, out dhMethods))
                )
            {
                menu.Subscriptions = dhMethods.ToArray();
                menu.SubscriptionsLack = dhMethods.Except(_subscriptions.Keys.Cast<string>(), StringComparer.InvariantCultureIgnoreCase).ToHashSet();

                if (dhMethods.All(_subscriptions.ContainsKey))
                {
                    menu.SubscriptionStatus = Models.SubscriptionStatus.Free;
                }
                else if (dhMethods.Any(_subscriptions.ContainsKey))
                {
                    menu.SubscriptionStatus = Models.SubscriptionStatus.Limitted;
                }
                else
                {
                    menu.SubscriptionStatus = Models.SubscriptionStatus.Unavailable;
                }
            }
            else if (menu.Name.Is() || menu.Handler.Is())
            {
                menu.SubscriptionStatus = Models.SubscriptionStatus.Own;
            }
        }

        #endregion

        #region XML Menu

        /// <summary>
        /// The Office 2010 customUI namespace; every generated element must use it for the ribbon
        /// to accept the XML.
        /// </summary>
        public static XNamespace Namespace = "http://schemas.microsoft.com/office/2009/07/customui";
        /// <summary>
        /// Replaced by UpdateSubscriptionsFromDHAsync and read by SetSubscriptionStatus.
        /// </summary>
        private static Dictionary<string, Models.SubscriptionPrivilegeEx> _subscriptions;

        /// <summary>
        /// Returns null when the data or the named entry is missing; otherwise wraps the non-null
        /// top-level elements in a root menu element.
        /// </summary>
        public static XDocument GetMenu(this Dictionary<string, RibbonMenu[]> menuData, string name, Type type = null)
        {
            if (menuData == null)
                return null;

            if (!menuData.TryGetValue(name, out RibbonMenu[] menuStructure))
                return null;

            return menuStructure.Select(m => m.CreateMenu(type))
                .NoNulls()
                .CreateMenu();
        }

        /// <summary>
        /// Precedence: developer-only nodes are hidden, then a handler makes a command button, a
        /// template path makes a template button, and a function flag makes an insert-function
        /// button. A node with no children becomes a separator, and anything else becomes a submenu
        /// of its converted children.
        /// </summary>
        static XElement CreateMenu(this RibbonMenu menu, Type type = null)
        {
            if (menu == null)
                return null;

            if (menu.IsDeveloper)
                return null;

            if (!menu.Handler.IsNone())
            {
                // The out argument replaces the type parameter; handlers with no matching command
                // type produce no element.
                if (!CommandTypes.TryGetValue(menu.Handler, out type))
                    return null;

                return CreateCommandButton(
                    type.FullName,
                    menu.Name ?? type.Name,
                    menu.GetSuperTip());
            }

            if (!menu.RelativeFilePath.IsNone())
            {
                var path = Path.Combine(EfirContainer.AppFolders.TemplatesFolder, menu.RelativeFilePath);
                // Catalog entries whose file is absent under the templates folder are dropped from
                // the menu.
                if (!File.Exists(path))
                {
                    return null;
                }
                return CreateTemplateButton(
                    menu.Name ?? menu.RelativeFilePath,
                    path,
                    menu.GetSuperTip()
                    );
            }

            if (menu.IsFunction)
            {
                return CreateFunctionButton(menu.Name,
                    menu.GetSuperTip()
                    );
            }

            if (!menu.SubMenus.HasAny())
            {
                return CreateSeparator(menu.Name);
            }
            var sMenu = menu;
            return sMenu.SubMenus.Select(m => m.CreateMenu(type)).NoNulls().CreateSubMenu(sMenu.Name);
        }

        /// <summary>
        /// The version requirement message takes priority over missing subscriptions, which takes
        /// priority over the plain description.
        /// </summary>
        static string GetSuperTip(this RibbonMenu menu)
        {
            if (!menu.IsAcceptable(EfirAddin.Instance.Version))
            {
                return $"Требуется версия AddIn {menu.MinVersion} или выше";
            }
            if (menu.SubscriptionsLack.HasAny())
            {
                return "Требуются подписки: " + menu.SubscriptionsLack.ToCommaDelimitedText();
            }
            return menu.Supertip;
        }

        static XDocument CreateMenu(this IEnumerable<XElement> contents)
        {
            return new XDocument(new XElement(Namespace + "menu", contents));
        }

        static XElement CreateSubMenu(this IEnumerable<XElement> contents, string label)
        {
            return new XElement(Namespace + "menu",
                new XAttribute("id", NewId()),
                new XAttribute("label", label),
                contents
                );
        }

        public static XElement CreateSeparator(string title = null)
        {
            return new XElement(Namespace + "menuSeparator",
                new XAttribute("id", NewId()), title.IsNone() ? null : new XAttribute("title", title));
        }

        static XElement CreateCommandButton(string handler, string label, string superTip = null)
        {
            // The tag holds the command type's full name for the OnRunCommand callback.
            return CreateButton(label, "OnRunCommand", NewId(), superTip, handler);
        }

        static XElement CreateFunctionButton(string funcName, string superTip)
        {
            // A function without a menu supertip falls back to its ExcelFunction description.
            if (superTip.IsNone() && _worksheetFunctions.TryGetValue(funcName, out var func))
            {
                superTip = func.ExcelFunction.Description;
            }

            return CreateButton(
                funcName,
                "OnInsertFunction",
                supertip: superTip,
                tag: funcName
                );
        }

        static XElement CreateTemplateButton(string label, string path, string supertip)
        {
            // Template buttons use CanOpenTemplate instead of the default HasSubscription enable
            // callback, and their tag carries the full file path.
            return CreateButton(label, "OnOpenTemplate", supertip: supertip, tag: path, getEnabled: "CanOpenTemplate");
        }

        /// <summary>
        /// Null XAttribute values are ignored by XElement, so empty supertip or tag attributes are
        /// simply not emitted.
        /// </summary>
        static XElement CreateButton(string label, string onAction, string id = null, string supertip = null, string tag = null, string getEnabled = null)
        {
            return new XElement(Namespace + "button",
                new XAttribute("id", id ?? NewId()),
                new XAttribute("label", label),
                new XAttribute("onAction", onAction),
                supertip.IsNone() ? null : new XAttribute("supertip", supertip),
                tag.IsNone() ? null : new XAttribute("tag", tag),
                new XAttribute("getEnabled", getEnabled ?? "HasSubscription")
                );
        }
        #endregion

        #region Other

        static string GetStringFromResource(string resName)
        {
            // The resource is stored as raw bytes and decoded as UTF-8 text.
            return Encoding.UTF8.GetString(RS.ResourceManager.GetObject(resName, RS.Culture) as byte[]);
        }

        static string NewId()
        {
            // The prefix makes the id start with a letter, since a GUID may start with a digit and
            // XML ids cannot.
            return "I" + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Walks up the base chain, comparing generic definition names as text, and returns the
        /// constructed base so its generic arguments are available. It returns null once the chain
        /// reaches a type with no base.
        /// </summary>
        static Type FindBase(this Type type)
        {
            if (type?.BaseType == null)
                return null;

            if (type.BaseType.Name.EqualsInvariant("BaseNonmodalCommand`1")
             || type.BaseType.Name.EqualsInvariant("BaseCommandWithSettings`1"))
                return type.BaseType;

            return FindBase(type.BaseType);
        }

        static bool IsVisibleInRibbon(this RibbonMenu.ObjectTypeEnum objectType)
        {
            return objectType == RibbonMenu.ObjectTypeEnum.Class
                || objectType == RibbonMenu.ObjectTypeEnum.Method
                || objectType == RibbonMenu.ObjectTypeEnum.ButtonCommand
                || objectType == RibbonMenu.ObjectTypeEnum.WorksheetFunction
                || objectType == RibbonMenu.ObjectTypeEnum.Template;
        }

        #endregion


        #region Helper methods
        static bool IsOptional(this ParameterInfo parameter)
            => parameter.GetCustomAttribute<OptionalAttribute>() != null;

        /// <summary>
        /// Appends into the supplied list the names of this node and of descendants that point to a
        /// template file, then returns that same list.
        /// </summary>
        static List<string> GetSubMenuNames(this RibbonMenu menu, List<string> names)
        {
            if (menu == null)
                return names;

            if (!menu.RelativeFilePath.IsNone())
            {
                names.Add(menu.Name);
            }

            if (menu.SubMenus.HasAny())
            {
                menu.SubMenus.ForEach(m =>
                {
                    if (!m.RelativeFilePath.IsNone())
                    {
                        names.Add(m.Name);
                    }
                    GetSubMenuNames(m, names);
                });
            }

            return names;
        }

        /// <summary>
        /// Used to keep only documented members in COM class menus.
        /// </summary>
        static bool HasSupertip(this RibbonMenu menu)
        {
            if (menu == null)
                return false;

            return menu.Supertip.Is();
        }
        #endregion
    }
}
