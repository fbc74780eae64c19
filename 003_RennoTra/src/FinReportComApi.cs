using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Providers;

namespace RennoTra
{
    [Guid("6128079E-1C80-4960-A956-F16BEA96541A"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Description("Предоставляет доступ к методам отчетности компаний")]
    public class FinReportComApi: BaseComApi, IFinReportComApi
    {
        /// <summary>
        /// The provider is resolved from the container when the object is created.
        /// </summary>
        private readonly IFinReportComProvider _finReportComProvider = Container.Resolve<IFinReportComProvider>();

    }
}
