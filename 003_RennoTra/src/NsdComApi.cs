using System.ComponentModel;
using System.Runtime.InteropServices;

using RennoTra.ComApi.Interfaces;
using RennoTra.Providers;

namespace RennoTra
{
	/// <summary>
	/// Предоставляет доступ к методам контроллера Nsd
	/// </summary>
	[Description("Предоставляет доступ к методам контроллера Nsd")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("C6ED598A-93BF-4835-8262-B0B6299F9006")]
	public class NsdComApi : BaseComApi, INsdComApi
	{
		/// <summary>
		/// Resolved from the container when the instance is created.
		/// </summary>
		private readonly INsdComProvider _provider = Container.Resolve<INsdComProvider>();
    }
}
