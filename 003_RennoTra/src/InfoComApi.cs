using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using RennoTra.ComApi.Interfaces;
using RennoTra.Common;
using RennoTra.Helpers;
using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra
{
	/// <summary>
	/// Предоставляет доступ к методам контроллера Info
	/// </summary>
	[Description("Предоставляет доступ к методам контроллера Info")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("9860a36b-1a74-11ea-88a1-186024a4f1ba")]
	public class InfoComApi : BaseComApi, IInfoComApi
	{
		/// <summary>
		/// Resolved from the container each time a COM client creates this object.
		/// </summary>
		private readonly IInfoComProvider _provider = Container.Resolve<IInfoComProvider>();

        /// <summary>
        /// Field names kept out of generic output, shared by all instances.
        /// </summary>
        private static readonly string[] _excludeFields = new[] { "fintoolid", "isin", "reg_code", "code", "id_code" };
		/// <summary>
		/// A narrower exclusion list that leaves the identifier fields in.
		/// </summary>
		private static readonly string[] _fintoolExcludeFields = new[] { "code", "id_code" };
    }
}
