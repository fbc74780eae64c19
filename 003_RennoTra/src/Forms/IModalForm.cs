/*
 * Modal form that takes settings of type T and returns settings of T.
 */
namespace RennoTra.Forms
{
    public interface IModalForm<T> : IForm
    {
        T SetAndGetSettings(T settings);
    }
}
