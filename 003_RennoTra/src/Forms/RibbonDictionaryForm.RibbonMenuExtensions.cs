/*
 * Builds the description-pane text for one selected menu: a title, then a type-specific body of
 * subscriptions and fixed-width argument or member tables. GetMembersText in the main form works
 * out the column widths and creates one builder per selection. The table methods pad every cell
 * with PadColumn, and NoneIfEmpty turns a missing table into "Нет".
 */
using RennoTra.Models.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RennoTra.Forms
{
    partial class RibbonDictionaryForm
    {
        /// <summary>
        /// Holds the menu, the ribbon group labels and the column widths in readonly fields, so an
        /// instance serves one selection unchanged.
        /// </summary>
        private sealed class MembersTextBuilder
        {
            private readonly RibbonMenu menu;
            private readonly Dictionary<string, string> ribbonLabels;
            private readonly int maxMember;
            private readonly int maxType;
            private readonly int maxRequired;
            private readonly int maxDefaultValue;

            public MembersTextBuilder(RibbonMenu menu, Dictionary<string, string> ribbonLabels, int maxMember, int maxType, int maxRequired, int maxDefaultValue)
            {
                this.menu = menu;
                this.ribbonLabels = ribbonLabels;
                this.maxMember = maxMember;
                this.maxType = maxType;
                this.maxRequired = maxRequired;
                this.maxDefaultValue = maxDefaultValue;
            }


            /// <summary>
            /// COM classes show FullName and COM methods a shortened method name. Every other type
            /// shows Name.
            /// </summary>
            internal string GetTitle()
            {
                switch (menu.ObjectType)
                {
                    case RibbonMenu.ObjectTypeEnum.Command:
                    case RibbonMenu.ObjectTypeEnum.ConstClass:
                    case RibbonMenu.ObjectTypeEnum.Template:
                    case RibbonMenu.ObjectTypeEnum.Parameter:
                    case RibbonMenu.ObjectTypeEnum.COMParameter:
                    case RibbonMenu.ObjectTypeEnum.WorksheetFunction:
                    case RibbonMenu.ObjectTypeEnum.Class:
                        return menu.Name;

                    case RibbonMenu.ObjectTypeEnum.COMClass:
                        return menu.FullName;

                    case RibbonMenu.ObjectTypeEnum.COMMethod:
                        return menu.GetShortComMethodName();

                    default:
                        return menu.Name;
                }
            }




            /// <summary>
            /// Types with no case here, such as Template, get null, so the pane shows only the
            /// title.
            /// </summary>
            internal string GetDescription()
            {
                switch (menu.ObjectType)
                {
                    case RibbonMenu.ObjectTypeEnum.COMMethod:
                        return $"{menu.Supertip}\r\n\r\n{GetSubscriptionsText()}Возвращает тип {menu.Type}\r\n\r\nАргументы:\r\n\r\n{NoneIfEmpty(GetArgumentsTable())}";

                    case RibbonMenu.ObjectTypeEnum.Command:
                        // The group label is looked up by MenuGroup, and an unknown group prints
                        // an empty label.
                        return $"Раздел меню: {ribbonLabels.GetValueOrDefault(menu.MenuGroup)}\r\n\r\n{GetSubscriptionsText()}Параметры команды:\r\n\r\n{NoneIfEmpty(GetMembersTable())}";

                    case RibbonMenu.ObjectTypeEnum.WorksheetFunction:
                        return $"{menu.Supertip}\r\n\r\n{GetSubscriptionsText()}Аргументы:\r\n\r\n{NoneIfEmpty(GetArgumentsTable())}";

                    case RibbonMenu.ObjectTypeEnum.COMClass:
                        return $"Члены класса:\r\n\r\n{NoneIfEmpty(GetMembersTable())}";

                    case RibbonMenu.ObjectTypeEnum.COMParameter:
                    case RibbonMenu.ObjectTypeEnum.Parameter:
                    case RibbonMenu.ObjectTypeEnum.Class:
                        return $"{menu.ObjectType.GetEnumDescription()}\r\n\r\nТип {menu.Type}";

                    default:
                        return null;
                }
            }

            /// <summary>
            /// Lists each subscription on its own line and adds " (отсутствует)" to those also in
            /// SubscriptionsLack. The trailing blank line lets the text sit directly before the
            /// next section. The result is empty when there are no subscriptions.
            /// </summary>
            internal string GetSubscriptionsText()
            {
                if (!menu.Subscriptions.HasAny())
                    return string.Empty;

                return "Подписки: \r\n\r\n" +
                        menu.Subscriptions.Select(v => v + (menu.SubscriptionsLack.Contains(v) ? " (отсутствует)" : null)).Join("\r\n") +
                        "\r\n\r\n";
            }

            /// <summary>
            /// Builds a five-column table of name, type, required, default and description, with a
            /// header that leaves the first four columns blank above "Описание". Each padded column
            /// adds five spaces, so with the minimum widths 12, 3, 12 and 22 the rule is 49 + 35 =
            /// 84 dashes. Required arguments show an empty default, and line breaks in a
            /// description become " / " to keep one row per argument.
            /// </summary>
            internal string GetArgumentsTable()
            {
                if (!menu.SubMenus.HasAny())
                    return null;

                return $"{PadColumn("", maxMember)}" +
                       $"{PadColumn("", maxType)}" +
                       $"{PadColumn("", maxRequired)}" +
                       $"{PadColumn("", maxDefaultValue)}" +
                       $"Описание\r\n" +
                       $"{new string('-', maxMember + maxType + maxRequired + maxDefaultValue + 35)}" +
                       $"\r\n" +
                       menu.SubMenus?.Select(v => PadColumn(v.Name, maxMember) +
                                                                                     PadColumn(v.Type, maxType) +
                                                                                     PadColumn(v.Required ? "Да" : "Нет", maxRequired) +
                                                                                     PadColumn(v.Required ? string.Empty : v.DefaultVal, maxDefaultValue) +
                                                                                     Regex.Replace(v.Supertip ?? "", @"[\r\n]+", " / "))
                                          ?.Join("\r\n");
            }


            /// <summary>
            /// Builds a two-column table sorted by name; with the minimum widths 12 and 3 the rule
            /// is 12 + 3 + 20 = 35 dashes. It returns null when there are no sub-menus, so the
            /// caller prints "Нет".
            /// </summary>
            internal string GetMembersTable()
            {
                if (!menu.SubMenus.HasAny())
                    return null;

                return PadColumn("", maxMember) +
                       PadColumn("", maxType) +
                       "Описание\r\n" +
                       new string('-', maxMember + maxType + 20) +
                       "\r\n" +
                       menu.SubMenus?.OrderBy(v => v.Name)
                           .Select(v => PadColumn(v.Name, maxMember) + PadColumn(v.Type, maxType) + Regex.Replace(v.Supertip ?? "", @"[\r\n]+", " / "))
                           .Join("\r\n");
            }
        }
    }
}
