namespace RennoTra.Models
{
    /// <summary>
    /// Представление таблицы, перечисление
    /// </summary>
    public enum DataLayout
    {
        /// <summary>
        /// Вытянутая вертикально
        /// </summary>
        VerticalLine = 0,

        /// <summary>
        /// Вытянутая горизонтально
        /// </summary>
        HorizontalLine = 1,

        /// <summary>
        /// Таблица вертикальная "Строки-записи, Столбцы-поля" 
        /// </summary> 
        VerticalTable = 2,

        /// <summary>
        /// Таблица горизонтальная "Строки-поля, Столбцы-записи"
        /// </summary>
        HorizontalTable = 3,

        Column = VerticalLine,
        Vertical = VerticalLine,
        Line = HorizontalLine,
        VerticalLeft = VerticalTable,
        VerticalRight = HorizontalTable,
        HorizonalTable = HorizontalTable,
        LeftTopCorner = 4,
    }
}
