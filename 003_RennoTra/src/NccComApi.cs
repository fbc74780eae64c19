using System.ComponentModel;
using System.Runtime.InteropServices;

using RennoTra.ComApi.Interfaces;

using RennoTra.Providers;

namespace RennoTra
{
	/// <summary>
	/// Предоставляет доступ к методам НКЦ
	/// </summary>
	[Description("Предоставляет доступ к методам НКЦ")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("FA98A561-BDD8-4D57-805B-37BDAF2355D0")]
	public class NccComApi : BaseComApi, INccComApi
	{
		/// <summary>
		/// The same MOEX provider interface that the MOEX API uses, plus a separate NCC provider.
		/// </summary>
		private readonly IMoexComProvider _provider = Container.Resolve<IMoexComProvider>();
		private readonly INccComProvider _nccProvider = Container.Resolve<INccComProvider>();
	}
}
