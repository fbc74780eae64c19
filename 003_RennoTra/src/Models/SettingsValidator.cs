/*
 * Extension methods that check command settings before use. The Try methods return false with a
 * message and never throw. The Ensure methods call them and turn a failure into an exception. The
 * date checks work on IDateFromToRef or on plain tuples. The remaining checks cover the field
 * list, codes, board and role lookups through a cache, calendar event names, and a depth range.
 */
using RennoTra.Caches;
using System;
using System.Collections.Generic;
using System.Linq;
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.Models
{
    public static class SettingsValidator
    {        
        /// <summary>
        /// Попытаться проверить корректность входных дат (возможно их отсутствие)
        /// </summary>
        public static bool TryValidateDateFromTo(this IDateFromToRef dateFromTo, out string message)
        {
            // Conversion errors recorded in either ValueAddress take priority over any range
            // check. Both messages are joined, and a null one joins as empty.
            if (dateFromTo.DateFromValueAddress.HasError() || dateFromTo.DateToValueAddress.HasError())
            {
                message = new[] { dateFromTo.DateFromValueAddress.GetError(), dateFromTo.DateToValueAddress.GetError() }.Join(", ");
                return false;
            }
            // Delegates to the tuple overload, so the order check happens in one place.
            return TryValidateDateFromTo((dateFromTo?.DateFromValueAddress?.Value, dateFromTo?.DateToValueAddress?.Value), out message);
        }
        
        public static bool TryValidateDateTo(this IDateFromToRef dateFromTo, out string message)
        {
            // The limit is the last millisecond of today, so any time later today still passes and
            // only a date from tomorrow onward fails. A null end date passes.
            if (dateFromTo.DateToValueAddress.Value != null && dateFromTo.DateToValueAddress.Value > DateTime.Today.ToUnspecified().AddDays(1).AddMilliseconds(-1))
            {
                message = "Конечная дата не должна быть больше текущей";
                return false;
            }
            message = null;
            return true;
        }
        

        /// <summary>
        /// Попытаться проверить корректность входных дат (возможно их отсутствие)
        /// </summary>
        public static bool TryValidateDateFromTo(this (DateTime? dateFrom, DateTime? dateTo) dateFromTo, out string message)
        {
            // The check only fails when both ends are present and reversed. Equal dates, or a
            // missing end, are valid.
            if (dateFromTo.dateFrom != null && dateFromTo.dateTo != null && dateFromTo.dateFrom > dateFromTo.dateTo)
            {
                message = "Задан некорректный промежуток времени";
                return false;
            }

            message = null;
            return true;
        }

        /// <summary>
        /// A null settings object gives (null, null), which passes.
        /// </summary>
        public static void EnsureValidPeriod(this IDateFromToRef dateFromTo) => EnsureValidPeriod((dateFromTo?.DateFromValueAddress?.Value, dateFromTo?.DateToValueAddress?.Value));
        public static void EnsureValidPeriod(this (DateTime? dateFrom, DateTime? dateTo) dateFromTo)
        {
            if (!TryValidateDateFromTo(dateFromTo, out var message))
                throw new ArgumentException(message);
        }

        /// <summary>
        /// Lifts non-nullable dates to nullable so that they reuse the same check, throwing
        /// ArgumentException when dateFrom is later than dateTo.
        /// </summary>
        public static void EnsureValidPeriod(this (DateTime dateFrom, DateTime dateTo) dateFromTo) => EnsureValidPeriod(((DateTime?)dateFromTo.dateFrom, (DateTime?)dateFromTo.dateTo));


        /// <summary>
        /// Корректировать отсутствующие и проверить входные даты<br/>
        /// Одна должна отсутствовать, другая быть раньше или равной
        /// </summary>
        public static void AdjustPeriod(ref DateTime? dateFrom, ref DateTime? dateTo)
        {
            // When both dates are missing, both become today, giving a one-day period.
            if (dateFrom == null && dateTo == null)
            {
                dateFrom = DateTime.Today;
                dateTo = DateTime.Today;
            }
            // When only one date is given, it is copied to the other, so a lone dateTo becomes a
            // single-day period on that date.
            if (dateFrom == null)
                dateFrom = dateTo;
            if (dateTo == null)
                dateTo = dateFrom;

            // After filling in, both dates are set, so only reversed dates can throw here.
            EnsureValidPeriod((dateFrom, dateTo));
        }

        /// <summary>
        /// Попытаться проверить заполнение списка полей для задач
        /// </summary>
        public static bool TryValidateSelectedFields(this IFieldsSettings settings, out string message)
        {
            // Null settings pass. Only non-null settings with a field list that HasNothing reports
            // as empty fail.
            if (settings != null && settings.SelectedFields.HasNothing())
            {
                message = "Не выбрано ни одно поле";
                return false;
            }
            message = null;
            return true;
        }

        public static void EnsureSelectedFields(this IFieldsSettings settings)
        {
            if (!TryValidateSelectedFields(settings, out var message))
                throw new Exception(message);
        }

        public static bool TryValidateBoardsSettings(this IBoardsTreeSettings settings, IVeryLightCache<ITreeRecord> cache,
            out string message)
        {
            // Unlike the other checks, a null settings object still reaches the cache lookup,
            // passing null codes.
            var (_, notFound) = cache.FindItems(settings?.Boards?.Codes);
            message = notFound.Count == 0 ? null : "Список площадок содержит некорректные значения: " + notFound.GetKeysList();
            // Success is derived from the message: no missing codes gives a null message and true.
            // Otherwise the message names every code that was not found.
            return message.IsNone();            
        }
        public static bool TryValidateInstruments(this IInstrumentsAddress settings, out string message)
        {
            // These three code checks share one shape and differ only in the marker interface they
            // extend and in the object named by the message.
            if (settings != null && settings.Codes.HasNothing())
            {
                message = "Не выбран ни один инструмент";
                return false;
            }
            message = null;
            return true;
        }

        public static bool TryValidateIndexes(this IIndexesAddress settings, out string message)
        {
            if (settings != null && settings.Codes.HasNothing())
            {
                message = "Не выбран ни один индекс";
                return false;
            }
            message = null;
            return true;
        }

        public static bool TryValidateCompanies(this ICompaniesAddress settings, out string message)
        {
            if (settings != null && settings.Codes.HasNothing())
            {
                message = "Не выбрана ни одна компания";
                return false;
            }
            message = null;
            return true;
        }

        /// <summary>
        /// Formats the missing codes with TypedId.ToString, separated by ", ".
        /// </summary>
        private static string GetKeysList(this IDictionary<TypedId, FindResult> notFound) => notFound.Keys.Select(v => v.ToString()).Join(", ");
    

    public static void EnsureOrgRoles(this ValueAddress<string[]> valueAddress, IVeryLightCache<ListOrgRolesFields> cache)
        {
            if (!TryValidateRoles(valueAddress, cache, out var message))
                throw new Exception(message);
        }

        public static bool TryValidateRoles(this ValueAddress<string[]> roles, IVeryLightCache<ListOrgRolesFields> cache, out string message)
        {
            message = null;
            // An empty or missing role list is valid, because no roles means no restriction.
            if (roles.Value.HasNothing())
                return true;
            // Each role string is wrapped in a TypedId and looked up. The cache splits the results
            // into found and not-found.
            var (filtered, notFound) = cache.FindItems(roles.Value.Select(v => new TypedId(v)));
            if (notFound.Any())
            {
                // If some roles matched, the unknown ones are listed. If none matched, a general
                // message is returned instead.
                message = filtered.Any() 
                    ? "В списке ролей содержатся некорректные значения: " + notFound.Keys.Select(v => v.ToString()).Join(", ") 
                    : "В списке ролей нет корректных значений";
                return false;
            }
            return true;
        }

        public static bool TryValidateEventTypes(this IEnumerable<string> eventTypes, CalendarType? calendarType, out string message)
        {
            // The message is preset, so both early failures (empty input, or every name invalid)
            // return it without further work.
            message = "Не задано ни одного корректного события";
            if (eventTypes.HasNothing())
                return false;
            // A null or unknown calendar type accepts the union of the bond and share events,
            // without duplicates. The cash-flow list is not included.
            var allEventTypes = calendarType switch
            {
                CalendarType.Bond => CalendarEvents.BondCalendar,
                CalendarType.Share => CalendarEvents.ShareCalendar,
                CalendarType.CashFlow => CalendarEvents.CashFlowCalendar,
                _ => CalendarEvents.BondCalendar.Concat(CalendarEvents.ShareCalendar).Distinct().ToArray()
            };
            // The query is lazy and is enumerated again by Count and Any below. Matching uses
            // ContainsInvariant.
            var incorrectTypes = eventTypes.Where(v => !allEventTypes.ContainsInvariant(v));
            // When every name is invalid, the preset general message is returned. For example,
            // {"x","y"} with neither known gives 2 == 2, so false.
            if (eventTypes.Count() == incorrectTypes.Count())
                return false;
            if (incorrectTypes.Any())
            {
                // With {"valid","x"}, one of two names is invalid, so this branch lists "x". For
                // the default case the description is null and adds nothing to the text.
                var calendarTypeDescription = calendarType switch
                {
                    CalendarType.Bond => " облигаций",
                    CalendarType.Share => " акций",
                    CalendarType.CashFlow => " денежных потоков",
                    _ => null
                };
                message = $"Указаны некорректные значения событий для календаря{calendarTypeDescription}: "
                          + string.Join(", ", incorrectTypes);
                return false;
            }
            message = null;
            return true;
        }

        public static void EnsureDepthInMonths(this int depthInMonths)
        {
            // The range is 0 to 12 inclusive. For example, -1 or 13 throws
            // InvalidDepthInMonthException.
            if (depthInMonths < 0 || depthInMonths > 12)
                throw new InvalidDepthInMonthException();
       }

        public static void EnsureDepthInMonths(this int? depthInMonths)
        {
            // A null depth means not set and is accepted.
            if (depthInMonths != null)
                EnsureDepthInMonths(depthInMonths.Value);
        }
    }
}
