/*
 * Exposes COM-callable repo limit checks for one Excel file or for several at once. Both methods
 * record telemetry for the invoked method, then delegate to CftLoader with the calculation date
 * and the portfolio dictionary passed through as received.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using Common;
using RennoTra.Helpers;

namespace RennoTra
{
    [Guid("B8D0B5C5-8A89-424B-9E75-62846A8642B7"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [Description("Вспомогательные методы для импорта ЦФТ")]
    public class EfirCftImportApi: BaseComApi, IImportCft
    {
        [Description("Проверяет лимиты по сделкам РЕПО")]
        public void CheckRepoLimits([Description("Имя файла Excel")] string filename, [Description("Дата расчета")] DateTime date, [Description("Состав портфеля в виде объекта Scripting.Dictionary (ключ - ISIN, значение - количество)")] object portfolio)
        {
            Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            CftLoader.CheckRepoLimits(filename, date, portfolio);
        }

        /// <summary>
        /// Does the same check as the single-file method, but the file names arrive as one COM
        /// value holding an array.
        /// </summary>
        [Description("Проверяет лимиты по сделкам РЕПО")]
        public void FullCheckRepoLimits([Description("Массив имен файлов Excel")] object filenames, [Description("Дата расчета")] DateTime date, [Description("Состав портфеля в виде объекта Scripting.Dictionary (ключ - ISIN, значение - количество)")] object portfolio)
        {
            Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);

            // Converting the COM argument to string[] here makes the call below use the array
            // overload of CftLoader.CheckRepoLimits.
            var filenameArray = BaseParamsParser.Parse<string[]>(filenames);
            CftLoader.CheckRepoLimits(filenameArray, date, portfolio);
        }
    }
}
