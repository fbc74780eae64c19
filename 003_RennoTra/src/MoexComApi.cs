using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

using RennoTra.ComApi.Interfaces;
using RennoTra.Helpers;
using RennoTra.Providers;

namespace RennoTra
{
	/// <summary>
	/// Предоставляет доступ к методам контроллера <see cref="T:MOEX"/>
	/// </summary>
	[Description("Предоставляет доступ к методам контроллера MOEX")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("3985F160-EEEF-4A00-90F0-8C37E8CA41C2")]
	public class MoexComApi : BaseComApi, IMoexComApi
	{
		/// <summary>
		/// Never returns None: it is reported as UnsupportedContractType, so callers see a single
		/// failure code.
		/// </summary>
		[Description("Валидирует код ПФИ")]
		public int ValidatePfiCode(
			[Description("Код ПФИ")] string code)
		{
			Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);
			var result = _moexComProvider.ValidatePfiCode(code);
			return result == RennoTra.Models.DerivativeType.None ? (int)RennoTra.Models.DerivativeType.UnsupportedContractType : (int)result;
		}

		/// <summary>
		/// Providers are resolved per instance when a COM client creates the object.
		/// </summary>
		private readonly IMoexOfficialResultProvider _officialProvider = Container.Resolve<IMoexOfficialResultProvider>();
		private readonly IMoexComProvider _moexComProvider = Container.Resolve<IMoexComProvider>();
		private readonly IFondMarketRatesProvider _fondMarketRatesProvider = Container.Resolve<IFondMarketRatesProvider>();
	}
}
