using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.Caches;

using BridaZo.Common;
using DataHubAdapter;
using Common;

namespace RennoTra
{
    /// <summary>
    /// COM entry point for the event calendar.
    /// </summary>
    [Description("Предоставляет доступ к календарю событий")]
    [Guid("702794F1-1DD4-4AF1-B275-82A0A36CB056")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class TimeTable : BaseComApi, ITimeTable
    {
        /// <summary>
        /// Resolved once, when COM creates the object.
        /// </summary>
        private readonly ITimeTableComProvider _provider = Container.Resolve<ITimeTableComProvider>();
    }
}
