using System;
using System.Collections.Generic;
using RennoTra.Models;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма вызова функций по работе с РСБУ-отчетностью
    /// </summary>
    public interface IRsbuReportSettingsForm : INonModalForm<RsbuReportSettings>
    {
        /// <summary>
        /// Метод получения списка отчетов
        /// </summary>
        Func<IEnumerable<TypedId>, IEnumerable<RsbuReportListFields>> ReportsListLoader { get; set; }
    }
}
