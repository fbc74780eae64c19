using System;

namespace RennoTra.Models
{
    /// <summary>
    /// Resolution of a requested code, with its duplicate link.
    /// </summary>
    public class CodeInfo
    {
        /// <summary>
        /// Resolved id, while Original keeps the code as requested.
        /// </summary>
        public TypedId Id { get; set; }

        //Если код является ссылочным при загрязнении, то -
        /// - DuplicateOf может содержать основной код, а Original загрязнённый
        ///
        public TypedId? DuplicateOf { get; set; }

        /// <summary>
        /// Код типом загрязнения которого, исходно был запрошен при поиске
        /// </summary>
        public bool Untyped { get; set; }

        /// <summary>
        /// Исходный код указанный в запросе
        /// </summary>
        public TypedId Original { get; set; }
    }
}
