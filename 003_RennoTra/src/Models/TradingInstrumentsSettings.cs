/*
 * Describes a trading-instrument filter. Exchanges and instrument types are each a value/address
 * pair of typed ids, with filter items and an archive flag. The obsolete Exchanges and
 * ExchangeTypes properties adapt those pairs to the address-settings shape, so files saved in that
 * shape load into the pairs.
 */
using System;
using System.ComponentModel;
using RennoTra.Caches;

namespace RennoTra.Models
{
	/// <summary>
	/// Trading instruments filtered by exchanges and instrument types.
	/// </summary>
	public class TradingInstrumentsSettings : BaseUniversalSettings, IFilterSettings
	{
		#region Settings
		/// <summary>
		/// The getter builds a new GenericAddressSettings on each call, so edits to the returned
		/// object are not written back; a missing pair gives null Codes and CodesAddress. The
		/// setter creates the pair if it is null, then copies Codes and CodesAddress into it.
		/// </summary>
		[Obsolete("Устарело в 2.26.0218")]
		public IObjectsAddressSettings Exchanges { get { return new GenericAddressSettings() { Codes = ExchangesValueAddress?.Value, CodesAddress = ExchangesValueAddress?.Address }; } set { ExchangesValueAddress = ExchangesValueAddress ?? new ValueAddress<TypedId[]>(); ExchangesValueAddress.Value = value.Codes; ExchangesValueAddress.Address = value.CodesAddress; } }
		/// <summary>
		/// Same adapter as Exchanges, backed by ExchangeTypesValueAddress.
		/// </summary>
		[Obsolete("Устарело в 2.26.0218")]
		public IObjectsAddressSettings ExchangeTypes { get { return new GenericAddressSettings() { Codes = ExchangeTypesValueAddress?.Value, CodesAddress = ExchangeTypesValueAddress?.Address }; } set { ExchangeTypesValueAddress = ExchangeTypesValueAddress ?? new ValueAddress<TypedId[]>(); ExchangeTypesValueAddress.Value = value.Codes; ExchangeTypesValueAddress.Address = value.CodesAddress; } }

		/// <summary>
		/// Kept so older saved settings still load.
		/// </summary>
		[Obsolete("Устарело в 2.26.0218")]
		public string Filter { get; set; }

		/// <summary>
		/// Edited as a filtered tree whose entries come from the exchanges initializer.
		/// </summary>
		[Description("Площадки")]
		[ControlInitializer(typeof(IExchangesInitializer))]
		[ControlTab(Models.ControlType.FilteredTree)]
		public ValueAddress<TypedId[]> ExchangesValueAddress { get; set; } = new ValueAddress<TypedId[]>();
		[Description("Типы инструментов")]
		[ControlInitializer(typeof(IExchangeTypesInitializer))]
		[ControlTab(Models.ControlType.FilteredTree)]
		public ValueAddress<TypedId[]> ExchangeTypesValueAddress { get; set; } = new ValueAddress<TypedId[]>();

		/// <summary>
		/// No default, so this is null until set or loaded.
		/// </summary>
		public FilterItem[] FilterItems { get; set; }

		/// <summary>
		/// Включать архивные инструменты; null - не включать.
		/// </summary>
		[Description("Включать архивные инструменты")]
		public bool? IncludeArchiveInstruments { get; set; }

		#endregion
		/// <summary>
		/// Fixed cache type for trading instruments.
		/// </summary>
		public CacheType CacheType => CacheType.TradingInstrumentsCache;
	}
}
