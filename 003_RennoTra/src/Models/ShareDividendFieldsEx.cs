using Efir.DataHub.Models.Models.Info;
using System.ComponentModel;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	/// <summary>
	/// Dividend row. ISIN and NickName are filled by the caller so the requested name can be shown.
	/// </summary>
	public class ShareDividendFieldsEx : ShareDividendFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Для совместимости fintoolid/exchcode и ISIN/код расчетов
		/// </summary>
		[Description("Код ISIN")]
		public string ISIN { get; set; }
		/// <summary>
		/// Для совместимости fintoolid/exchcode и ISIN/код расчетов
		/// Возвращает случай запроса по RETURNNAME в G3
		/// </summary>
		[Description("Название запрошенного инструмента")]
		public string NickName { get; set; }
		/// <summary>
		/// A null instrument id gives 0.
		/// </summary>
		public long GetSecondaryId() => fintoolid ?? 0;
		#endregion IRequestedCode		
	}
}
