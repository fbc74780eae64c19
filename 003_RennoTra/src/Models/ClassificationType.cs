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
        DfaInstruments = 4,

        [Description("Все")]
        Category = All,
        [Description("Эмитенты")]
        Company = Emitent,
        [Description("Эмитенты")]
        Emitents = Emitent,
        [Description("Эмитенты")]
        V2 = Emitent,
        [Description("Инструменты")]
        Instrument = Instruments,
        [Description("Инструменты")]
        Fintool = Instruments,
        [Description("Инструменты")]
        FinTool = Instruments,
        [Description("Инструменты")]
        Finttol = Instruments,
        [Description("Инструменты")]
        RuCode = Instruments,
        [Description("Инструменты")]
        V1 = Instruments,
        [Description("Выпуски ЦФА")]
        Esa = DfaInstruments,

        [Description("Эмитенты")]
        Issuers = Emitent,
    }
}
