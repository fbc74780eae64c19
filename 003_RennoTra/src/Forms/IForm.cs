/*
 * Base form contract: modality, help link, caption text and a test mode flag.
 */
namespace RennoTra.Forms
{

    public interface IForm
    {
        bool IsModal { get; }
        string HelpLink { get; set;  }
        string Text { get; set; }
        bool TestMode { get; set; }
    }
}
