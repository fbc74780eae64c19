using System.ComponentModel;
using System.Runtime.InteropServices;

using RennoTra.ComApi.Interfaces;

using RennoTra.Providers;

namespace RennoTra
{
	/// <summary>
	/// Предоставляет доступ к методам контроллера <see cref="T:Mifid"/>
	/// </summary>
	[Description("Предоставляет доступ к методам контроллера Mifid")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("1E0CC1C0-464D-4848-AFBD-B1326DF51789")]
	public class MifidComApi : BaseComApi, IMifidComApi
	{
		/// <summary>
		/// Resolved from the container when the instance is created.
		/// </summary>
		private readonly IMifidComProvider _provider = Container.Resolve<IMifidComProvider>();
	}
}
