/*
 * COM-visible pair holding an int dialog result and a DontAskAnymore flag.
 */
using System.Runtime.InteropServices;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("62B080D6-8228-4AB7-82BF-007303D62E17")]
    public interface IProgressInterruptResult
    {
        int DialogResult { get; set; }
        bool DontAskAnymore { get; set; }
    }
}
