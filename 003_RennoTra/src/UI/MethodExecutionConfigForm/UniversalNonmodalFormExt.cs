using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI.Controls.RefEdit;
using RennoTra.UI.MethodExecutionConfigForm;

namespace RennoTra.UI.MethodExecutionConfigForm
{
    internal static class UniversalNonmodalFormExt
    {
        public const int GENERAL_ROW_HEIGHT = 40;
        public const int DATEFROMTO_ROW_HEIGHT = 130;
        public const int LABEL_LEFT_MARGIN = 3;

        /// <summary>
        /// Fills its cell with no margin. Split controls get a 50% split, and labels get a small
        /// top and left pad. Returns the same control so calls can chain.
        /// </summary>
        public static T ApplyDefaults<T>(this T control, string name = null) where T: Control
        {
            control.Dock = DockStyle.Fill;
            // Mono keeps a null Name, and its TableLayoutPanel looks a control up by name while adding it.
            control.Name = name ?? string.Empty;
            control.Margin = new Padding();

            if (control is ISplittedControl splitControl)
            {
                splitControl.SplitSizeType = SizeType.Percent;
                splitControl.SplitWidth = 50f;
            }
            if (control is Label label)
            {
                label.AutoSize = true;
                label.Padding = new Padding { Top = 4, Left = LABEL_LEFT_MARGIN };
            }
            return control;
        }

        /// <summary>
        /// A property is a general setting when it has a Description, has no ControlTab attribute,
        /// holds no codes (they get a tab) and is not FilterItems.
        /// </summary>
        public static bool IsGeneralSetting(PropertyInfo pi)
            => pi.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>() != null
            && pi.GetCustomAttribute<ControlTabAttribute>() == null
            && !typeof(IObjectsAddressSettings).IsAssignableFrom(pi.PropertyType)
            && pi.Name != "FilterItems";

        /// <summary>
        /// Picks an editor from the value type inside an IValueAddress, or from a plain value (edited as a value with an
        /// address). Nullable types are unwrapped first, so bool? also gets a CheckRef. A list of strings is
        /// typed comma-separated. Any other type falls back to a label showing the type name.
        /// </summary>
        public static Control ControlByType(this Type type)
        {
            if (typeof(IValueAddress).IsAssignableFrom(type) || type.IsPlainValue())
            {
                // Expects a generic type. First() throws InvalidOperationException when there are
                // no generic arguments.
                Type innerType = type.IsPlainValue() ? type : type.GetGenericArguments().First();
                innerType = Nullable.GetUnderlyingType(innerType) ?? innerType;
                if (innerType == typeof(bool))
                {
                    return new CheckRef();
                }
                if (innerType == typeof(int) || innerType == typeof(long) || innerType == typeof(TypedId) || innerType == typeof(string))
                {
                    return new TextRef();
                }
                if (innerType == typeof(string[]))
                {
                    return new TextListRef();
                }
                if (innerType == typeof(DateTime))
                {
                    return new DateRef();
                }
                if (innerType.IsEnum)
                {
                    var cr = new ComboRef();
                    // SetEnumValues is generic, so the enum type known only at run time is bound
                    // through reflection.
                    var method = cr.GetType().GetMethod(nameof(ComboRef.SetEnumValues), BindingFlags.Instance | BindingFlags.Public).MakeGenericMethod(innerType);
                    method.Invoke(cr, new object[] { false });
                    return cr;
                }
            }
            return new Label { Text = type.ToString(), AutoSize = true };
        }

        /// <summary>
        /// A setting of a plain bool, enum, string, number or date (nullable or not): its editor gets it as a ValueAddress of its
        /// type, and OK writes the value back.
        /// </summary>
        public static bool IsPlainValue(this Type type) => (Nullable.GetUnderlyingType(type) ?? type) is var t
            && (t == typeof(bool) || t.IsEnum || t == typeof(string) || t == typeof(int) || t == typeof(long) || t == typeof(DateTime));

        public static Control ControlByControlType(this ControlType type)
        {
            switch (type)
            {
                case ControlType.Boolean:
                    return new CheckRef();
                case ControlType.EnumCombo:
                    return new ComboRef();
                case ControlType.EnumCombo0:
                    // Differs from EnumCombo only by AddNull.
                    return new ComboRef { AddNull = true };
                case ControlType.SingleDate:
                    return new DateRef();
                case ControlType.StartDate:
                    return new DateRef { ShowCheckBox = false };
                case ControlType.TextBox:
                    return new TextRef();
                case ControlType.TextDateTime:
                    return new DateTimeRef();
                case ControlType.EnumCheckbox:
                    return new CheckListRef();
                case ControlType.CompanyRef:
                    return kb<DataHubAdapter.ICompaniesCache>();
                case ControlType.IndexRef:
                    return kb<DataHubAdapter.IIndexesCache>();
                case ControlType.FinToolRef:
                    return kb<DataHubAdapter.IFinToolCache>();
                case ControlType.MoexSecuritiesRef:
                    return kb<DataHubAdapter.IMoexSecuritiesCache>();
                case ControlType.InstrumentKindCodeRef:
                    return kb<DataHubAdapter.IDfaInstrumentsCache>();
                default:
                    return new Label { Text = type.ToString(), AutoSize = true };
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so each type test pairs with its own emptiness check.
        /// An IValueAddress is checked again on the value it holds.
        /// </summary>
        public static bool IsValueEmpty(this object value) => value == null || value is string string0 && string0.IsNone()
                                                          || value is TypedId typedId && typedId.Id.IsNone()
                                                          || value is IValueAddress valueAddress && IsValueEmpty(valueAddress.GetValue());

        public static object GetControlValue(this IValueControl valueControl)
        {
            var orig = valueControl.GetValue();
            // Unwraps only one level of IValueAddress.
            return orig is IValueAddress addr ? addr.GetValue() : orig;
        }

        /// <summary>
        /// Walks up the parents to the nearest TabPage. An extension call on a null parent returns
        /// null, so reaching the top gives null.
        /// </summary>
        public static TabPage GetParentTab(this Control c) => c == null ? null : c.Parent as TabPage ?? c.Parent.GetParentTab();

        /// <summary>
        /// Builds an ObjectRefEdit bound to cache T.
        /// </summary>
        internal static ObjectRefEdit kb<T>() where T : RennoTra.Caches.ITypedCache
        {
            var control = new ObjectRefEdit();
            control.ResolveCache<T>(false);
            return control;
        }
}

    /// <summary>
    /// A list of strings typed comma-separated, as the settings' descriptions say.
    /// </summary>
    internal class TextListRef : TextRef
    {
        protected override object GetEditorValue() => base.GetEditorValue().TryParseToStringArray(out var list) ? list : null;

        protected override void SetEditorValue(object value) => base.SetEditorValue(value is string[] list ? list.Join(", ") : value);
    }
}
