/*
 * Parses memory-usage log lines into MemStatRecord rows for BaseStatCommand, using the pattern and
 * delegate below.
 */
using System;
using System.Runtime;
using System.Text.RegularExpressions;
using RennoTra.Log;

namespace RennoTra.Commands.HelpHandler
{
    internal class MemoryStatistics : BaseStatCommand<MemStatRecord>
    {
        /// <summary>
        /// Group 6 takes all text between the parenthesised number and the memory suffix, and group
        /// 7 takes the whole-megabyte figure.
        /// </summary>
        private static readonly Regex _recordRegex = new Regex(
            "^(\\d\\d):(\\d\\d):(\\d\\d)\\.(\\d{3}) \\[[A-Z]{3}\\] \\((\\d+)\\) (.*) \\(использовано памяти (\\d+) мб\\)",
            RegexOptions.Compiled);

        public MemoryStatistics(LogManager logManager) : base(logManager)
        {
        }

        public override Regex RecordRegex => _recordRegex;

        public override Action<MemStatRecord, Match> SetStatFields => (record, recordMatch) =>
        {
            // Groups 1–5 (time and the parenthesised number) are matched but not stored.
            record.Action = recordMatch.Groups[6].Value;
            record.MemoryMBytes = int.Parse(recordMatch.Groups[7].Value);
        };
    }
}
