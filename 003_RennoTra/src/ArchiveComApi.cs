using System;
using System.ComponentModel;


using Serilog;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using Common;
using System.Runtime.InteropServices;

namespace RennoTra
{
    /// <inheritdoc cref="IArchiveComApi"/>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D49ACCDC-5D88-4582-BBC1-413D19F063C3")]
    [Description("Предоставляет доступ к методам контроллера Archive")]
    [ComVisible(true)]
    public class ArchiveComApi : BaseComApi, IArchiveComApi
    {
        /// <summary>
        /// The providers are resolved right away when the object is built; Lazy only wraps an
        /// instance that already exists and does not delay resolving it.
        /// </summary>
        private readonly Lazy<IArchiveComProvider> _archiveComProvider = Lazy.Create(Container.Resolve<IArchiveComProvider>());
        private readonly Lazy<IEfirHistoryAggProvider> _efirHistoryAggProvider = Lazy.Create(Container.Resolve<IEfirHistoryAggProvider>());
    }
}
