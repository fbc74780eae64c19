using System.ComponentModel;
using System.Runtime.InteropServices;

using RennoTra.ComApi.Interfaces;

using RennoTra.Providers;

namespace RennoTra
{
	/// <summary>
	/// Предоставляет доступ к методам контроллера Rating
	/// </summary>
	[Description("Предоставляет доступ к методам контроллера Rating")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("3249FDEE-6440-488D-B026-F113A90C591C")]
	public class RatingComApi : BaseComApi, IRatingComApi
	{
		/// <summary>
		/// Both providers are resolved per instance when a COM client creates the object.
		/// </summary>
		private readonly IRatingComProvider _provider = Container.Resolve<IRatingComProvider>();
		private readonly IRatingsProvider _ratingsProvider = Container.Resolve<IRatingsProvider>();

		/// <summary>
		/// Field names left out of generic rating output.
		/// </summary>
		private static readonly string[] _excludeFields = new[] { "AggLvl", "Value" };
	}
}
