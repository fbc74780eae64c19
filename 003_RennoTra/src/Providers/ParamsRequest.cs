using System;
using System.Net.Http;
using BondCalculator.AccruedInterest.Models;
using Common;

namespace RennoTra.Providers
{
    /// <summary>
    /// Parameter set for an Excel-invoked request: an id, an optional date, requested fields, name
    /// and note display options, AutoClean, and a string flag.
    /// </summary>
    public class ParamsRequest : ExcelInvokeParams
    {
        public string Id { get; set; }
        public DateTime? Date { get; set; }
        public string[] Fields { get; set; }
        public Models.NameType? ShowNames { get; set; }
        public BondDateParamsProvider.NotesType? ShowNotes { get; set; }
        public int AutoClean { get; set; }
        public bool IsString { get; set; }
    }
}
