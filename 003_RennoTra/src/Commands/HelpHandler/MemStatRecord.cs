/*
 * Holds one memory log entry: megabytes in use and the action text.
 */
using System.ComponentModel;

namespace RennoTra.Commands.HelpHandler
{
    internal class MemStatRecord : BaseStatistics
    {
        [Description("Объем использованной памяти, мб")]
        public int? MemoryMBytes { get; set; }

        [Description("Действие")]
        public string Action { get; set; }

        /// <summary>
        /// An error message takes the place of the action text, so it shows in that column.
        /// </summary>
        public override void SetError(string message)
        {
            Action = message;
        }
    }
}
