/*
 * Lists the header kinds for output tables, each with a Description attribute holding its Russian
 * display label. The four main kinds take 0 to 3 and None takes -1. Every later name is an alias
 * that shares the number and label of one of these.
 */
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Типы заголовков
    /// </summary>
    public enum HeaderTypes
    {
        /// <summary>
        /// Русские заголовки, русские имена полей
        /// </summary>
        [Description("Русские")]
        RusName = 0,

        /// <summary>
        /// Английские заголовки, английские имена полей
        /// </summary>
        [Description("Английские")]
        EngName = 1,

        /// <summary>
        /// Заголовки и имена полей в сжатом виде
        /// </summary>
        [Description("Коды")]
        Code = 2,

        [Description("Полные наименования")]
        Description = 3,
        /// <summary>
        /// None is -1, the only negative value, which keeps it apart from the 0 to 3 header kinds
        /// and from every alias.
        /// </summary>
        [Description("Без заголовков")]
        None = -1,
        /// <summary>
        /// Each name down to WithUnits resolves to RusName (0) with the label Русские, so parsing
        /// Titles or Ruseng gives Russian headers.
        /// </summary>
        [Description("Русские")]
        Rus = RusName,
        [Description("Русские")]
        Ru = RusName,
        [Description("Русские")]
        Russian = RusName,
        [Description("Русские")]
        RUNameHeader = RusName,
        [Description("Русские")]
        NameHeader = RusName,
        [Description("Русские")]
        Name = RusName,
        [Description("Русские")]
        Names = RusName,
        [Description("Русские")]
        Titles = RusName,
        [Description("Русские")]
        Default = RusName,
        [Description("Русские")]
        ShortNames = RusName,
        [Description("Русские")]
        LocalAndMarketShortNames = RusName,
        [Description("Русские")]
        Ruseng = RusName,
        [Description("Русские")]
        WithUnits = RusName,
        [Description("Английские")]
        Eng = EngName,
        [Description("Английские")]
        English = EngName,
        /// <summary>
        /// These aliases all equal Code (2), so EfirCode or Fields parse to the same value.
        /// </summary>
        [Description("Коды")]
        CodeHeader = Code,
        [Description("Коды")]
        EfirCode = Code,
        [Description("Коды")]
        TechCodes = Code,
        [Description("Коды")]
        Fields = Code,
        [Description("Коды")]
        FullCode = Code,
        [Description("Коды")]
        HeaderWithFieldCodes = Code,
        [Description("Полные наименования")]
        FullNames = Description,
    }
}
