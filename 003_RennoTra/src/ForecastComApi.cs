using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Providers;

namespace RennoTra
{
    [Guid("5afce471-324e-40f4-b3a7-c57b4905301a"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Description("Предоставляет доступ к методам контроллера Forecast")]
    public class ForecastComApi: BaseComApi, IForecastComApi
    {
        /// <summary>
        /// The provider is resolved from the container when the object is created.
        /// </summary>
        private readonly IForecastComProvider _provider = Container.Resolve<IForecastComProvider>();
        
    }
}
