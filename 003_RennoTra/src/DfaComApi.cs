using RennoTra.Models;
using RennoTra.Providers;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    /// <summary>
    /// КОМ-API, связанное с запросами в DFA.
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера Dfa")]
    [Guid("05181bb3-ec87-4d8f-9d32-dcb8de542e9e")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DfaComApi : BaseComApi, IDfaComApi
    {
        /// <summary>
        /// Resolved when a macro creates the object, before the base constructor runs. IDfaProvider
        /// must already be registered in the container, or object creation fails.
        /// </summary>
        private readonly IDfaProvider _provider = Container.Resolve<IDfaProvider>();
    }
}
