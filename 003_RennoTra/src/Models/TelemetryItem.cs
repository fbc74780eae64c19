using Efir.DataHub.Models.Models.System;
using RennoTra.Helpers;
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

        /// <summary>
        /// Вид объекта: системный вызов, команда, функция листа или шаблон.
        /// </summary>
        public ObjectType ObjectType { get; set; }

        /// <summary>
        /// Способ запуска (меню, горячие клавиши и т.п.), если известен.
        /// </summary>
        public CallType? CallType { get; set; }

        /// <summary>
        /// Время вызова.
        /// </summary>
        public DateTime CallTime { get; set; }

        /// <summary>
        /// Имя вызванного объекта (метода, команды, функции или шаблона).
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// Действие с объектом (для шаблонов).
        /// </summary>
        public string ObjectAction { get; set; }

        /// <summary>
        /// Имя и версия шаблона, из которого сделан вызов.
        /// </summary>
        public string ObjectTypeName { get; set; }

        public string ObjectTypeVersion { get; set; }
    }

}
