using Efir.DataHub.Models.Models;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Instrument category row tagged with the requested code, one row per category of the
    /// instrument; fintoolid links the row back to the instrument.
    /// </summary>
    public class FintoolCategoryFields : IRequestedCode, IFields
    {
        public bool IsEmpty { get; set; }
        public String RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        #region Fields

        /// <summary>
        /// Идентификатор инструмента ЕФИР.
        /// </summary>
        [Description("Идентификатор инструмента")]
        public long fintoolid { get; set; }

        /// <summary>
        /// ISIN.
        /// </summary>
        [Description("ISIN")]
        public string isincode { get; set; }

        /// <summary>
        /// Код НРД.
        /// </summary>
        [Description("Код НРД")]
        public string nrdcode { get; set; }

        /// <summary>
        /// Регистрационный номер.
        /// </summary>
        [Description("Регистрационный номер")]
        public string regcode { get; set; }

        /// <summary>
        /// Идентификатор типа категории ЕФИР.
        /// </summary>
        [Description("Идентификатор типа категории")]
        public long id_type_category { get; set; }

        /// <summary>
        /// Идентификатор категории.
        /// </summary>
        [Description("Идентификатор категории")]
        public long id_category { get; set; }

        #endregion

        public long GetSecondaryId()
        {
            return fintoolid;
        }
    }
}
