using System;
using System.ComponentModel;

namespace RennoTra.Commands.HelpHandler
{
    /// <summary>
    /// One record of a statistics table read from the add-in's log: the time and thread of the log
    /// line; the derived record adds the values of its kind. Columns are captioned by Description.
    /// </summary>
    internal abstract class BaseStatistics
    {
        [Description("Время")]
        public DateTime? Time { get; set; }

        [Description("Поток")]
        public int? ThreadId { get; set; }

        /// <summary>
        /// Shows why the values of a log line could not be read.
        /// </summary>
        public abstract void SetError(string message);
    }
}
