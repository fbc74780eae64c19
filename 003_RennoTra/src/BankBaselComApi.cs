/*
 * Describes spreadsheet rows of a bank group, matched by column header, and exposes Basel III bank
 * classification queries to COM. Each query forwards its own method description, this object and
 * its arguments to MakeComCallAsync together with a provider method, and returns the resulting
 * table.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;
using RennoTra.Providers;
using System;
using AutoMapper.Configuration;
using Common;
using System.Reflection;
using RennoTra.Common;
using RennoTra.Helpers;

namespace RennoTra
{
    /// <summary>
    /// Представляет данные из excel документа как строки с данными эмитентов
    /// </summary>
    internal class BanksGroupRow
    {
        /// <summary>
        /// Порядковый номер
        /// </summary>
        [ExcelColumn("№")]
        public int? Number { get; set; }

        /// <summary>
        /// Read from the column headed "Наименование"; Number comes from the "№" column and may be
        /// empty.
        /// </summary>
        [ExcelColumn("Наименование")]
        public string BankName { get; set; }
    }

    /// <summary>
    /// Предоставляет доступ к методам классификатора Базель III
    /// </summary>
    [Description("Предоставляет доступ к методам классификатора Базель III")]
    [Guid("9860a4d5-1a74-11ea-88a1-186024a4f1ba")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class BankBaselComApi : BaseComApi, IBankBaselComApi
    {
        /// <summary>
        /// Resolved from the container once per COM object, when the field initializer runs.
        /// </summary>
        private readonly IBankBaselComProvider _provider = Container.Resolve<IBankBaselComProvider>();

        /// <summary>
        /// All four parameters must be passed on. PrepareComCall records an error when the method
        /// declares more parameters than it received. An omitted filter arrives as null.
        /// </summary>
        [Description("Получить классификацию банков по классам Базель III")]
        public ITableResult GetBankBaselClassByIds(object fininstIds, DateTime dateFrom, DateTime dateTo, [Optional] [DefaultParameterValue(null)] string filter)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetBankBaselClassByIdsAsync, fininstIds, dateFrom, dateTo, filter).GetTableResult();

        [Description("Получить классификацию банков по классам Базель III")]
        public ITableResult GetBankBaselClassByCodes(object codes, DateTime dateFrom, DateTime dateTo, [Optional] [DefaultParameterValue(null)] string filter)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetBankBaselClassByCodesAsync, codes, dateFrom, dateTo, filter).GetTableResult();
    }
}
