using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Условия усианавливаемых локальных фильтров
    /// </summary>
    public enum FilterConditions
    {
        /// <summary>
        /// Содержит
        /// </summary>
        [Description("Содержит")]
        Contains = -1,

        /// <summary>
        /// Не содержит
        /// </summary>
        [Description("Не содержит")]
        NotContains = -2,

        /// <summary>
        /// Начинается с
        /// </summary>
        [Description("Начинается с")]
        StartsWith = -3,

        /// <summary>
        /// Не начинается с
        /// </summary>
        [Description("Не начинается с")]
        NotStartsWith = -4,

        /// <summary>
        /// Равно
        /// </summary>
        [Description("Равно")]
        Equal = 0,

        /// <summary>
        /// Не равно
        /// </summary>
        [Description("Не равно")]
        NotEqual = 1,

        /// <summary>
        /// Больше
        /// </summary>
        [Description("Больше")]
        Greater = 2,

        /// <summary>
        /// Меньше
        /// </summary>
        [Description("Меньше")]
        Less = 3,

        /// <summary>
        /// Больше или равно
        /// </summary>
        [Description("Больше или равно")]
        GreaterEqual = 4,

        /// <summary>
        /// Меньше или равно
        /// </summary>
        [Description("Меньше или равно")]
        LessEqual = 5,

        /// <summary>
        /// Есть значение
        /// </summary>
        [Description("Есть значение")]
        NotNull = 6,

        /// <summary>
        /// Нет значения
        /// </summary>
        [Description("Нет значения")]
        IsNull = 7,

        /// <summary>
        /// В списке
        /// </summary>
        [Description("В списке")]
        InList = 8,

        /// <summary>
        /// Не в списке
        /// </summary>
        [Description("Не в списке")]
        NotInList = 9,

        [Description("Содержит")]
        Like = Contains,
        [Description("Не содержит")]
        NotLike = NotContains,
        [Description("Начинается с")]
        LikeLeft = StartsWith,
        [Description("Заканчивается на")]
        LikeRight = -5,
        [Description("Больше или равно")]
        GreaterOrEqual = GreaterEqual,
        [Description("Больше или равно")]
        GreaterOrEqualThen = GreaterEqual,
        [Description("Меньше или равно")]
        LessOrEqual = LessEqual,
        [Description("Меньше или равно")]
        LessOrEqualThan = LessEqual,
        [Description("Есть значение")]
        IsNotNull = NotNull,
        [Description("Есть значение")]
        NotNullEmpty = NotNull,
        [Description("Нет значения")]
        NullEmpty = IsNull,
        [Description("Месяц равен")]
        MonthEqual = 10,
        [Description("Год равен")]
        YearEqual = 11,
    }
}
