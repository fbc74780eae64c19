using Common;

namespace RennoTra.Providers
{
    /// <summary>
    /// Row contract for risk parameter groups. The ExcelColumn headers are the sheet column titles,
    /// so renaming them breaks existing sheets.
    /// </summary>
    interface IEfirRiskGroupParamFields
    {
        /// <summary>
        /// Параметр
        /// </summary>
        [ExcelColumn("Параметр")]
        string Code { get; }

        /// <summary>
        /// Группа парам-в
        /// </summary>
        [ExcelColumn("Группа парам-в")]
        string GroupCode { get; }

        /// <summary>
        /// № положения, инструкции
        /// </summary>
        [ExcelColumn("№ положения, инструкции")]
        string Edition { get; }

        /// <summary>
        /// Краткое русское наименование
        /// </summary>
        [ExcelColumn("Краткое русское наименование")]
        string Name { get; }

        /// <summary>
        /// Учет "заморозки"
        /// </summary>
        [ExcelColumn("Учет \"заморозки\"")]
        bool? UseFrosen { get; }

        /// <summary>
        /// Полное русское наименование
        /// </summary>
        [ExcelColumn("Полное русское наименование")]
        string FullName { get; }
    }
}
