using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;

using BridaZo.Common;

namespace RennoTra
{
    /// <summary>
    /// COM entry point for solvency data.
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера Solvency")]
    [Guid("F7AEE320-A883-474B-A316-948665C2EB46")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class SolvencyComApi : BaseComApi, ISolvencyComApi
    {
        /// <summary>
        /// Resolved from the container at construction.
        /// </summary>
        private readonly ISolvencyProvider _provider = Container.Resolve<ISolvencyProvider>();
    }
}
