using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.ComApi.Interfaces;

using RennoTra.Providers;

namespace RennoTra
{
    /// <summary>
    /// Предоставляет доступ к методам контроллера <see cref="T:Indicator"/>
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера Indicator")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("C2B3D43B-7A3C-41F7-8218-7CA127749160")]
    public class IndicatorComApi : BaseComApi, IIndicatorComApi
    {
        /// <summary>
        /// Resolved from the container when the instance is created, so COM activation fails if no
        /// provider is registered.
        /// </summary>
        private readonly IIndicatorComProvider _provider = Container.Resolve<IIndicatorComProvider>();
    }
}
