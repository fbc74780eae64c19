using Efir.DataHub.Models.Models.Bond;

namespace RennoTra.EfirFunctions
{
	/// <summary>
	/// Оболочка для CalculateBondMultiResponse <see cref="CalculateBondMultiResponse"/>,
	/// со списком строк <see cref="CalculateBondFieldsEx"/>.
	/// </summary>
	internal class CalculateBondMultiResponseEx : CalculateBondMultiResponse
	{
		/// <summary>
		/// Declares a dataList of the extended rows, so each item carries an Id and the IExcelRow
		/// and IFields members on top of the base fields.
		/// </summary>
		public CalculateBondFieldsEx[] dataList { get; set; }
	}
}
