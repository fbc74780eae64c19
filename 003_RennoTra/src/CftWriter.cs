/*
 * Writes workbook data from the running Excel instance to files in the windows-1251 code page:
 * either a risk result built from the workbook's defined names, or portfolio rows read from the
 * worksheet with code name PortfolioSheet. Each export asks before replacing an existing file.
 */
using RennoTra.Log;
using RennoTra.UI;
using System.IO;
using System.Linq;
using System.Text;
using NetOffice.ExcelApi;
using ExcelDna.Integration;
using Application = NetOffice.ExcelApi.Application;
using MessageBox = RennoTra.UI.MessageBox;

namespace RennoTra
{
	internal static class CftWriter
	{
		private static readonly IAddInLogger Logger = Container.Resolve<IAddInLogger>();
		private static readonly Encoding Encoding = Encoding.GetEncoding("windows-1251");

		public static void ExportRiskResult(string filename)
		{
			var names = new Application(null, ExcelDnaUtil.Application).Names.ToList();
			var riskResult = RiskResultLoader.LoadFrom(names);

			if (UserCancelsOverwrite(filename))
				return;

			using (var fs = File.Create(filename))
			using (var textWriter = new StreamWriter(fs, Encoding))
				riskResult.WriteTo(textWriter);
		}

		public static void ExportPortfolioCsv(string filename)
		{
			var wb = new Application(null, ExcelDnaUtil.Application);

			// Matches the sheet's code name, so renaming its tab does not break the lookup.
			var sheet = wb.Worksheets.OfType<Worksheet>().FirstOrDefault(ws => ws.CodeName == "PortfolioSheet");
			if (sheet == null)
			{
				Logger.Error("Не найден лист Состав портфеля");
				return;
			}

			if (UserCancelsOverwrite(filename))
				return;

			var rows = RiskPortfolioRow.LoadFrom(sheet);
			using (var fs = File.Create(filename))
			using (var textWriter = new StreamWriter(fs, Encoding))
				rows.WriteTo(textWriter);
		}

		private static bool UserCancelsOverwrite(string filename)
		{
			// Returns true only when the file exists and the user answers No; no prompt is shown
			// for a new file.
			return File.Exists(filename) &&
				MessageBox.AskYesNo($"Файл {filename} существует. Перезаписать?", "Файл существует") == DialogResult.No;
		}
	}
}
