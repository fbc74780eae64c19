using Efir.DataHub.Models.Models;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Issuer category row tagged with the requested code. The same issuer can appear in several
    /// rows, one per category. is_main marks the main category, and fininstid is the id that links
    /// the row back to the issuer.
    /// </summary>
    public class EmitentCategoryFields : IRequestedCode, IFields
    {
        public bool IsEmpty { get; set; }
        public String RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        #region Fields

        /// <summary>
        /// Идентификатор компании ЕФИР.
        /// </summary>
        [Description("Идентификатор компании")]
        public long fininstid { get; set; }

        /// <summary>
        /// ИНН.
        /// </summary>
        [Description("ИНН")]
        public string inn { get; set; }

        /// <summary>
        /// ОГРН.
        /// </summary>
        [Description("ОГРН")]
        public string ogrn { get; set; }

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

        /// <summary>
        /// Основная категория (если эмитент относится к нескольким категориям)
        /// </summary>
        [Description("Основная категория")]
        public bool is_main { get; set; }

        #endregion

        /// <summary>
        /// The secondary id is the issuer's company id.
        /// </summary>
        public long GetSecondaryId()
        {
            return fininstid;
        }
    }
}
