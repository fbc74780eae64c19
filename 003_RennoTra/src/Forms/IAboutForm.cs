/*
 * Form that is shown through a blocking ShowDialog call.
 */
namespace RennoTra.Forms
{
    public interface IAboutForm : IForm
    {
        void ShowDialog();
    }
}
