/*
 * Callback signature for check box clicks, passing a column index and a bool state.
 */
namespace RennoTra.Grid
{
    public delegate void CheckBoxClickedHandler(int columnIndex, bool state);
}
