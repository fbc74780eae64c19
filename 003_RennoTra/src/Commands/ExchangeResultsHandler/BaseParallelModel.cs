using System;
using System.Runtime.InteropServices;
using Common;
using Efir.DataHub.Models.Models;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    /// <summary>
    /// Hidden from COM, so these rows are never exposed to Excel automation.
    /// </summary>
    [ComVisible(false)]
    public abstract class BaseParallelModel: global::Common.RowExtensions.IExcelRow, IFields
    {
        #region Additional fields

        /// <summary>
        /// Время загрузки (локальное время обновления данных в кэше).
        /// Время добавления в файл или базу данных.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Уникальный id, необходимый для того, чтобы определить - нужно ли обновлять запись или нет (если есть).
        /// </summary>
        public string Id { get; set; }

        #endregion
    }
}
