/*
 * FindResult lists the outcomes of checking or looking up a code: 0 for success, -1 for a
 * user-defined error, and positive values for specific failures, each with a Russian Description.
 * ICodeValidator.ValidateCode returns one of these together with an array of extra details. Many
 * alias names share values with the main members, so comparisons treat them as the same result.
 */
using System.ComponentModel;

namespace RennoTra.Caches
{
    /// <summary>
    /// ValidOrFound is 0, so a default value means success. UserDefinedError is -1 and has no
    /// description. Later members rely on implicit numbering, so order matters.
    /// </summary>
    public enum FindResult
    {
        UserDefinedError = -1,
        ValidOrFound = 0,
        [Description("Неподдерживаемый тип")]
        Unsupported,
        [Description("Не найден в категории")]
        NotFound,
        [Description("Некорректный ISIN")]
        IncorrectIsin,
        [Description("Некорректный БИК")]
        IncorrectBik,
        [Description("Некорректный ИНН")]
        IncorrectInn,
        [Description("Некорректный ОКПО")]
        IncorrectOkpo,
        [Description("Некорректный LEI")]
        IncorrectLei,
        [Description("Некорректный ОГРН")]
        IncorrectOgrn,
        [Description("Некорректный SWIFT")]
        IncorrectSwift,
        [Description("Некорректный идентификатор")]
        IncorrectId,
        [Description("Некорректный код ПФИ")]
        IncorrectPfi,
        [Description("Некорректный код фьючерса")]
        IncorrectFuture,
        [Description("Некорректный код опциона")]
        IncorrectOption,
        [Description("Глобальный инструмент найден, но торговый инструмент отсутствует")]
        TradingInstrumentNotFound,
        [Description("Инструмент не найден на указанной торговой площадке")]
        IncorrectTradeSite,

        /// <summary>
        /// Neither user-defined alias has a Description, the same as UserDefinedError.
        /// </summary>
        UserDefined = UserDefinedError,
        UserDefinedMulticodes = UserDefinedError,
        /// <summary>
        /// These four aliases all equal 0, so a result that was never set reads as Success.
        /// </summary>
        Success = ValidOrFound,
        Found = ValidOrFound,
        None = ValidOrFound,
        NotSet = ValidOrFound,
        [Description("Неподдерживаемый тип")]
        BadType = Unsupported,
        [Description("Неподдерживаемый тип")]
        WrongType = Unsupported,
        [Description("Неподдерживаемый тип")]
        IncorrectType = Unsupported,
        [Description("Не найден в категории")]
        Missing = NotFound,
        /// <summary>
        /// Error equals NotFound, value 2, not a negative code, so testing for Error also matches
        /// Missing and NotFound.
        /// </summary>
        [Description("Не найден в категории")]
        Error = NotFound,
        [Description("Некорректный БИК")]
        InvalidCode = IncorrectBik,
        /// <summary>
        /// Each generic name is bound to one specific check. For example, InvalidCheckSum is
        /// IncorrectInn, 5, so it matches only INN results.
        /// </summary>
        [Description("Некорректный ИНН")]
        InvalidCheckSum = IncorrectInn,
        [Description("Некорректный ОКПО")]
        CodeError = IncorrectOkpo,
        [Description("Некорректный LEI")]
        WrongLength = IncorrectLei,
        [Description("Некорректный ОГРН")]
        InvalidFormat = IncorrectOgrn,
        [Description("Некорректный SWIFT")]
        ClassifierError = IncorrectSwift,
        [Description("Некорректный идентификатор")]
        WrongFormat = IncorrectId,
        [Description("Некорректный код ПФИ")]
        MoexError = IncorrectPfi,
        [Description("Некорректный код фьючерса")]
        FutureError = IncorrectFuture,
        [Description("Некорректный код опциона")]
        OptionError = IncorrectOption,
        /// <summary>
        /// Names a trading venue miss with the same value 15 and Description as IncorrectTradeSite.
        /// </summary>
        [Description("Инструмент не найден на указанной торговой площадке")]
        TradeSiteNotFound = IncorrectTradeSite,
    }

    /// <summary>
    /// Returns the error code and any extra details for a code.
    /// </summary>
    public interface ICodeValidator
    {
        (FindResult errCode, string[] additional) ValidateCode(string code);
    }
}
