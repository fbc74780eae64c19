using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Providers;

namespace RennoTra
{
    [Guid("BA115715-C63E-405D-BE0E-A0BCD3C39AC4"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Description("Предоставляет доступ к календарям празничных дней")]
    public class HolidayComApi: BaseComApi, IHolidayComApi
    {
        /// <summary>
        /// Resolved through EfirContainer, not Container as in the other APIs.
        /// </summary>
        private readonly IInfoComProvider _infoComProvider = EfirContainer.Resolve<IInfoComProvider>();

    }
}
