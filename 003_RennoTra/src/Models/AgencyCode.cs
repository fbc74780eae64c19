using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Идентификаторы рейтинговых агентств
    /// </summary>
    public enum AgencyCode
    {
        /// <summary>
        /// AKRA
        /// </summary>
        [Description("AKRA")]
        Akra = 13,
        /// <summary>
        /// Эксперт РА
        /// </summary>
        [Description("Эксперт РА")]
        Raex = 4,
        /// <summary>
        /// НКР
        /// </summary>
        [Description("НКР")]
        Ncr = 17,
        /// <summary>
        /// НРА
        /// </summary>
        [Description("НРА")]
        Nra = 5,
        /// <summary>
        /// Moody's
        /// </summary>
        [Description("Moody's")]
        Mds = 2,
        /// <summary>
        /// Standard and Poor’s
        /// </summary>
        [Description("Standard and Poor’s")]
        Sp = 1,
        /// <summary>
        /// Fitch
        /// </summary>
        [Description("Fitch")]
        Fch = 3,
        /// <summary>
        /// AM Best
        /// </summary>
        [Description("AM Best")]
        Amb = 11
    }
}
