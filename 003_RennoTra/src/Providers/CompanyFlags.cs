using System;

namespace RennoTra.Providers
{
    /// <summary>
    /// Признак компании
    /// </summary>
    [Flags]
    public enum CompanyFlags
    {
        /// <summary>
        /// Не определен
        /// </summary>
        None = 0,

        /// <summary>
        /// Эмитент
        /// </summary>
        Emitent = 1,

        /// <summary>
        /// Заемщик
        /// </summary>
        Borrower = 2,

        /// <summary>
        /// Гарант
        /// </summary>
        Guarantor = 4,

        /// <summary>
        /// Поручитель
        /// </summary>
        Offeror = 8,

        /// <summary>
        /// Эмитент (имя аргумента функций)
        /// </summary>
        Issuer = Emitent,

        /// <summary>
        /// Гарант (имя аргумента функций)
        /// </summary>
        Guarant = Guarantor
    }
}
