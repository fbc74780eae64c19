/*
 * A list row that keeps the RibbonMenu it was built from, so selection handlers can get the menu
 * back. Its sub-item texts form four columns in short view and nine in full view, which is the
 * order DisplayOnSheet reads by index.
 */
using RennoTra.Models.UI;
using System;
using System.Windows.Forms;

namespace RennoTra.Forms
{
    partial class RibbonDictionaryForm
    {
        private class LVMenuItem : ListViewItem
        {
            public LVMenuItem(RibbonMenu m, bool isShortView)
                : base(GetItemTexts(m, isShortView)) => Menu = m;

            public RibbonMenu Menu { get; set; }

            private static string[] GetItemTexts(RibbonMenu m, bool isShortView)
            {
                // In short view the row holds the type description, display name, Type and
                // Supertip, so only sub-items 0 to 3 exist.
                if (isShortView)
                    return new[] { m.ObjectType.GetEnumDescription(), GetItemText(m), m.Type, m.Supertip };
                else
                {
                    switch (m.ObjectType)
                    {
                        // A parameter row repeats its owning command and builds the name from the
                        // parent and grandparent, so grandparent "Grp" and parent "Cmd" give
                        // "Grp.Cmd". The parameter's own five columns follow.
                        case RibbonMenu.ObjectTypeEnum.Parameter:
                            return new[] { m?.Parent.ObjectType.GetEnumDescription(), $"{m.Parent.Parent.Name}.{m.Parent.Name}",
                                            m.Parent.Type, m.Parent.Supertip, m.Name, m.Type, m.Required ? "Да" : "Нет", m.DefaultVal, m.Supertip};
                        case RibbonMenu.ObjectTypeEnum.COMParameter:
                        case RibbonMenu.ObjectTypeEnum.ConstClass:
                            return new[] { m.Parent.ObjectType.GetEnumDescription(), m.Parent.Name,
                                            m.Parent.Type, m.Parent.Supertip, m.Name, m.Type, m.Required ? "Да" : "Нет", m.DefaultVal, m.Supertip};

                        // Rows without a parameter still fill all nine columns, with a placeholder
                        // in the parameter-name column.
                        default:
                            return new[] { m.ObjectType.GetEnumDescription(), GetItemText(m), m.Type, m.Supertip,
                                           "<нет параметров>", "", "", "", ""};
                    }
                }
            }

            /// <summary>
            /// Name "Foo" with handler "Bar" gives "Foo (Bar)". With no handler and parent "P" it
            /// gives "P.Foo", and otherwise just "Foo".
            /// </summary>
            private static string GetItemText(RibbonMenu m) => m.Handler.Is() ? $"{m.Name} ({m.Handler})" : (m.Parent is object ? $"{m.Parent.Name}.{m.Name}" : m.Name);
        }
    }
}
