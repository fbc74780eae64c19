/*
 * Exposes an Excel function that looks up a funding coefficient for a currency in a two-line sheet
 * range. The first row or first column is scanned cell by cell for a currency name matching under
 * EqualsInvariant. The rate is then read from the neighbouring cell below or to the right. If no
 * currency matches, 0 is returned.
 */
using Common;
using ExcelDna.Integration;
using System.ComponentModel;
using System;

namespace RennoTra.EfirFunctions
{
	internal class EfirFundingRateFunction : BaseFunction
	{
		public EfirFundingRateFunction(FunctionRequirements requirements)
			: base(requirements)
		{
		}

		[ExcelFunction(Description = "Коэффициент фондирования", Category = "EFIR Functions",
			HelpTopic = "rennotra-addin.chm!190", IsVolatile = false)]
		public object EfirFundingRate([RennoTraArgument(Name = "Currency", Description =
			"Короткое имя валюты. Пример: USD")] string currencyName, [RennoTraArgument(Name = "Funding Rates", Description =
			"Диапазон ячеек с валютами в первой колонке и коэффициентами фондирования во второй колонке", AllowReference = true)] object allRates,
			[RennoTraArgument(Name = "Horisontal", Description =
			"ИСТИНА - массив ячеек расположен горизонтально, а не вертикально")][DefaultValue(false)] object horizontal)
		{
			var c = PrepareParsedCall(System.Reflection.MethodBase.GetCurrentMethod(), currencyName, allRates, horizontal);

			if (c.HasError)
				return ErrorReport(c);

			// A plain value instead of a cell reference is rejected, because the scan reads cells
			// through ExcelReference.
			if (!(allRates is ExcelReference rr))
				return GenericError(c, "Диапазон ячеек Funding Rates не задан");

			// In horizontal layout, currencies sit in the first row and rates in the second. For
			// example, for A1:D2 the cells A1..D1 are checked and the rates are read from A2..D2.
			if (c.ArgValue<bool>("horizontal"))
			{
				if (rr.RowLast - rr.RowFirst < 1)
					return GenericError(c, "Диапазон ячеек Funding Rates включает в себя менее 2 строк");

				for (var i = rr.ColumnFirst; i <= rr.ColumnLast; i++)
				{
					var z = CheckFundingRateInCell(new ExcelReference(rr.RowFirst, rr.RowFirst,
						i, i, rr.SheetId), rr.RowFirst + 1, i, currencyName);

					if (z != null) return z;
				}

				return .0;
			}

			// In vertical layout, currencies sit in the first column and rates in the next one, so
			// at least two columns are required.
			if (rr.ColumnLast - rr.ColumnFirst < 1)
				return GenericError(c, "Диапазон ячеек Funding Rates включает в себя менее 2 колонок");

			for (var i = rr.RowFirst; i <= rr.RowLast; i++)
			{
				var z = CheckFundingRateInCell(new ExcelReference(i, i,
					rr.ColumnFirst, rr.ColumnFirst, rr.SheetId), i, rr.ColumnFirst + 1, currencyName);

				if (z != null) return z;
			}

			return .0;
		}

		/// <summary>
		/// Returns null when the cell does not hold this currency, so the caller keeps scanning. A
		/// matching currency with a non-numeric rate returns 0. A rate above 1 is capped at 1, so
		/// 1.3 becomes 1.0.
		/// </summary>
		private static double? CheckFundingRateInCell(ExcelReference cell, int row, int col, string currencyName)
		{
			if (!(cell.GetValue() is string currencyInCell)
				|| currencyInCell.IsNone() || !currencyInCell.EqualsInvariant(currencyName))
				return null;

			cell = new ExcelReference(row, row, col, col, cell.SheetId); // сдвигаем ссылку на ячейку вправо или вниз

			if (!(cell.GetValue() is double rate))
				return .0;

			return rate > 1 ? 1.0 : rate;
		}
	}
}
