using System;

namespace RennoTra.Models
{

    /// <summary>
    /// Элемент телеметрии.
    /// </summary>
    [Obsolete("удалить при восстановлении телеметрии")]
    public class TelemetryItem
    {
        /// <summary>
        /// Время события.
        /// </summary>
        public DateTime DateTime { get; set; }
    }

}
