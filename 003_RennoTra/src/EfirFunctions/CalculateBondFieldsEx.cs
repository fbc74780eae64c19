using Common.RowExtensions;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Bond;

namespace RennoTra.EfirFunctions
{
	/// <summary>
	/// Оболочка для CalculateBondFieldsEx <see cref="CalculateBondFields"/>,
	/// добавлющая функциональность <see cref="IExcelRow"/>.
	/// </summary>
	internal class CalculateBondFieldsEx : CalculateBondFields, ICalculateBondFields, IExcelRow, IFields
	{
		/// <summary>
		/// Минимальная USD-YTM при расчете по цене
		/// </summary>
		decimal? ICalculateBondFields.syield { get => base.syield; set => base.syield = value; }

		/// <summary>
		/// Минимальная USD-YTM при расчете по цене
		/// </summary>
		decimal? ICalculateBondFields.cyield { get => base.cyield; set => base.cyield = value; }

		/// <summary>
		/// Стоимостная цена пункта по минимальной цене
		/// </summary>
		decimal? ICalculateBondFields.pvbp { get => base.pvbp; set => base.pvbp = value; }

		/// <summary>
		/// Выпуклость по минимальной цене
		/// </summary>
		decimal? ICalculateBondFields.convx { get => base.convx; set => base.convx = value; }

		/// <summary>
		/// Модифицированная дюрация по минимальной цене
		/// </summary>
		decimal? ICalculateBondFields.durmd { get => base.durmd; set => base.durmd = value; }

		/// <summary>
		/// Дюрация по минимальной цене
		/// </summary>
		int? ICalculateBondFields.dur { get => base.dur; set => base.dur = value; }

		/// <summary>
		/// Доходность к заданной цене
		/// </summary>
		decimal? ICalculateBondFields.@yield { get => base.@yield; set => base.@yield = value; }

		/// <summary>
		/// Дата расчета
		/// </summary>
		System.DateTime? ICalculateBondFields.date { get => base.date; set => base.date = value; }

		/// <summary>
		/// НКД на DateTo
		/// </summary>
		decimal? ICalculateBondFields.accrint_at_date { get => base.accrint_at_date; set => base.accrint_at_date = value; }

		/// <summary>
		/// Размер выплаты на дату расчета
		/// </summary>
		decimal? ICalculateBondFields.cfaceval { get => base.cfaceval; set => base.cfaceval = value; }

		/// <summary>
		/// НКС
		/// </summary>
		decimal? ICalculateBondFields.accrint { get => base.accrint; set => base.accrint = value; }

		/// <summary>
		/// Чистая цена облигации
		/// </summary>
		decimal? ICalculateBondFields.price { get => base.price; set => base.price = value; }

		/// <summary>
		/// Валюта номинала
		/// </summary>
		string ICalculateBondFields.facevalcur { get => base.facevalcur; set => base.facevalcur = value; }

		/// <summary>
		/// Грязная цена облигации в % от номинала
		/// </summary>
		decimal? ICalculateBondFields.fullprice_pct { get => base.fullprice_pct; set => base.fullprice_pct = value; }

		/// <summary>
		/// НКС в % от номинала
		/// </summary>
		decimal? ICalculateBondFields.accrint_pct { get => base.accrint_pct; set => base.accrint_pct = value; }

		/// <summary>
		/// Чистая цена облигации в % от номинала единицу цены
		/// </summary>
		decimal? ICalculateBondFields.price_pct { get => base.price_pct; set => base.price_pct = value; }

		/// <summary>
		/// ID оферты
		/// </summary>
		int? ICalculateBondFields.offer_id { get => base.offer_id; set => base.offer_id = value; }

		/// <summary>
		/// Признак безусловной оферты
		/// </summary>
		bool ICalculateBondFields.is_offer { get => base.is_offer; set => base.is_offer = value; }

		/// <summary>
		/// Грязная цена облигации в единицах цены
		/// </summary>
		decimal? ICalculateBondFields.fullprice { get => base.fullprice; set => base.fullprice = value; }

		/// <summary>
		/// Размер выплаты по данным
		/// </summary>
		decimal? ICalculateBondFields.faceval_at_date { get => base.faceval_at_date; set => base.faceval_at_date = value; }

		/// <summary>
		/// Key for the row, kept beside the calculated fields; the interface members above are
		/// implemented explicitly and pass straight through to the base class, so reads and writes
		/// through ICalculateBondFields change the same base values.
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Parameterless constructor so the type can be created without arguments, for example when
		/// rows are built by deserialization.
		/// </summary>
		public CalculateBondFieldsEx()
		{
		}
	}
}
