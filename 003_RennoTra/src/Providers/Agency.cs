/*
 * Describes the fixed set of known rating agencies as shared static instances, each with a code, a
 * numeric id, a sort order and an aggregation group. FromId resolves an optional id to one of
 * these instances or to a fallback, and equality and hashing use only AgencyId, so a fallback with
 * a known id still equals the static instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Providers
{
	public class Agency
	{
		public string Code { get; set; }
		public int AgencyId { get; set; }
		/// <summary>
		/// Defaults to int.MaxValue, so agencies without an explicit order sort after all known
		/// ones.
		/// </summary>
		public int Order { get; set; } = int.MaxValue;
		
		private Agency() { }

		public static readonly Agency Akra = new Agency
			{Code = "AKRA", AgencyId = 13, Order = 1, AggregationGroup = AggregationGroup.Ru};

		public static readonly Agency Expert = new Agency
			{Code = "RAEX", AgencyId = 4, Order = 2, AggregationGroup = AggregationGroup.Ru};

		public static readonly Agency Ncr = new Agency
			{Code = "NCR", AgencyId = 17, Order = 3, AggregationGroup = AggregationGroup.Ru};
		
		public static readonly Agency Nra = new Agency
			{Code = "NRA", AgencyId = 5, Order = 4, AggregationGroup = AggregationGroup.Ru};

		public static readonly Agency Moodys = new Agency
			{Code = "MDS", AgencyId = 2, Order = 5, AggregationGroup = AggregationGroup.Big3};

		public static readonly Agency StandardAndPoors = new Agency
			{Code = "SP", AgencyId = 1, Order = 6, AggregationGroup = AggregationGroup.Big3};

		public static readonly Agency Fitch = new Agency
			{Code = "FCH", AgencyId = 3, Order = 7, AggregationGroup = AggregationGroup.Big3};

		public static readonly Agency AmBest = new Agency
			{Code = "AMB", AgencyId = 11, Order = 8, AggregationGroup = AggregationGroup.Big3};

		/// <summary>
		/// Must stay declared after the agency fields: static initializers run in textual order,
		/// and earlier placement would fill the list with nulls.
		/// </summary>
		public static List<Agency> KnownAgencies = new List<Agency>
		{
			Akra, Expert, Ncr, Nra, Moodys, 
			StandardAndPoors, Fitch, AmBest
		};

		private static readonly Agency NullAgency = new Agency
		{
			Order = int.MaxValue
		};

		/// <summary>
		/// Built once from KnownAgencies during static initialization, so agencies added to the
		/// list later are not found by FromId. ToDictionary throws if two known agencies share an
		/// AgencyId.
		/// </summary>
		private static readonly Dictionary<int, Agency> _agencyById = KnownAgencies.ToDictionary(a => a.AgencyId);

		public AggregationGroup AggregationGroup { get; set; }
		
		/// <summary>
		/// A null id yields the single shared NullAgency. An unknown id, e.g. 99, yields a fresh
		/// Agency with AgencyId 99, no code and the last order.
		/// </summary>
		public static Agency FromId(int? id)
		{
			if (id == null)
				return NullAgency;

			if (!_agencyById.TryGetValue((int) id, out var agency))
				return new Agency
				{
					AgencyId = (int) id,
					Order = int.MaxValue
				};
			return agency;
		}

		public bool IsBig3()
		{
			return AggregationGroup == AggregationGroup.Big3;
		}

		public override bool Equals(object obj)
		{
			return obj is Agency a && Equals(a);
		}
		
		private bool Equals(Agency other)
		{
			return other != null && AgencyId == other.AgencyId;
		}
		
		public override int GetHashCode()
		{
			return AgencyId.GetHashCode();
		}
	}
}
