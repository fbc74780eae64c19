using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

using Common;

using RennoTra.Providers;

using BridaZo.Common;

namespace RennoTra
{
    /// <summary>
    /// COM entry point for RuPrice calls; the provider comes from the container when the object is
    /// created.
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера RuPrice")]
    [Guid("16924B2A-E0DB-4FDF-8E2D-D33100FB89D2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class RuPriceComApi : BaseComApi, IRuPriceComApi
    {
        /// <summary>
        /// Resolved once per COM object instance.
        /// </summary>
        private readonly IRuPriceComProvider _provider = Container.Resolve<IRuPriceComProvider>();
    }
}
