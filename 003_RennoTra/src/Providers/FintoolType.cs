/*
 * Lists the supported instrument type names as constants. These constants are matched character
 * for character against the type text read from custom-instrument rows, and CustomInstrument uses
 * them as switch labels.
 */
using System.Collections.Generic;

namespace RennoTra.Providers
{
    /// <summary>
    /// Справочник типов Финансовых t_FinToolType
    /// </summary>
    internal static class FintoolType
    {
        public const string SharePref = "Акция Привилегированная";
        public const string ShareOrdinary = "Акция Обыкновенная";
        public const string Etf = "ETF";
        public const string Pif = "ПИФ";
        public const string DepositaryReceiptShareOrdinary = "Депозитарная расписка (АО)";
        public const string DepositaryReceiptSharePref = "Депозитарная расписка  (АП)";
        public const string Index = "Индекс";
        public const string Commodity = "Товар";
        public const string Bond = "Облигация";
        public const string CertificateOfDeposit = "Депозитный сертификат";

        private static readonly HashSet<string> _allFintoolTypes = new HashSet<string> {
            SharePref,
            ShareOrdinary,
            Etf,
            Pif,
            DepositaryReceiptShareOrdinary,
            DepositaryReceiptSharePref,
            Index,
            Commodity,
            Bond,
            CertificateOfDeposit
        };

        /// <summary>
        /// Uses an exact, case-sensitive match that includes inner spacing. Null returns false
        /// because the set holds no null.
        /// </summary>
        public static bool IsValid(string finToolType)
        {
            return _allFintoolTypes.Contains(finToolType);
        }
    }
}
