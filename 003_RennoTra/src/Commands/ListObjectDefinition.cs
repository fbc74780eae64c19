/*
 * Plain data holder describing a table's layout: autofilter list, sort, first cell address,
 * header, totals and stripe toggles, table style and per-column widths keyed by string; it carries
 * no behaviour.
 */
using System.Collections.Generic;

namespace RennoTra.Commands
{
	internal class ListObjectDefinition
	{
		public List<AutoFilterDefinition> AutoFilter { get; set; }
		public string FirstCellAddress { get; set; }
		public SortDefinition Sort { get; set; }
		public bool ShowAutoFilter { get; set; }
		public bool ShowHeaders { get; set; }
		public bool ShowTableStyleColumnStripes { get; set; }
		public bool ShowTableStyleFirstColumn { get; set; }
		public bool ShowTableStyleLastColumn { get; set; }
		public bool ShowTableStyleRowStripes { get; set; }
		public bool ShowTotals { get; set; }
		public object TableStyle { get; set; }
		internal Dictionary<string, double> ColWidths { get; set; }
	}
}
