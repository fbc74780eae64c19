using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Providers
{
    /// <summary>
    /// Класс, содержащий имплементацию методов расчета разности лет для расчета и дисконтирования потоков по базису
    /// </summary>
    public static class DiffYearsCalculator
    {
        // Метод well for 30/360
        public const string BASIS_30_360 = "30/360";

        // Метод European for 30E/360
        public const string BASIS_30E_360 = "30E/360";

        // Метод US German for 30/360 German
        public const string BASIS_30_360G = "30/360 German";

        // по дате (02.12.2018 оставлен, как есть, однако после перевода общего механизма модели дисконтирования на базис 03.12.2018 будет удален)
        public const string BASIS_ACT_ACT = "act/act";

        // Number of days actual / 360
        public const string BASIS_ACT_360 = "act/360";

        // Number of days actual / 366
        public const string BASIS_ACT_366 = "act/366";

        // Number of days actual / 365
        public const string BASIS_ACT_365 = "act/365";

        // Number of days actual / 365 (366 в високосный год конечной даты)
        public const string BASIS_ACT_365L = "act/365L";

        // Number of days actual / act/ act по ISDA
        public const string BASIS_ACT_ACT_ISDA = "act/act ISDA";

        // Number of days actual / NL/365
        public const string BASIS_NL_365 = "NL/365";

        // Кешированный список метода расчета разницы лет по дням
        private static readonly HashSet<string> _basises = new[]
        {
            BASIS_30_360,
            BASIS_30E_360,
            BASIS_30_360G,
            BASIS_ACT_ACT,
            BASIS_ACT_360,
            BASIS_ACT_366,
            BASIS_ACT_365,
            BASIS_ACT_365L,
            BASIS_ACT_ACT_ISDA,
            BASIS_NL_365
        }.ToHashSetInvariant();

        /// <summary>
        /// Метод получения разницы лет (модифицированная реализация метода YEARFRAC из EXCEL)
        /// До 02.12.2018 использовался метод act/act, с 02.12.2018 этот метод расчета не использовался и был заменён на договорной.
        /// После перевода общего механизма модели дисконтирования на базис метод расчета лет 03.12.2018 будет устранены все служебные методы расчета
        /// </summary>
        /// <param name="dateFirst">Дата старта</param>
        /// <param name="dateLast">Дата окончания</param>
        /// <param name="basis">Базис дисконтирования</param>
        /// <param name="cpnPeriod">Купонный период в днях, используется для расчета по базису act/act</param>
        /// <returns ></returns>
        public static double GetDiffYears(DateTime dateFirst, DateTime dateLast, string basis, int? cpnPeriod)
        {
            // Получение корректировочных дней для расчета по методу act/act
            double GetCorrDays()
            {
                // Only ISDA and NL/365 subtract days from the actual count; every other basis uses
                // the plain day difference.
                switch (basis)
                {
                    case BASIS_ACT_ACT_ISDA:
                        return CorrActISDA(dateFirst, dateLast);
                    case BASIS_NL_365:
                        return CorrNL365(dateFirst, dateLast);
                    default:
                        return 0;
                }
            }

            // Получение количества дней в году для расчета по методу act/act
            double GetDaysInYear()
            {
                switch (basis)
                {
                    case BASIS_ACT_ACT:
                        if (cpnPeriod != null)
                        {
                            switch (cpnPeriod.GetValueOrDefault())
                            {
                                case 30:
                                case 60:
                                case 61:
                                case 90:
                                case 91:
                                case 180:
                                case 182:
                                case 183:
                                    // Only these coupon periods reach this line, so cpnPeriod is
                                    // never null here; the year length becomes the whole number of
                                    // coupons that fit in 365 days. Example: 91 gives
                                    // round(4.01)=4, so 364; 183 gives 2, so 366; 30 gives 12, so
                                    // 360.
                                    return cpnPeriod == null ? 364 : (int) Math.Round(365d / cpnPeriod.Value) * cpnPeriod.Value;
                                case 360:
                                case 364:
                                case 365:
                                case 366:
                                    // Year-long periods use the period itself as the year length,
                                    // so 365 divides by 365 and 366 by 366.
                                    return cpnPeriod ?? 364;
                            }

                            // Periods of 367 to 10000 days divide by 365; any other period, and a
                            // null period, falls through to 364.
                            if (cpnPeriod >= 367 && cpnPeriod <= 10000) return 365;
                        }

                        return 364;
                    case BASIS_ACT_360:
                        return 360;
                    case BASIS_ACT_366:
                        return 366;
                    case BASIS_ACT_365L:
                        // A year divisible by 4 counts as leap here, with no century rule, so a
                        // last date in 2100 divides by 366.
                        return dateLast.Year % 4 == 0 ? 366 : 365;
                    default:
                        return 365;
                }
            }

            // Проверяем даты на корректность
            if (dateFirst >= dateLast)
                throw new ArgumentException("Конечная дата должна быть больше начальной");

            // Проверяем купонный период на корректность
            if (cpnPeriod <= 0)
                throw new ArgumentException("Купонный период должен иметь положительное значение");

            // Проверяем базис расчёта на корректность
            if (!_basises.Contains(basis))
                throw new ArgumentException("Аргумент Basis имеет недопустимое значение");

            // начало и конец обычного периода
            if (!(basis == BASIS_30_360 || basis == BASIS_30E_360 || basis == BASIS_30_360G))
                return ((dateLast - dateFirst).TotalDays - GetCorrDays()) / GetDaysInYear();

            // в 30/360 американском виде количество кол-во дней в месяце две последние даты февраля считаются равными 30
            // месяцы дат
            var mFirstDate = dateFirst.Month;
            var mLastDate = dateLast.Month;

            // дни месяца дат
            var dFirstDate = dateFirst.Day;
            var dLastDate = dateLast.Day;

            // пересчет корректной правки количество последнего дня для немецкого метода
            if (basis == BASIS_30_360G & (dLastDate == 31 | mLastDate == 2 & dLastDate >= 28))
                dLastDate = 30;

            // пересчет корректной правки количество последнего дня для европейского метода
            if (basis == BASIS_30E_360 & dLastDate == 31)
                dLastDate = 30;

            // пересчет корректной правки количество последнего дня для американского метода начиная с 31 дня
            if (basis == BASIS_30_360 & dLastDate == 31 & dFirstDate > 29)
                dLastDate = 30;

            // пересчет корректной правки количество первого дня для всех методов и февраля для немецкого метода
            if (dFirstDate == 31 | (basis == BASIS_30_360G & mFirstDate == 2 & dFirstDate >= 28))
                dFirstDate = 30;

            // Month and day differences may be negative and are netted against the year
            // difference. Example: 31.01.2020 to 28.02.2020 under 30/360 gives 0 + 1/12 +
            // (28-30)/360, about 0.0778.
            return dateLast.Year - dateFirst.Year + (mLastDate - mFirstDate) / 12.0 + (dLastDate - dFirstDate) / 360.0;
        }

        /// <summary>
        /// Метод корректировки кол-во дней
        /// Если необходимо число дней, прошедших с начала года по указанную дату, функцию КОРРДНИ (CAMDAYS) необходимо использовать в сочетании с функцией ДЕНЬГОД (YEARDAY).
        /// Величина, возвращаемая функцией КОРРДНИ (CAMDAYS), корректируется с учетом числа високосных лет. 
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <returns></returns>
        private static int CorrNL365(DateTime dt1, DateTime dt2)
        {
            var year2 = dt2.Year;
            // Finds the latest 29 February on or before dt2 using only divisibility by 4; a
            // February 29 that does not exist, as in 2100, would throw.
            var num = new DateTime(year2 - year2 % 4, 2, 29);
            if (num > dt2)
                num = new DateTime(year2 - 4, 2, 29);
            // Returns the number of leap days from dt1 to that leap day, counting back every four
            // years.
            return dt1 > num ? 0 : 1 + (num.Year - dt1.Year - (dt1.Month > 2 ? 1 : 0)) / 4;
        }

        /// <summary>
        /// Метод расчёта дней Actual/Actual ISDA
        /// https://www.quantlib.org/reference/class_quant_lib_1_1_act_act.html
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <returns></returns>
        private static double CorrActISDA(DateTime dt1, DateTime dt2)
        {
            double num1 = 0;
            int year1 = dt1.Year;
            if (dt1.Year % 4 == 0)
            {
                // The share of a leap start year that is left after dt1, counted with a 366-day
                // year; the start year then counts as done.
                num1 = 1.0 - (dt1.DayOfYear - 1) / 366.0;
                ++year1;
            }

            // Adds the whole years divisible by 4 from year1 up to the year before dt2.
            double num2 = num1 + ((dt2.Year - 1) / 4 - (year1 - 1) / 4);
            if (dt2.Year % 4 == 0)
                num2 += dt2.DayOfYear / 366.0;
            // Rounding to 15 digits removes floating-point noise before the value is subtracted
            // from the day count.
            return Math.Round(num2, 15);
        }
    }
}
