/*
 * Lists the possible input origins; None, being first, is the enum's default value.
 */
namespace RennoTra.Forms
{
    public enum InputSource
    {
        None,
        Range,
        Clipboard,
        UI,
        List
    }
}
