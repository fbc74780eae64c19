namespace RennoTra.Models
{
    /// <summary>
    /// Варианты поведения вывода кода и краткого названия в двух пронумерованных столбцах A (4), B (5).
    /// </summary>
    public enum CaptionShowMode
    {
        /// <summary>
        /// Не выводить.
        /// </summary>
        Hidden = 0,

        /// <summary>
        /// Выводить в виде кода, например "InstrumentType" (4)
        /// </summary>
        Code = 1,

        /// <summary>
        /// Выводить в виде краткого названия, например "Тип инструмента" (5)
        /// </summary>
        Short = 2,

        /// <summary>
        /// Выводить в виде кода и краткого названия, например "InstrumentType", 4 | "Тип инструмента", 5
        /// </summary>
        Full = 3,

        None = Hidden,
        Hide = Hidden,
        OnlyCode = Code,
        Name = Short,
        Show = Code,
        OnlyTitle = Short,
        Description = Full,
    }
}
