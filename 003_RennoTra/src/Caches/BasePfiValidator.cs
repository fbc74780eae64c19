using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.Caches
{
    /// <summary>
    /// Класс, работающий со строковыми представлениями кодов ПФИ, согласно ISO сбор из следующей документации 
    /// http://fs.moex.com/files/403 (фьючерсы),
    /// http://fs.moex.com/files/2872 (опционы на фьючерсы)
    /// http://fs.moex.com/files/10598 (опционы на акции)
    /// </summary>
    public abstract class BasePfiValidator
    {
        /// <summary>
        /// Месяцы фьючерсных контрактов
        /// </summary>
        private const string FUTURES_MONTHS = "[FGHJKMNQUVXZ]";

        /// <summary>
        /// Тип расчетов фьючерсных опционов
        /// </summary>
        private const string FUTUREOP_COUNTTYPE = "[AB]";

        /// <summary>
        /// Тип расчетов опционов на акции
        /// </summary>
        private const string SHAREOP_COUNTTYPE = "C";

        /// <summary>
        /// Месяцы опционных контрактов call
        /// </summary>
        private const string OPTION_CALL_MONTHS = "[A-L]";

        /// <summary>
        /// Месяцы опционных контрактов put
        /// </summary>
        private const string OPTION_PUT_MONTHS = "[M-X]";

        /// <summary>
        /// Признак недельного опциона (для фьючерсных и опционов)
        /// </summary>
        private const string WEEK_OPTION = "[A-E]?";

        /// <summary>
        /// Месяц исполнения опциона
        /// </summary>
        private const string EXECUTION_MONTH = "(1|2|3|6|9|10|11|12)";

        /// <summary>
        /// Параметры цены исполнения опциона
        /// </summary>
        private const string STRIKE = "(-|\\d)?[\\d\\.]{1,6}";

        /// <summary>
        /// Устаревшие коды, которые не вошли в файл с кодами 
        /// </summary>
        private const string OBSOLETE_SHORT_CODES =
            "18|1B|20|21|2B|3B|4B|61|99|" +
            "C1|C2|C3|C4|C5|C6|C7|C8|CB|CN|CP|CT|CU|" +
            "DB|DM|DS|DZ|EB|EN|ES|Ex|F4|FE|FI|G8|G9|GA|GM|GR|GS|" +
            "M0|M6|M7|MI|MO|MP|MR|MU|NV|O2|O4|O6|OC|OD|OE|OV|OX|P1|P2|P3|P4|P5|PL|QB|R1|R2|R3|R6|R7|Rc|RG|Rk|Ro|SB|SM|SU|" +
            "TA|TC|UB|UI|UK|UP|UR|UU|VM|VT|VX|W3|W5|WB|WH|YA|" + "MB|OF|PD|PT|RF|Su";
        /// <summary>
        /// Устаревшие коды, которые не вошли в файл с кодами и не составляются по шаблону
        /// </summary>
        private const string OBSOLETE_FULL_CODES =
            "ALSI|BRENT|CNYP|CNYP|CRN|CRNU|CTN|CTNU|" +
            "CU|DS|" +
            "ECBM|ECBQ|ECBY|ECPM|ECPQ|ECPY|" +
            "ENRG|ESK|ESM|EUBM|EUBQ|" +
            "EUBY|EUPM|EUPQ|EUPY|EUR_|EURR|ExZ|GAZP|GDAI|GDBK|GLD_|GLDR|GM|GMKR|GR|GRU|GSIE|GSL|GSLU|GVW|HSIF|IBVS|ISKJ|MB|MEXC|MOE|MPRI|" +
            "MTSS|NVTK|OF|OFZ|OGKC|OGKD|OGKE|PD|PT|QB|RF|RG1EU|RREXU|RT1EU|RTSt|RTSVX|SBN|SBNU|SEBM|SLV_|SNGS|SNSX|SUGA|SUGAR|SWBM|TCSG|U|URKA|USD_|USDR|" +
            "UUAH|W3EXU|W4EXU|W5EXU|WH|YNDX|Su|" + "SBER|UK|SNGS|SUGAR|TCSG|URKA|YNDX";

        /// <summary>
        /// Alternations of asset codes ("A|B|C") that are put into patterns as written. Matching is
        /// case-sensitive, and some obsolete codes contain lowercase letters.
        /// </summary>
        private readonly string _shortCodes;
        private readonly string _fullCodes;

        private readonly Regex _shortFutureRegex;
        private readonly Regex _fullFutureRegex;

        private readonly Regex _shortSpreadRegex;
        private readonly Regex _fullSpreadRegex;

        private readonly Regex _shortFutureOptionCallRegex;
        private readonly Regex _shortFutureOptionPutRegex;
        private readonly Regex _fullFutureOptionCallRegex;
        private readonly Regex _fullFutureOptionPutRegex;

        private readonly Regex _shortShareOptionCallRegex;
        private readonly Regex _shortShareOptionPutRegex;
        private readonly Regex _fullShareOptionCallRegex;
        private readonly Regex _fullShareOptionPutRegex;

        private readonly Regex _notShortFutureRegex;
        private readonly Regex _notFullFutureRegex;

        private readonly Regex _notShortSpreadRegex;
        private readonly Regex _notFullSpreadRegex;

        private readonly Regex _notShortFutureOptionCallRegex;
        private readonly Regex _notShortFutureOptionPutRegex;
        private readonly Regex _notFullFutureOptionCallRegex;
        private readonly Regex _notFullFutureOptionPutRegex;

        private readonly Regex _notShortShareOptionCallRegex;
        private readonly Regex _notShortShareOptionPutRegex;
        private readonly Regex _notFullShareOptionCallRegex;
        private readonly Regex _notFullShareOptionPutRegex;

        /// <summary>
        /// All 24 patterns are built and compiled here, which is costly, so build one instance and
        /// reuse it. The code lists are fixed at construction; new assets need a new instance.
        /// </summary>
        public BasePfiValidator(IEnumerable<DerivativesUderlyingAssetFields> baseAssets)
        {
            // _shortCodes and _fullCodes must be assigned before any pattern below is built,
            // because ShortCodes and FullCodes read them. With no assets, only the obsolete list
            // is used; prefixing "|" to an empty join would add an empty alternative.
            _shortCodes = baseAssets.HasAny()
                              ? baseAssets.Distinct(v => v.basset_code)
                                    .Where(v => v.Is())
                                    .Join("|") + $"|{OBSOLETE_SHORT_CODES}"
                              : $"{OBSOLETE_SHORT_CODES}";
            _fullCodes = baseAssets.HasAny()
                             ? baseAssets.Distinct(v => v.bcontract_ticker)
                                    .Where(v => v.Is())
                                    .Join("|") + $"|{OBSOLETE_FULL_CODES}"
                             : $"{OBSOLETE_FULL_CODES}";
            // Unlike futures, the spread number must be one of 1, 2, 3, 6, 9, 10, 11, 12, with two
            // digits after the dot, for example "3.25" or "10.25".
            var executionMonth = $"{EXECUTION_MONTH}\\.\\d{{2}}";

            _shortFutureRegex = new Regex($"^{ShortFuturePattern()}$", RegexOptions.Compiled);
            _fullFutureRegex = new Regex($"^{FullFuturePattern()}$", RegexOptions.Compiled);

            // Two short futures back to back, for example "GMH5GMM5". The asset in each half is
            // checked separately.
            _shortSpreadRegex = new Regex($"^{ShortFuturePattern()}{ShortFuturePattern()}$", RegexOptions.Compiled);
            // Example: "GAZP-3.25-6.25". Both parts use the restricted numbers from
            // executionMonth.
            _fullSpreadRegex = new Regex($"^{FullCodes(true)}-{executionMonth}-{executionMonth}$", RegexOptions.Compiled);

            _shortFutureOptionCallRegex = new Regex(ShortOptionsPattern(FUTUREOP_COUNTTYPE, OPTION_CALL_MONTHS),
                                                    RegexOptions.Compiled);
            // A full future option is a whole full future code followed by the suffix, for example
            // "GAZP-12.25" + "M" + six digits + "CA" + strike.
            _fullFutureOptionCallRegex = new Regex($"^{FullFuturePattern()}{FullOptionsSuffix(true)}$",
                                                   RegexOptions.Compiled);
            _shortFutureOptionPutRegex = new Regex(ShortOptionsPattern(FUTUREOP_COUNTTYPE, OPTION_PUT_MONTHS),
                                                   RegexOptions.Compiled);
            _fullFutureOptionPutRegex = new Regex($"^{FullFuturePattern()}{FullOptionsSuffix(false)}$",
                                                  RegexOptions.Compiled);
            _shortShareOptionCallRegex = new Regex(ShortOptionsPattern(SHAREOP_COUNTTYPE, OPTION_CALL_MONTHS),
                                                   RegexOptions.Compiled);
            // Share options put the suffix straight after the full code, with no "-N.NN" part,
            // unlike future options.
            _fullShareOptionCallRegex = new Regex($"^{FullCodes(true)}{FullOptionsSuffix(true)}$", RegexOptions.Compiled);
            _shortShareOptionPutRegex = new Regex(ShortOptionsPattern(SHAREOP_COUNTTYPE, OPTION_PUT_MONTHS),
                                                  RegexOptions.Compiled);
            _fullShareOptionPutRegex = new Regex($"^{FullCodes(true)}{FullOptionsSuffix(false)}$", RegexOptions.Compiled);

            _notShortFutureRegex = new Regex($"^{ShortFuturePattern(false)}$", RegexOptions.Compiled);
            _notFullFutureRegex = new Regex($"^{FullFuturePattern(false)}$", RegexOptions.Compiled);

            _notShortSpreadRegex = new Regex($"^{ShortFuturePattern(false)}{ShortFuturePattern(false)}$",
                                             RegexOptions.Compiled);
            _notFullSpreadRegex = new Regex($"^{FullCodes(false)}-{executionMonth}-{executionMonth}$",
                                            RegexOptions.Compiled);

            _notShortFutureOptionCallRegex = new Regex(ShortOptionsPattern(FUTUREOP_COUNTTYPE, OPTION_CALL_MONTHS,
                                                                           false),
                                                       RegexOptions.Compiled);
            _notFullFutureOptionCallRegex =
                new Regex($"^{FullFuturePattern(false)}{FullOptionsSuffix(true)}$", RegexOptions.Compiled);
            _notShortFutureOptionPutRegex = new Regex(ShortOptionsPattern(FUTUREOP_COUNTTYPE, OPTION_PUT_MONTHS, false),
                                                      RegexOptions.Compiled);
            _notFullFutureOptionPutRegex =
                new Regex($"^{FullFuturePattern(false)}{FullOptionsSuffix(false)}$", RegexOptions.Compiled);
            _notShortShareOptionCallRegex = new Regex(ShortOptionsPattern(SHAREOP_COUNTTYPE, OPTION_CALL_MONTHS, false),
                                                      RegexOptions.Compiled);
            _notFullShareOptionCallRegex = new Regex($"^{FullCodes(false)}{FullOptionsSuffix(true)}$", RegexOptions.Compiled);
            _notShortShareOptionPutRegex = new Regex(ShortOptionsPattern(SHAREOP_COUNTTYPE, OPTION_PUT_MONTHS, false),
                                                     RegexOptions.Compiled);
            _notFullShareOptionPutRegex = new Regex($"^{FullCodes(false)}{FullOptionsSuffix(false)}$",
                                                    RegexOptions.Compiled);
        }

        /// <summary>
        ///     Проверить, является ли переданная строка фьючерсом
        /// </summary>
        /// <param name="code">Строковое представление кода фьючерса</param>
        /// <returns>true, если переданный код относится к фьючерсам, spot или спреду</returns>
        public bool IsFuture(string code)
        {
            // Any IncorrectBaseAssetException from IsFutureCode propagates, so IsSpreadCode is not
            // reached in that case.
            return IsFutureCode(code) || IsSpreadCode(code);
        }

        /// <summary>
        ///     Проверить, является ли переданная строка опционом
        /// </summary>
        /// <param name="code">Строковое представление кода опциона</param>
        /// <returns>true, если переданный код относится к опционам</returns>
        public bool IsOption(string code)
        {
            // Any IncorrectBaseAssetException from IsOptionCall propagates, so IsOptionPut is not
            // reached in that case.
            return IsOptionCall(code) || IsOptionPut(code);
        }

        /// <summary>
        /// Either check can throw IncorrectBaseAssetException, so put is not always checked when
        /// the code is call-shaped with an unknown asset.
        /// </summary>
        public bool IsShareOptionCode(string code)
        {
            return IsOptionPutShare(code) || IsOptionCallShare(code);
        }

        /// <summary>
        ///     Проверить, является ли переданная строка опционом на фьючерс или акцию
        /// </summary>
        /// <param name="code">Строковое представление кода опциона на фьючерс</param>
        /// <returns>true, если переданный код опциона call </returns>
        public bool IsOptionCall(string code)
        {
            // Call and put patterns differ in their month letter (A-L or M-X) or in C or P, so a
            // put code does not reach this throw.
            if (code.IsNone()) return false;
            if (_shortFutureOptionCallRegex.IsMatch(code) ||
                _fullFutureOptionCallRegex.IsMatch(code) ||
                _shortShareOptionCallRegex.IsMatch(code) ||
                _fullShareOptionCallRegex.IsMatch(code))
                return true;
            // The code has the shape of a call option, but its asset is in neither the reference
            // list nor the obsolete list.
            if (_notShortFutureOptionCallRegex.IsMatch(code) ||
                _notFullFutureOptionCallRegex.IsMatch(code) ||
                _notShortShareOptionCallRegex.IsMatch(code) ||
                _notFullShareOptionCallRegex.IsMatch(code))
                throw new IncorrectBaseAssetException(
                    $"У call-опциона {code} указан неизвестный базовый актив, обновите справочник базовых активов");
            return false;
        }

        /// <summary>
        ///     Проверить, является ли переданная строка опционом на фьючерс или акцию
        /// </summary>
        /// <param name="code">Строковое представление кода опциона на фьючерс</param>
        /// <returns>true, если переданный код опциона put </returns>
        public bool IsOptionPut(string code)
        {
            if (code.IsNone()) return false;
            if (_shortFutureOptionPutRegex.IsMatch(code) ||
                _fullFutureOptionPutRegex.IsMatch(code) ||
                _shortShareOptionPutRegex.IsMatch(code) ||
                _fullShareOptionPutRegex.IsMatch(code))
                return true;
            // The code has the shape of a put option, but its asset is in neither the reference
            // list nor the obsolete list.
            if (_notShortFutureOptionPutRegex.IsMatch(code) ||
                _notFullFutureOptionPutRegex.IsMatch(code) ||
                _notShortShareOptionPutRegex.IsMatch(code) ||
                _notFullShareOptionPutRegex.IsMatch(code))
                throw new IncorrectBaseAssetException(
                    $"У put-опциона {code} указан неизвестный базовый актив, обновите справочник базовых активов");
            return false;
        }

        /// <summary>
        ///     Проверить, является ли переданная строка фьючерсом
        /// </summary>
        /// <param name="code">Строковое представление кода фьючерса</param>
        /// <returns>true, если переданный код относится к фьючерсам</returns>
        public bool IsFutureCode(string code)
        {
            // A code of future shape whose asset is not listed throws instead of returning false.
            // A null or empty code returns false.
            if (code.IsNone()) return false;
            if (_shortFutureRegex.IsMatch(code) || _fullFutureRegex.IsMatch(code)) return true;
            if (_notShortFutureRegex.IsMatch(code) || _notFullFutureRegex.IsMatch(code))
                throw new IncorrectBaseAssetException(
                    $"У фьючерса {code} указан неизвестный базовый актив, обновите справочник базовых активов");
            return false;
        }

        /// <summary>
        ///     Проверить, является ли переданная строка спредом
        /// </summary>
        /// <param name="code">Строковое представление кода спреда</param>
        /// <returns>true, если переданный код относится к спредам</returns>
        public bool IsSpreadCode(string code)
        {
            if (code.IsNone()) return false;
            if (_shortSpreadRegex.IsMatch(code) || _fullSpreadRegex.IsMatch(code)) return true;
            // The code has the shape of a spread, but at least one of its asset codes is not
            // listed. An unlisted asset that contains a lowercase letter does not fit [A-Z]+, so
            // the call returns false instead of throwing.
            if (_notShortSpreadRegex.IsMatch(code) || _notFullSpreadRegex.IsMatch(code))
                throw new IncorrectBaseAssetException(
                    $"У спреда {code} указан неизвестный базовый актив, обновите справочник базовых активов");
            return false;
        }

        /// <summary>
        ///     Проверить, является ли переданная строка опционом на фьючерс
        /// </summary>
        /// <param name="code">Строковое представление кода опциона на фьючерс</param>
        /// <returns>true, если переданный код относится к фьючерсам</returns>
        public bool IsOptionCallFuture(string code)
        {
            if (code.IsNone()) return false;
            if (_shortFutureOptionCallRegex.IsMatch(code) || _fullFutureOptionCallRegex.IsMatch(code)) return true;
            if (_notShortFutureOptionCallRegex.IsMatch(code) || _notFullFutureOptionCallRegex.IsMatch(code))
                throw new IncorrectBaseAssetException(
                    $"У call-опциона на фьючерс {code} указан неизвестный базовый актив, обновите справочник базовых активов");
            return false;
        }

        /// <summary>
        ///     Проверить, является ли переданная строка опционом на фьючерс
        /// </summary>
        /// <param name="code">Строковое представление кода опциона на фьючерс</param>
        /// <returns>true, если переданный код относится к фьючерсам</returns>
        public bool IsOptionPutFuture(string code)
        {
            if (code.IsNone()) return false;
            if (_shortFutureOptionPutRegex.IsMatch(code) || _fullFutureOptionPutRegex.IsMatch(code)) return true;
            if (_notShortFutureOptionPutRegex.IsMatch(code) || _notFullFutureOptionPutRegex.IsMatch(code))
                throw new IncorrectBaseAssetException(
                    $"У put-опциона на фьючерс {code} указан неизвестный базовый актив, обновите справочник базовых активов");
            return false;
        }

        /// <summary>
        ///     Проверить, является ли переданная строка опционом на акцию
        /// </summary>
        /// <param name="code">Строковое представление кода опциона на акцию</param>
        /// <returns>true, если переданный код относится к опционам на акции</returns>
        public bool IsOptionCallShare(string code)
        {
            if (code.IsNone()) return false;
            if (_shortShareOptionCallRegex.IsMatch(code) || _fullShareOptionCallRegex.IsMatch(code)) return true;
            if (_notShortShareOptionCallRegex.IsMatch(code) || _notFullShareOptionCallRegex.IsMatch(code))
                throw new IncorrectBaseAssetException(
                    $"У call-опциона на акцию {code} указан неизвестный базовый актив, обновите справочник базовых активов");
            return false;
        }

        /// <summary>
        ///     Проверить, является ли переданная строка опционом на акцию
        /// </summary>
        /// <param name="code">Строковое представление кода опциона на акцию</param>
        /// <returns>true, если переданный код относится к опционам на акции</returns>
        public bool IsOptionPutShare(string code)
        {
            if (code.IsNone()) return false;
            if (_shortShareOptionPutRegex.IsMatch(code) || _fullShareOptionPutRegex.IsMatch(code)) return true;
            if (_notShortShareOptionPutRegex.IsMatch(code) || _notFullShareOptionPutRegex.IsMatch(code))
                throw new IncorrectBaseAssetException(
                    $"У put-опциона на акцию {code} указан неизвестный базовый актив, обновите справочник базовых активов");
            return false;
        }

        /// <summary>
        /// Unlike the other pattern builders, this one adds its own ^ and $. Example: asset "GM",
        /// strike "250000", type "B", call month "A", digit "5" gives "GM250000BA5". An optional
        /// trailing week letter A-E gives, for example, "GM250000BA5A".
        /// </summary>
        private string ShortOptionsPattern(string calcType, string months, bool isMatch = true)
        {
            return $"^{ShortCodes(isMatch)}{STRIKE}{calcType}{months}\\d{WEEK_OPTION}$";
        }

        /// <summary>
        /// Asset code, one month letter from FUTURES_MONTHS and one digit. Example: "GM" + "H" +
        /// "5" gives "GMH5". There are no anchors, so two of these joined form the short spread
        /// pattern.
        /// </summary>
        private string ShortFuturePattern(bool isMatch = true)
        {
            return $"{ShortCodes(isMatch)}{FUTURES_MONTHS}\\d";
        }

        /// <summary>
        /// Full code, a hyphen, a one- or two-digit number, a dot and two digits. Example:
        /// "GAZP-12.25". The number is not limited to EXECUTION_MONTH here.
        /// </summary>
        private string FullFuturePattern(bool isMatch = true)
        {
            return $"{FullCodes(isMatch)}-\\d{{1,2}}\\.\\d{{2}}";
        }

        private string ShortCodes(bool isMatch)
        {
            return IsMatchOrNotPattern(_shortCodes, isMatch);
        }

        private string FullCodes(bool isMatch)
        {
            return IsMatchOrNotPattern(_fullCodes, isMatch);
        }

        /// <summary>
        /// M or P, six digits, C for call or P for put, A or E, then the strike. The strike is an
        /// optional "-" or digit followed by 1 to 6 digits or dots.
        /// </summary>
        private static string FullOptionsSuffix(bool isCall)
        {
            return $"[MP]\\d{{6}}{(isCall ? "C" : "P")}[AE]{STRIKE}";
        }

        private static string IsMatchOrNotPattern(string codes, bool isMatch)
        {
            // Both forms stand in for the asset code inside a larger pattern. The "not" form takes
            // any run of uppercase letters that is not a listed code, so a code of the right shape
            // whose asset is missing from the list still matches. The Is* methods try the "not"
            // form only after the matching form has failed.
            return !isMatch ? $"(?!(?:{codes})$)[A-Z]+" : $"({codes})";
        }

        /// <summary>
        ///     Исключение, возникающее при некорректном указании базового актива
        /// </summary>
        public class IncorrectBaseAssetException : Exception
        {
            /// <summary>
            /// Callers rely on this type to tell an unknown underlying asset from a code that is
            /// not a derivative at all.
            /// </summary>
            public IncorrectBaseAssetException(string message) : base(message)
            {
            }
        }
    }
}
