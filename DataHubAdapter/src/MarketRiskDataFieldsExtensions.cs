/*
 * Classifies market-risk rows by exact match, prefix or suffix on their fintooltype text. It also
 * flattens one row into a list of named parameter values. IsFintool accepts any typed row that is
 * not an option, future, metal, money or index, so bond and share rows count as instruments.
 * GetRiskParamValues reads each mapped property through GetPropertyValue and formats it as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Efir.DataHub.Models.Models.Risk;
using RennoTra.Models;

namespace DataHubAdapter
{
	/// <summary>
	/// Расширения моделей рыночных рисков
	/// </summary>
	public static class MarketRiskDataFieldsExtensions
	{
		public static bool IsMoney(this MarketRiskDataFields row) => row?.fintooltype == "Поставка денежных средств";

		public static bool IsMetal(this MarketRiskDataFields row) => row?.fintooltype == "Металл";

		public static bool IsBond(this MarketRiskDataFields row) => row?.fintooltype?.EndsWith(" облигации") == true;
		
		public static bool IsShare(this MarketRiskDataFields row) => row?.fintooltype?.StartsWith("Акция") == true;

		public static bool IsOption(this MarketRiskDataFields row) => row?.fintooltype?.StartsWith("Опцион") == true;

		/// <summary>
		/// Matches either a leading or a trailing form of the futures word.
		/// </summary>
		public static bool IsFuture(this MarketRiskDataFields row) =>
				row?.fintooltype != null && (row.fintooltype.StartsWith("Фьючерс") || row.fintooltype.EndsWith(" фьючерс"));

		public static bool IsFintool(this MarketRiskDataFields row) => row.fintooltype != null &&
		     !row.IsOption() && 
		     !row.IsFuture() && !row.IsMetal() && !row.IsMoney() && !row.IsIndex();

		public static bool IsIndex(this MarketRiskDataFields row) => row?.fintooltype == "Фондовый индекс";

		/// <summary>
		/// Разбивает модель рыночного риска по параметрам
		/// </summary>
		/// <param name="item">Рыночный риск</param>
		/// <returns></returns>
		public static List<RiskGroupParamValue> GetRiskParamValues(this MarketRiskDataFields item)
		{
			// Keys are the property names looked up on the row and values are the output names;
			// the two RISKGROUP entries differ only by the dropped underscore.
			var fieldMap = new Dictionary<string, string>
			{
				{ "FINTOOLFULLNAMERUS","FINTOOLFULLNAMERUS" },
				{ "FINTOOLSHORTNAMERUS","FINTOOLSHORTNAMERUS" },
				{ "FINTOOLTYPE","FINTOOLTYPE" },
				{ "GUARANTEEDAMOUNTPCT","GUARANTEEDAMOUNTPCT" },
				{ "ISMATCHED","ISMATCHED" },
				{ "ISMKTPRICE","ISMKTPRICE" },
				{ "ISSUER","ISSUER" },
				{ "ISSUBORDINATED","ISSUBORDINATED" },
				{ "EXPIRATIONDATE","EXPIRATIONDATE" },
				{ "RISKGROUP_F0","RISKGROUPF0" },
				{ "RISKGROUP_F1","RISKGROUPF1" },
				{ "MAX30DLOSS","MAX30DLOSS" },
			};

			// A row with an error still yields one entry per map key, each holding "#ERROR"
			// instead of its value.
			var isError = !string.IsNullOrEmpty(item.error);
			return fieldMap.Select(pair => new RiskGroupParamValue
				{
					Id      = new TypedId(item.id),
					Name    = pair.Value,
					Value   = isError ? "#ERROR" : GetRiskParamValueAsString(item, pair),
					Error   = null,
				})
				.ToList();
		}

		private static string GetRiskParamValueAsString(MarketRiskDataFields item, KeyValuePair<string, string> keyValuePair)
		{
			var value = item.GetPropertyValue(keyValuePair.Key);
			if (value != null)
				switch (value)
				{
					// Dates are written as dd.MM.yyyy with a zero-padded day and month. Other
					// non-strings use ToString, so numbers follow the current culture.
					case DateTime dateValue:
						return dateValue.ToString("dd.MM.yyyy");
					case string stringValue:
						return stringValue;
					default:
						return value.ToString();
				}
			else
				return null;
		}
	}
}
