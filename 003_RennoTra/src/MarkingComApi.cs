using System.ComponentModel;
using System.Runtime.InteropServices;

using RennoTra.ComApi.Interfaces;

using RennoTra.Providers;

namespace RennoTra
{
	/// <summary>
	/// Предоставляет доступ к методам контроллера Marking
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("a9baea11-1360-4c1e-b768-b2018ee015dd")]
	[Description("Предоставляет доступ к методам контроллера Marking")]
	public class MarkingComApi : BaseComApi, IMarkingComApi
	{
		/// <summary>
		/// Resolved from the container when the instance is created.
		/// </summary>
		private readonly IMarkingProvider _provider = Container.Resolve<IMarkingProvider>();
	}
}
