/*
 * COM-visible facade over the Nsd provider that returns instrument common data and issuer data as
 * table results through MakeComCallAsync; the provider is resolved once for each instance.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

using RennoTra.ComApi.Interfaces;
using RennoTra.Providers;
using System.Reflection;
using RennoTra.Common;
using RennoTra.Helpers;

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
		private readonly INsdComProvider _provider = Container.Resolve<INsdComProvider>();

		/// <summary>
		/// codes may be left out, and the call helper then receives null in its place.
		/// </summary>
		[Description("Возвращает общие данные по инструментам из базы НРД")]
		public ITableResult GetCommonData(object codes = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCommonDataAsync, codes).GetTableResult();

		/// <summary>
		/// companyCodes is optional in the same way.
		/// </summary>
		[Description("Возвращает данные эмитентов из базы НРД")]
		public ITableResult GetNsdEmitents(object companyCodes = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetNsdEmitentsAsync, companyCodes).GetTableResult();
    }
}
