using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Providers;

namespace RennoTra
{
    [Guid("9860a36d-1a74-11ea-88a1-186024a4f1ba"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Description("Предоставляет доступ к методам контроллера Emitent")]
    public class EmitentComApi: BaseComApi, IEmitentComApi
    {
        /// <summary>
        /// The provider is resolved from the container when the object is created.
        /// </summary>
        private readonly IEmitentComProvider _provider = Container.Resolve<IEmitentComProvider>();
        
    }
}
