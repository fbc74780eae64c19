namespace RennoTra.Models
{
    /// <summary>
    /// Перечисление типов преобразований заголовков полей и заголовков свойств.
    /// </summary>
    public enum HeaderCaseEnum
    {
        /// <summary>
        /// Не менять, оставить как есть.
        /// </summary>
        LeaveAsIs = 0,

        /// <summary>
        /// В ВЕРХНИЙ РЕГИСТР.
        /// </summary>
        ToUpper = 1,

        /// <summary>
        /// в нижний регистр.
        /// </summary>
        ToLower = 2,

        Default = LeaveAsIs,
        Common = LeaveAsIs,
        Nominal = LeaveAsIs,
        NoChange = LeaveAsIs,
        Upper = ToUpper,
        UpperCase = ToUpper,
        UpperSelectWords = ToUpper,
        Lower = ToLower,
        LowerCase = ToLower,
    }
}
