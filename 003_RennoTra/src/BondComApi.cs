using System.ComponentModel;
using System.Runtime.InteropServices;
using Common;
using RennoTra.Providers;

namespace RennoTra
{
    /// <summary>
    /// Предоставляет доступ к методам контроллера Bond
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера Bond")]
    [Guid("1509EE6C-0D20-449D-B125-C732551BDE48")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class BondComApi : BaseComApi, IBondComApi
    {
        /// <summary>
        /// All three providers are resolved from the container each time a COM instance is created.
        /// </summary>
        private readonly IBondComProvider _bondComProvider = Container.Resolve<IBondComProvider>();
        private readonly IBondDateParamsProvider _dateParamsProvder = Container.Resolve<IBondDateParamsProvider>();
        private readonly IBondCalcProvider _bondCalcProvider = Container.Resolve<IBondCalcProvider>();
    }
}
