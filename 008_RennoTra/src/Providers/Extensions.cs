using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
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
    }
}
