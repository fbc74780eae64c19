/*
 * Contract for controls that expose a WinForms SizeType together with a float split width.
 */
using System.Windows.Forms;

namespace RennoTra.UI
{
    interface ISplittedControl
    {
        SizeType SplitSizeType { get; set; }
        float SplitWidth { get; set; }
    }
}
