/*
 * Parses request log lines into DhRequestRecord rows. The static pattern and the field-filling
 * delegate are handed to BaseStatCommand, so changes to the log line format only need this pattern
 * and the group numbers below to stay in step.
 */
using System;
using System.Text.RegularExpressions;
using RennoTra.Log;

namespace RennoTra.Commands.HelpHandler
{
    internal class CallStatistics : BaseStatCommand<DhRequestRecord>
    {
        /// <summary>
        /// Groups 1–4 are the time parts and group 5 is the parenthesised number, neither read
        /// here; 6 is milliseconds, 7 is bytes, 8 is a slash path, and 9 is an optional brace body
        /// that gives an empty string when absent.
        /// </summary>
        private static readonly Regex _recordRegex = new Regex(
            "^(\\d\\d):(\\d\\d):(\\d\\d)\\.(\\d{3}) \\[[A-Z]{3}\\] \\((\\d+)\\) \\((\\d+)ms, (\\d+) bytes\\): ([\\w\\/]+) - ({.*})?",
            RegexOptions.Compiled);

        public CallStatistics(LogManager logManager) : base(logManager)
        {
        }

        public override Regex RecordRegex => _recordRegex;

        public override Action<DhRequestRecord, Match> SetStatFields => (record, recordMatch) =>
        {
            record.DurationMs = int.Parse(recordMatch.Groups[6].Value);
            // The same milliseconds are also kept as text, for example 1500 becomes
            // "00:00:01.5000000".
            record.Duration = TimeSpan.FromMilliseconds(int.Parse(recordMatch.Groups[6].Value)).ToString();
            record.SizeBytes = int.Parse(recordMatch.Groups[7].Value);
            record.Url = recordMatch.Groups[8].Value;
            record.Request = recordMatch.Groups[9].Value;
        };
    }
}
