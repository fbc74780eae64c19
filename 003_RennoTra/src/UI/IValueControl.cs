/*
 * Untyped get and set pair for a control's value, passed as object.
 */
namespace RennoTra.UI
{
    interface IValueControl
    {
        object GetValue();
        void SetValue(object value);
    }
}
