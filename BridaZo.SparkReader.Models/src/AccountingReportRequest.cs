/*
 * Carries one DateTime, the only input this request type holds.
 */
using System;

namespace BridaZo.SparkReader.Models
{
    public class AccountingReportRequest
    {
        public DateTime Date { get; set; }
    }
}
