using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Тип классификации
    /// </summary>
    public enum ClassificationType
    {
        /// <summary>
        /// Выводит все типы
        /// </summary>
        [Description("Все")]
        All = 0,

        /// <summary>
        /// Выводит в M_Classification цепочку классификаторов эмитентов
        /// </summary>
        [Description("Эмитенты")]
        Emitent = 2,

        /// <summary>
        /// Выводит в M_Classification цепочку классификаторов инструментов
        /// </summary>
        [Description("Инструменты")]
        Instruments = 1,

        /// <summary>
        /// Выводит в M_Classification цепочку классификаторов страны
        /// </summary>
        [Description("Страны")]
        Countries = 3,

        /// <summary>
        /// Values are not in declaration order: Instruments is 1 and Emitent is 2, so add new kinds
        /// by explicit number, after DfaInstruments = 4.
        /// </summary>
        [Description("Выпуски ЦФА")]
        DfaInstruments = 4
    }
}
