/*
 * Exposes one COM call that passes a list of codes to the dividend-yield method of the provider
 * resolved from Container and returns the table result.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;

using Common;
using System.Reflection;
using RennoTra.Common;

namespace RennoTra
{
    [Description("Предоставляет доступ к методам контроллера Archive")]
    [Guid("F1119190-EB97-4C82-B0FB-7A1128DC37D6")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class ShareComApi : BaseComApi, IShareComApi
    {
        /// <summary>
        /// Resolved on each construction of the object.
        /// </summary>
        private readonly IMoexComProvider _provider = Container.Resolve<IMoexComProvider>();

        /// <summary>
        /// codes is passed on as the raw COM value.
        /// </summary>
        [Description("Возвращает сведения о дивидендной доходности, получаемые с Московской Биржи")]
        public ITableResult MoexDividendYield(object codes)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetDividendYieldAsync, codes).GetTableResult();
    }
}
