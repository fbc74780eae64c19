/*
 * Dialog outcomes valued 0 to 7 in declaration order. None is the default.
 */
namespace RennoTra.UI
{
    public enum DialogResult
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No
    }
}
