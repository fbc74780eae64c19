/*
 * Form whose EditMode flag can be read and set.
 */
namespace RennoTra.Forms
{
    public interface IEditableForm : IForm
    {
        bool EditMode { get; set; }
    }
}
