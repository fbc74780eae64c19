using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common;
using RennoTra.Log;
using RennoTra.Models;

namespace RennoTra.Providers
{
    /// <summary>
    /// Классы ниже всего лишь дают умные названия методам расширения в провайдерах, 
    /// которые идеально реализуемы в контексте только своего провайдера сами по себе
    /// </summary>
    public static class Extensions
    {
        public static CallInfo PrepareCall(this MethodBase caller, IAddInLogger logger, params object[] arguments)
        {
            CallInfo ci = new CallInfo(logger);
            // Zip stops at the shorter sequence, so extra arguments or extra parameters are
            // ignored without error.
            caller.GetParameters().Zip(arguments, (para, arg) => new {Para = para, Arg = arg})
                .ForEach(pair => ci.AddParsedArgument(pair.Para, pair.Arg));
            // The call is marked parsed with no error, even when no arguments were matched.
            ci.Parsed = true;
            ci.Error = null;
            return ci;
        }

        public static IEnumerable<T> MapTo<T>(this IEnumerable<object> source, IEfirMapper mapper)
        {
            // A null source or mapper gives null and not an empty sequence, so callers have to
            // check for null.
            if (source == null || mapper == null)
                return null;
            return mapper.MapCollection<T>(source);
        }

        public static void Warning(this IAddInLogger logger, string warning, [CallerMemberName] string callerName = "")
        {
            logger.Warn(warning + " (" + callerName + ")");
        }
        
        public static DateTime CorrectDateForEndOfDay(this DateTime date, string dateType)
        {
            // Only the exact upper-case value "ACTUAL" keeps the time of day; any other value,
            // null included, moves the date to the end of its day.
            return dateType == "ACTUAL"
                ? date
                : date.EndOfDay();
        }

        internal static Dictionary<string, IComboRefItem> ToComboRefDictionary<T>(this IEnumerable<T> items)
            where T : BaseColumns
        {
            // Ordering by Code sets the order of entries, while the key is the Code; two items
            // with the same Code may fail when the dictionary is built.
            return items.OrderBy(v => v.Code)
                .Select(v => new GenericComboRefItem {Text = v.NameRus, Value = v.Code})
                .Cast<IComboRefItem>().ToDictionaryInvariant(v => v.Value);
        }

        /// <summary>
        /// Код фьючерса, по которому его находит сервис: отложенно вычисляемый код запроса
        /// </summary>
        public static string GetRealPrimaryId(this Func<TypedId> code) => code().Id;

        /// <summary>
        /// Код фьючерса в ответе: ISIN, если запрос был по ISIN, иначе SecId
        /// </summary>
        public static string GetRealPrimaryId(this (string secId, string isin) codes) => codes.isin ?? codes.secId;

        /// <summary>
        /// Найденные строки по одной на инструмент (первичный идентификатор), с ключом - запрошенным
        /// кодом первой из них; строки с ошибкой запроса пропускаются.
        /// </summary>
        public static Dictionary<TypedId, T> ToPrimaryIdDictionary<T>(this IEnumerable<T> rows) where T : IRequestedCode, RennoTra.Caches.ICacheItem =>
            rows.Where(v => v.RequestedCodeError.IsNone())
                .GroupBy(v => v.GetPrimaryId())
                .ToDictionary(g => new TypedId(g.First().RequestedCode, g.First().RequestedType), g => g.First(), new RennoTra.Caches.TypedIdComparer());

        /// <summary>
        /// Ожидает все задачи сразу; результаты в порядке задач
        /// </summary>
        public static async Task<IEnumerable<T>> SelectAsync<T>(this IEnumerable<Task<T>> tasks) =>
            await Task.WhenAll(tasks).ConfigureAwait(false);

        /// <summary>
        /// Ожидает все задачи сразу и объединяет их результаты в порядке задач
        /// </summary>
        public static async Task<IEnumerable<T>> SelectManyAsync<T>(this IEnumerable<Task<IEnumerable<T>>> tasks) =>
            (await Task.WhenAll(tasks).ConfigureAwait(false)).SelectMany(v => v);

        /// <summary>
        /// Запускает selector для всех элементов сразу и объединяет результаты в порядке элементов
        /// </summary>
        public static Task<IEnumerable<TResult>> SelectManyAsync<TSource, TState, TResult>(this IEnumerable<TSource> source,
            TState state, Func<TState, TSource, Task<IEnumerable<TResult>>> selector) =>
            source.Select(item => selector(state, item)).SelectManyAsync();

        /// <summary>
        /// Последовательность из одного элемента
        /// </summary>
        public static IEnumerable<T> Yield<T>(this T item) => new[] { item };

        /// <summary>
        /// Массив из одного элемента
        /// </summary>
        public static T[] AsArray<T>(this T item) => new[] { item };

        /// <summary>
        /// Элемент с наибольшим ключом (первый из равных); null для пустого набора
        /// </summary>
        public static T GetMaxItem<T>(this IEnumerable<T> items, Func<T, long> keySelector) where T : class =>
            items.Aggregate((T)null, (max, item) => max == null || keySelector(item) > keySelector(max) ? item : max);
    }
}
