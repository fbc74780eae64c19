/*
 * Holds one parsed request log entry: its duration as a number and as formatted text, its response
 * size, and its path and request body, each described for display.
 */
using System.ComponentModel;

namespace RennoTra.Commands.HelpHandler
{
    internal class DhRequestRecord : BaseStatistics
    {
        [Description("Продолжительность запроса в мс")]
        public int? DurationMs { get; set; }

        [Description("Продолжительность запроса в чч:мм:сс.мс")]
        public string Duration { get; set; }

        [Description("Размер ответа")]
        public int? SizeBytes { get; set; }

        [Description("Адрес запроса")]
        public string Url { get; set; }

        [Description("Текст запроса")]
        public string Request { get; set; }

        /// <summary>
        /// Error text goes into the Request column, so a line that failed shows its message where
        /// the body would be.
        /// </summary>
        public override void SetError(string message)
        {
            Request = message;
        }
    }
}
