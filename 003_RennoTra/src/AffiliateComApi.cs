using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Timers;
using Serilog;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using Common;

namespace RennoTra
{
    /// <inheritdoc cref="IAffiliateComApi"/>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("37EAA2B4-BEF1-4623-AF33-DB04FFAFABA2")]
    [Description("Предоставляет доступ к методам контроллера Affiliate")]
    [ComVisible(true)]
    public class AffiliateComApi : BaseComApi, IAffiliateComApi
    {
        /// <summary>
        /// Resolved from the container once per COM object when it is created.
        /// </summary>
        private readonly IAffiliateComProvider _provider = Container.Resolve<IAffiliateComProvider>();
    }
}
