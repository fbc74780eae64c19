/*
 * COM-visible facade over the marking provider for code lists, rule lists and instrument marking
 * values. Each method passes its reflection info, this instance, a provider method and the raw
 * arguments to MakeComCallAsync and returns the outcome as a table result.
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
	/// Предоставляет доступ к методам контроллера Marking
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("a9baea11-1360-4c1e-b768-b2018ee015dd")]
	[Description("Предоставляет доступ к методам контроллера Marking")]
	public class MarkingComApi : BaseComApi, IMarkingComApi
	{
		private readonly IMarkingProvider _provider = Container.Resolve<IMarkingProvider>();

		[Description("Cправочник кодов, используемых для значений маркировки")]
		public ITableResult GetCodes(object date = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCodesAsync, date).GetTableResult();

		[Description("Справочник правил выполнения маркировки")]
		public ITableResult GetRules(string filter = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetRulesAsync, filter).GetTableResult();

		/// <summary>
		/// dateFrom and dateTo bound the period whose overlapping marking intervals are returned.
		/// Both may be left out, and filter is passed on as a string.
		/// </summary>
		[Description("Информация о маркировках инструментов, отрезки действия которых пересекаются с заданным")]
		public ITableResult GetValues(object instrumentTypedIds, object dateFrom = null, object dateTo = null, string filter = null)
			=> MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetValuesAsync, instrumentTypedIds, dateFrom, dateTo, filter).GetTableResult();
	}
}
