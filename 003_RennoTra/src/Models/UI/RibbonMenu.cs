/*
 * Menu item model read from a JSON catalog keyed by menu group, describing commands, templates,
 * COM members, worksheet functions and their arguments. Items form a tree through SubMenus and
 * Parent. FullName and GetShortComMethodName walk the Parent links, which Deserialize does not
 * assign. ObjectType is derived on read from the item's own fields and falls back to the type
 * passed to the constructor. IsAcceptable checks an add-in version against optional bounds.
 */
using Efir.DataHub.Models.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RennoTra.Models.UI
{
    public class RibbonMenu : IFields, ICommandSettings
    {
        /// <summary>
        /// Тип объекта.
        /// </summary>
        public enum ObjectTypeEnum
        {
            /// <summary>
            /// Неизвестно.
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// Команда.
            /// </summary>
            [Description("Команда")]
            Command = 1,

            /// <summary>
            /// Параметр команды.
            /// </summary>
            [Description("Параметр команды")]
            CommandParameter = 2,

            /// <summary>
            /// Шаблон.
            /// </summary>
            [Description("Шаблон")]
            Template = 3,

            /// <summary>
            /// COM-библиотека.
            /// </summary>
            [Description("COM-библиотека")]
            ComNamespace = 4,

            /// <summary>
            /// COM-класс.
            /// </summary>
            [Description("COM-класс")]
            ComClass = 5,

            /// <summary>
            /// COM-функция.
            /// </summary>
            [Description("COM-функция")]
            ComFunction = 6,

            /// <summary>
            /// COM-аргумент.
            /// </summary>
            [Description("COM-аргумент")]
            ComArgument = 7,

            /// <summary>
            /// COM-свойство.
            /// </summary>
            [Description("COM-свойство")]
            ComProperty = 8,

            /// <summary>
            /// Функция листа.
            /// </summary>
            [Description("Функция листа")]
            WorksheetFunction = 9,

            /// <summary>
            /// Аргумент функции листа.
            /// </summary>
            [Description("Аргумент функции листа")]
            WorksheetArgument = 10,

            /// <summary>
            /// Each alias shares the value of an earlier member, so parsing any of these names
            /// yields that member; each alias also repeats its target's Description text.
            /// </summary>
            [Description("Команда")]
            Button = Command,
            [Description("Команда")]
            ButtonCommand = Command,
            [Description("Команда")]
            CommandMenu = Command,
            [Description("Параметр команды")]
            CommandSetting = CommandParameter,
            [Description("Параметр команды")]
            Parameter = CommandParameter,
            [Description("COM-библиотека")]
            Assembly = ComNamespace,
            [Description("COM-класс")]
            COMClass = ComClass,
            [Description("COM-функция")]
            COMMethod = ComFunction,
            [Description("COM-функция")]
            ComMethod = ComFunction,
            [Description("COM-функция")]
            Method = ComFunction,
            [Description("COM-аргумент")]
            COMParameter = ComArgument,
            [Description("COM-свойство")]
            Property = ComProperty,
            [Description("Функция листа")]
            Function = WorksheetFunction,
            [Description("Функция листа")]
            UDF = WorksheetFunction,
            [Description("Аргумент функции листа")]
            FunctionArgument = WorksheetArgument,
            /// <summary>
            /// Class and ConstClass are new values, not aliases.
            /// </summary>
            [Description("Класс")]
            Class = 11,
            [Description("Класс констант")]
            ConstClass = 12,
        }

        /// <summary>
        /// The field is readonly and ObjectType has no setter, so the value comes only from the
        /// constructor. The parameterless constructor leaves it Unknown.
        /// </summary>
        private readonly ObjectTypeEnum _objectType;

        public RibbonMenu() { }

        public RibbonMenu(ObjectTypeEnum objectType)
        {
            _objectType = objectType;
        }

        /// <summary>
        /// Тип объекта.
        /// </summary>
        public ObjectTypeEnum ObjectType
        {
            get
            {
                // The checks run in a fixed order: IsFunction beats a template path, which beats a
                // handler. For example, an item with IsFunction and a Handler reports
                // WorksheetFunction.
                if (IsFunction)
                    return ObjectTypeEnum.WorksheetFunction;
                if (!RelativeFilePath.IsNone())
                    return ObjectTypeEnum.Template;
                if (!Handler.IsNone())
                    return ObjectTypeEnum.Command;
                // The constructor value applies only when none of the three checks above match.
                return _objectType;
            }
        }

        /// <summary>
        /// Название типа объекта.
        /// </summary>
        public string ObjectTypeName => ObjectType.GetEnumDescription();

        /// <summary>
        /// Относительный путь до файла шаблона.
        /// </summary>
        public string RelativeFilePath { get; set; }

        /// <summary>
        /// Обработчик команды.
        /// </summary>
        public string Handler { get; set; }

        /// <summary>
        /// Наименование.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Полное Наименование.
        /// </summary>
        public string FullName
        {
            get
            {
                // Recurses through every ancestor: Name 'Fn' under 'Cls' under root 'Lib' gives
                // 'Lib.Cls.Fn', and an item without a parent returns just its Name.
                if (Parent is not null)
                    return Parent.FullName + "." + Name;
                else
                    return Name;
            }
        }
        /// <summary>
        /// Подсказка.
        /// </summary>
        public string Supertip { get; set; }

        /// <summary>
        /// Подменю.
        /// </summary>
        public RibbonMenu[] SubMenus { get; set; }

        /// <summary>
        /// Признак: дополнительное меню для разработчиков.
        /// </summary>
        public bool IsDeveloper { get; set; }

        /// <summary>
        /// Признак: функция.
        /// </summary>
        public bool IsFunction { get; set; }

        /// <summary>
        /// Тип данных.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Родительская запись.
        /// </summary>
        public RibbonMenu Parent { get; set; }

        /// <summary>
        /// Обязательно для заполнения.
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// Значение по умолчанию.
        /// </summary>
        public string DefaultVal { get; set; }

        /// <summary>
        /// Группа меню.
        /// </summary>
        public string MenuGroup { get; internal set; }

        /// <summary>
        /// Состояние подписки.
        /// </summary>
        public SubscriptionStatus? SubscriptionStatus { get; set; }

        /// <summary>
        /// Необходимые подписки.
        /// </summary>
        public string[] Subscriptions { get; set; }

        /// <summary>
        /// Отсутствующие подписки.
        /// </summary>
        public HashSet<string> SubscriptionsLack { get; set; }

        /// <summary>
        /// Версия функции.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Минимальная версия надстройки.
        /// </summary>
        public Version MinVersion { get; set; }

        /// <summary>
        /// Максимальная версия надстройки.
        /// </summary>
        public Version MaxVersion { get; set; }


        /// <summary>
        /// Это допустимая версия надстройки?
        /// </summary>
        /// <param name="version">Версия надстройки.</param>
        /// <returns>Это допустимая версия надстройки?</returns>
        public bool IsAcceptable(Version version)
        {
            // Both bounds are inclusive and either may be missing. With MinVersion 1.2 and
            // MaxVersion 2.0, versions 1.5 and 2.0 pass and 2.1 fails.
            if (MinVersion is null && MaxVersion is null)
                return true;
            if (MinVersion is not null && MaxVersion is not null)
                return version >= MinVersion && version <= MaxVersion;
            // With only MinVersion 1.2, version 1.1 fails here and reaches the final false.
            // System.Version ranks missing parts lower, so 1.2 is below a minimum of 1.2.0.
            if (MaxVersion is null && version >= MinVersion)
                return true;
            if (MinVersion is null && version <= MaxVersion)
                return true;
            return false;
        }

        /// <summary>
        /// Parses the catalog into its group dictionary and stamps each top-level item with its
        /// group key. Nested SubMenus get no MenuGroup here, and no Parent links are set.
        /// </summary>
        public static Dictionary<string, RibbonMenu[]> Deserialize(string json)
        {
            try
            {
                var root = JsonConvert.DeserializeObject<RootMenu>(json);
                // A missing or null Menu section yields an empty dictionary rather than null.
                if (root?.Menu is null)
                {
                    return [];
                }
                foreach (var menu in root.Menu)
                {
                    var values = menu.Value;
                    // A null item array under any key throws here, and the catch then turns the
                    // whole result into an empty dictionary.
                    foreach (var value in values)
                    {
                        value.MenuGroup = menu.Key;
                    }
                }
                return root.Menu;
            }
            catch
            {
                // Every parse failure lands here, so a caller sees the same empty dictionary for
                // bad JSON as for an empty catalog.
                return [];
            }
        }

        /// <summary>
        /// Reads only the root Version: a missing version, JSON that deserializes to null, or a
        /// parse error all give 0.0.
        /// </summary>
        public static Version GetVersion(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<RootMenu>(json).Version ?? new Version();
            }
            catch
            {
                return new Version();
            }
        }

        public string GetShortComMethodName()
        {
            // Uses only the immediate parent, so for 'Lib.Cls.Fn' it returns 'Cls.Fn'; with no
            // parent it returns null.
            if (Parent == null)
            {
                return null;
            }

            return $"{Parent.Name}.{Name}";
        }
    }
}
