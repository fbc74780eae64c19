using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;

namespace RennoTra
{
	/// <summary>
	/// With ClassInterfaceType.None, COM clients see only ICreditRisk710P members; keep the Guid
	/// fixed so existing clients still bind.
	/// </summary>
	[Description("Результат расчета кредитного риска 710-П")]
	[Guid("BC9431E8-AE34-4ACC-8B33-E9036CCB0F9B")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class CreditRisk710P : ICreditRisk710P
	{
		/// <summary>
		/// Кредитный риск по 710-П <inheritdoc cref="ICreditRisk710P" />
		/// </summary>
		public double RiskValue { get; set; }

		/// <summary> <inheritdoc cref="ICreditRisk710P" />
		/// </summary>
		public ITableResult Groups { get; set; }
	}
}
