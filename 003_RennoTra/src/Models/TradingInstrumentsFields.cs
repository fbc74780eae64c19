/*
 * Holds one trading instrument row: its identifiers, board, market, lot and currency data, plus
 * the status of the requested-code lookup. Through its methods it acts as a cache item, whose
 * primary and secondary ids both come from id_iss.
 */
using Efir.DataHub.Models.Models;
using RennoTra.Caches;
using System;

namespace RennoTra.Models
{
	public class TradingInstrumentsFields : ICheckIdentifier, IRequestedCode, ICacheItem, IFields
	{
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		public string FoundType { get; set; }
		public bool IsValid { get; set; }

		[System.ComponentModel.Description("Идентификатор инструмента")]
		public long? id_iss { get; set; }
		[System.ComponentModel.Description("Идентификатор инструмента в БД Evtalio")]
		public long? fintoolId { get; set; }
		[System.ComponentModel.Description("Краткий торговый код на МБ")]
		public string secid { get; set; }
		[System.ComponentModel.Description("Полный торговый код на МБ")]
		public string secid_full { get; set; }
		[System.ComponentModel.Description("Регистрационный номер")]
		public string reg_code { get; set; }
		[System.ComponentModel.Description("Код НРД")]
		public string nrd_code { get; set; }
		[System.ComponentModel.Description("ISIN-код")]
		public string isin { get; set; }
		[System.ComponentModel.Description("Код режима торгов")]
		public string boardid { get; set; }
		[System.ComponentModel.Description("Наименование режима торгов")]
		public string board_title { get; set; }
		[System.ComponentModel.Description("Код группы режимов торгов")]
		public string board_group { get; set; }
		[System.ComponentModel.Description("Наименование группы режимов торгов")]
		public string board_group_title { get; set; }
		[System.ComponentModel.Description("Код рынка")]
		public string market { get; set; }
		[System.ComponentModel.Description("Код торговой системы")]
		public string engine { get; set; }
		[System.ComponentModel.Description("Краткое русское наименование торгового инструмента")]
		public string short_name { get; set; }
		[System.ComponentModel.Description("Размер лота")]
		public long? lot_size { get; set; }
		[System.ComponentModel.Description("Код валюты торгов")]
		public string currency { get; set; }
		[System.ComponentModel.Description("Тип инструмента")]
		public string instrument_type { get; set; }
		[System.ComponentModel.Description("Дата погашения/окончания экспирации")]
		public DateTime? expiration_date { get; set; }

		public string GetDescription()
		{
			// Returns the instrument type as the description, which is null when that type is
			// unset.
			return instrument_type;
		}

		public long GetPrimaryId()
		{
			// A missing id_iss gives 0.
			return id_iss ?? 0;
		}

		public string GetPrimaryName()
		{
			// Takes the first non-null name: short_name, then secid_full, then secid. If all three
			// are null the result is null.
			return short_name ?? secid_full ?? secid;
		}

		public long GetSecondaryId()
		{
			// Returns the same value as GetPrimaryId, so a row with no id_iss gives 0 here too.
			return GetPrimaryId();
		}
	}
}
