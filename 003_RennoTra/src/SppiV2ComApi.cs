using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using DataHubAdapter;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra
{
    /// <summary>
    /// COM entry point for SppiV2 calls.
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера SppiV2")]
    [Guid("52051966-B3A4-42B3-B7EC-B468D14377A1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class SppiV2ComApi : BaseComApi, ISppiV2ComApi
    {
        /// <summary>
        /// Resolved from the container at construction.
        /// </summary>
        private readonly ISppiV2ComProvider _provider = Container.Resolve<ISppiV2ComProvider>();
    }
}
