using System;
using Newtonsoft.Json;
using Common;
using Efir.DataHub.Models.Models;

namespace RennoTra
{
    /// <summary>
    /// Строка формы отчетности
    /// </summary>
    public class ImportCBReportRow : IFields
    {
        /// <summary>№ Номер строки</summary>
        [ExcelColumn(1, "1")]
        public int Number { get; set; }

        /// <summary>Дата</summary>
        [ExcelColumn(2, "2")]
        public DateTime? Date { get; set; }

        /// <summary>Параметры счетов в ценных бумагах</summary>
        [ExcelColumn(3, "3")]
        public string Account { get; set; }

        /// <summary>
        /// Column attributes use both position and header text.
        /// </summary>
        [ExcelColumn(35, "35")]
        public double ClearPosition { get; set; }

        /// <summary>ISIN ценной бумаги</summary>
        [ExcelColumn(41, "41")]
        public string Isin { get; set; }
    }
}
