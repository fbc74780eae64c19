/*
 * COM-visible entry points for the market risk template. The import and setup methods record a
 * telemetry entry for the called method and then delegate to Importer634 or ImporterCBReport.
 * CalculateStressTest instead goes through MakeComCallAsync with the stress test provider and
 * packs its three result sets into one StressTestResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using RennoTra.ComApi.Interfaces;
using RennoTra.Common;
using RennoTra.LocalStorage;
using RennoTra.Helpers;
using RennoTra.Providers;

namespace RennoTra
{
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("51F2B6D8-32DE-4D5C-82C2-1B96A2EDA301")]
	[Description("Функции для шаблона рыночных рисков")]
	public class MarketRisk : BaseComApi, IMarketRisk
	{
		[Description("Импортирует форму 634 в шаблон расчета рыночных рисков")]
		public void ImportForm634([Description("Имя импортируемого файла. Если имя не указано, откроется диалог выбора файла.")] string fileName = null)
		{
			// Telemetry is recorded before the import starts, so the call is logged even when the
			// import fails.
			Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);
			Importer634.Import(fileName);
		}

		[Description("Импортирует форму 634 в шаблон расчета рыночных рисков с поддержкой нескольких банков")]
		public int MultiImportForm634([Description("Имя импортируемого файла")] string filename, 
										[Description("Порядковый номер банка с листа настроек")] int bankIndex, 
										[Description("Наименование банка")] string bankName)
		{
			Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);
			// MultiImport's result is cast to int so that COM callers receive a plain integer.
			return (int)Importer634.MultiImport(filename, bankIndex, bankName);
		}

		[Description("Настраивает шаблон расчета рыночных рисков с поддержкой нескольких банков")]
		public void SetupMultibank()
		{
			Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);
			Importer634.SetupMultibank();
		}

        [Description("Добавляет в сводный отчет шаблона расчета рыночных рисков новую валюту")]
        public void AddCurrencyInReport([Description("Трехбуквенный код валюты")] string currencyCode)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);
            Importer634.AddCurrencyInReport(currencyCode);
        }

        [Description("Импортирует отчет ЦБ РФ в TableResult")]
        public ITableResult ImportCBReport([Description("Ссылка на лист Excel, с которого нужно производить импорт")] object worksheet)
        {
            Telemetry.AddCOMRecord(System.Reflection.MethodBase.GetCurrentMethod(), TemplatesTelemetry);
            // Checked failures inside ImporterCBReport.Import, such as a null sheet or no matching
            // table, come back as an error table result and not as an exception.
            return ImporterCBReport.Import(worksheet);
        }

		/// <summary>
		/// pfiRange uses Optional and DefaultParameterValue(null) because it comes before required
		/// parameters, where C# does not allow a default value.
		/// </summary>
		[Description("Рассчитывает стресс-тест")]
		public IStressTestResult CalculateStressTest(object portfolioRange, [Optional][DefaultParameterValue(null)] object pfiRange, object scenariosRange, object date, object edition, object instrumentTypes, object pfiTypes, object gBondTypes, object cBondTypes, object shareTypes, object moneyTypes)
		{
			// The call result is read as a three-part tuple of stress result sets, in this order:
			// instrument revaluation, PFI revaluation and totals.
			var (revaluation, pfiRevaluation, totals) = MethodBase.GetCurrentMethod().MakeComCallAsync(this, _stressTestProvider.CalcStressScenariosAsync,
					portfolioRange, pfiRange, scenariosRange, date, edition, instrumentTypes, pfiTypes, gBondTypes, cBondTypes, shareTypes, moneyTypes)
				.GetValue<(IEnumerable<StressTestProvider.BaseStressResult>, IEnumerable<StressTestProvider.BaseStressResult>, IEnumerable<StressTestProvider.BaseStressResult>)>();
			// Without PFI types the provider gives no PFI revaluation.
			return new StressTestResult { Revaluation = revaluation.GetTableResult(), PfiRevaluation = pfiRevaluation?.GetTableResult(), Totals = totals.GetTableResult() };
		}

		/// <summary>
		/// Declared after the methods, but like any field initializer it runs at construction,
		/// before any method can use it.
		/// </summary>
		private readonly IStressTestProvider _stressTestProvider = Container.Resolve<IStressTestProvider>();
    }
}
