/*
 * Reflection, exception and retry helpers. Property access goes through a case-insensitive
 * name-to-PropertyInfo dictionary that callers can build once with GetPropertiesDict and pass in.
 * The clone and copy helpers assign public writable properties one by one, and With builds on the
 * shallow clone. ComServerAwaiter retries a call while ProcessCEX finds a busy-server error in the
 * exception chain, waiting WaitDelay milliseconds between attempts, and MultipleRetry retries any
 * failure a fixed number of times.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace System
{
    // ReSharper disable InconsistentNaming

    public static class SystemExtensions
    {
        /// <summary>
        /// Together with RetryCount this bounds ComServerAwaiter's wait to about RetryCount *
        /// WaitDelay = 100 ms, the figure reported when it gives up.
        /// </summary>
        const int WaitDelay = 10;
        const int RetryCount = 10;

        public static string[] GetPropertyNames(this Type t)
        {
            return t == null ? Array.Empty<string>() : t.GetProperties().Select(p => p.Name.ToUpper()).ToArray();
        }
        public static string[] GetExactPropertyNames(this Type t)
        {
            return t == null ? Array.Empty<string>() : t.GetProperties().Select(p => p.Name).ToArray();
        }

        /// <summary>
        /// Builds "[Type]message" for the exception and for each inner one, joined by CRLF,
        /// outermost first.
        /// </summary>
        public static string FullMessage(this Exception ex)
        {
            return ex.InnerException == null
                ? "[" + ex.GetType().Name + "]" + ex.Message
                : "[" + ex.GetType().Name + "]" + ex.Message + "\r\n" + ex.InnerException.FullMessage();
        }

        /// <summary>
        /// The field is looked up ignoring case; passing a dictionary from GetPropertiesDict avoids
        /// reflecting over the type on every call. An unknown field or a null row gives null.
        /// </summary>
        public static object GetPropertyValue(this object row, string field, Dictionary<string, PropertyInfo> properties = null)
        {
            if (row == null || field.IsNone()) return null;
            properties = properties ?? row.GetType().GetPropertiesDict();
            return properties.TryGetValue(field, out var property) ? property.GetValue(row) : null;
        }
        public static void SetPropertyValue(this object row, string field, object value, Dictionary<string, PropertyInfo> properties = null)
        {
            if (row == null || field.IsNone()) return;
            properties = properties ?? row.GetType().GetPropertiesDict();
            if (properties.TryGetValue(field, out var property))
                property.SetValue(row, value);
        }

        public static Dictionary<string, PropertyInfo> GetPropertiesDict(this Type t)
        {
            return t.GetProperties().GetPropertiesDict();
        }

        /// <summary>
        /// Removes the entries from the passed dictionary itself and returns that same instance.
        /// </summary>
        public static Dictionary<string, PropertyInfo> WithoutPagingBase(this Dictionary<string, PropertyInfo> props)
        {
            props.Remove("counter");
            props.Remove("rn");
            return props;
        }
        /// <summary>
        /// Keys ignore case and the first property seen under a name wins, so of Id and ID only the
        /// one GetProperties lists first is kept.
        /// </summary>
        public static Dictionary<string, PropertyInfo> GetPropertiesDict(this IEnumerable<PropertyInfo> props)
        {
            var dict = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in props)
            {
                if (!dict.ContainsKey(p.Name))
                    dict.Add(p.Name, p);
            }
            return dict;
        }
        /// <summary>
        /// Nullable types are unwrapped first, so int? counts as numeric. Type.GetTypeCode reports
        /// an enum by its underlying type, so enums count as numeric too; char does not.
        /// </summary>
        public static bool IsNumeric(this Type t)
        {
            var u = Nullable.GetUnderlyingType(t);
            if(u != null)
                return IsNumeric(u);
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Byte:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.SByte:
                case TypeCode.Single:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
                default:
                    return false;
            }
        }
        public static bool IsFloat(this Type t)
        {
            var u = Nullable.GetUnderlyingType(t);
            if (u != null)
                return IsFloat(u);
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }
        public static string GetVersion(this Assembly assembly)
        {
            // Single throws when the assembly has no file version attribute.
            var attribute = (AssemblyFileVersionAttribute) assembly
                .GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true)
                .Single();
            return attribute.Version;
        }
        public static T CreateShallowClone<T>(this T source) where T : new()
        {
            return source.CreateShallowClone(null);
        }
        /// <summary>
        /// Copies each public writable property of T, so reference-typed values are shared with the
        /// source; cloneAction runs after the copy and can adjust the new object.
        /// </summary>
        public static T CreateShallowClone<T>(this T source, Action<T> cloneAction) where T : new()
        {
            var target = new T();

            typeof(T)
                .GetProperties()
                .Where(p => p.CanWrite)
                .ForEach(p => p.SetValue(target, p.GetValue(source)));
            cloneAction?.Invoke(target);

            return target;
        }

        /// <summary>
        /// Properties are taken from T, not from the runtime type, so properties that only a
        /// derived type declares are not copied.
        /// </summary>
        public static T CopyTo<T>(this T source, T target)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            typeof (T)
                .GetProperties()
                .Where(p => p.CanWrite)
                .ForEach(p => p.SetValue(target, p.GetValue(source)));
            return target;
        }

        public static T CreateDeepClone<T>(this T source) where T : new()
        {
            if (source == null) return default(T);

            // With T as object, which is how the recursion below calls this method, the runtime
            // type drives both construction and the property list.
            var sourceType = typeof(T) == typeof(object) ? source.GetType() : typeof(T);
            var target = typeof(T) == typeof(object) ? (T)Activator.CreateInstance(sourceType) : new T();

            bool TryCloneValue(PropertyInfo prop, object value)
            {
                try
                {
                    prop.SetValue(target, value.CreateDeepClone());
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            foreach (var p in sourceType.GetProperties())
            {
                var value = p.GetValue(source);
                // Value types, strings, and types without a parameterless constructor are assigned
                // as they are; read-only properties are skipped. The same happens when recursive
                // cloning throws, so such values stay shared.
                if (!p.PropertyType.IsClass
                    || !p.CanWrite
                    || p.PropertyType == typeof(string)
                    || p.PropertyType.GetConstructor(Type.EmptyTypes) == null
                    || !TryCloneValue(p, value))
                {
                    // A read-only property cannot be assigned, so it is left as the constructor set it.
                    if (p.CanWrite)
                        p.SetValue(target, value);
                }
            }
            return target;
        }
        public static string[] ExcludeProperties<T>(this Type type)
        {
            return type.ExcludeProperties(typeof(T).GetExactPropertyNames());
        }
        public static string[] ExcludeProperties(this Type type, params string[] exclude)
        {
            return type.GetExactPropertyNames().NotIn(exclude).ToArray();
        }

        #region ZIP
        public static bool ExtractTo(this System.IO.Stream stream, System.IO.DirectoryInfo folder)
        {
            try
            {
                // The archive owns and disposes the stream. Any failure, including a file that
                // already exists in the folder, is reported only as false, and files extracted
                // before it stay in place.
                using (var archive = new ZipArchive(stream))
                    archive.ExtractToDirectory(folder.FullName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
        #region REFLECTION
        public static async Task<object> InvokeAsync(this MethodInfo @this, object obj, params object[] parameters)
        {
            // The result must be an awaitable object, such as a Task; a void method would fail on
            // await. For a non-generic Task, there is no value and null is returned.
            dynamic awaitable = @this.Invoke(obj, parameters);
            await awaitable;
            if (@this.ReturnType == typeof(Task))
                return null;
            // For a Task<T>, the await has already completed it, so GetResult returns its value
            // without blocking.
            return awaitable.GetAwaiter().GetResult();
        }
        #endregion
        #region EXCEPIONS
        /// <summary>
        /// Any exception is swallowed and onError is returned, which is the default of T unless
        /// given.
        /// </summary>
        public static T SuppressException<T>(Func<T> action, T onError = default, [CallerMemberName]string callerName = "")
        {
            try
            {
                return action.Invoke();
            }
            catch (Exception)
            {
                return onError;
            }
        }

        public static void SuppressException(Action action, [CallerMemberName]string callerName = "")
        {
            try
            {
                action.Invoke();
            }
            catch (Exception)
            {
            }
        }

        public static T ComServerAwaiter<T>(Func<T> func)
        {
            bool TryFunc(int attemptsLeft, out T result)
            {
                result = default(T);
                try
                {
                    result = func.Invoke();
                    return true;
                }
                catch (COMException cex)
                {
                    return cex.ProcessCEX(attemptsLeft);
                }
                catch (ArgumentException aex)
                {
                    return aex.ProcessCEX(attemptsLeft);
                }
            }
            var attempts = RetryCount;
            T value;
            // attempts runs from 10 down to 0, so the call is tried up to 11 times with a 10 ms
            // blocking wait after each busy failure; at the eleventh busy failure ProcessCEX
            // throws. Other exception types propagate at once.
            while (!TryFunc(attempts--, out value))
                Task.Delay(WaitDelay).Wait();
            return value;
        }

        public static void ComServerAwaiter(Action action)
        {
            bool TryAction(int attemptsLeft)
            {
                try
                {
                    action.Invoke();
                    return true;
                }
                catch (COMException cex)
                {
                    return cex.ProcessCEX(attemptsLeft);
                }
                catch (ArgumentException aex)
                {
                    return aex.ProcessCEX(attemptsLeft);
                }
            }

            var attempts = RetryCount;
            while (!TryAction(attempts--))
                Task.Delay(WaitDelay).Wait();
        }

        /// <summary>
        /// Returns false to ask for another attempt only when the message chain names a busy COM
        /// server or the missing Excel class. On the last attempt it throws a general Exception
        /// stating the total wait, and any other exception is rethrown.
        /// </summary>
        private static bool ProcessCEX(this Exception cex, int attemptsLeft)
        {
            if (cex.ContainsText("RPC_E_SERVERCALL_RETRYLATER", "Class not exists: NetOffice.ExcelApi"))
            {
                if (attemptsLeft == 0)
                {
                    throw new Exception($"Не удалось дождаться ответа от COM-сервера Excel за {RetryCount * WaitDelay} мс");
                }
                return false;
            }
            throw cex;
        }

        /// <summary>
        /// Matches case-sensitively against the message of the exception and, recursively, of every
        /// inner exception.
        /// </summary>
        public static bool ContainsText(this Exception ex, params string[] text)
        {
            return text.Any(v => ex.Message.Contains(v)) || (ex.InnerException != null && ex.InnerException.ContainsText(text));
        }
        #endregion
        #region OTHER

        /// <summary>
        /// The setter changes only the shallow clone, so the properties of request stay as they
        /// were; objects those properties point to are shared.
        /// </summary>
        public static T With<T>(this T request, Action<T> setter) where T : new()
        {
            var clone = request.CreateShallowClone();
            setter(clone);
            return clone;
        }

        const int MaxNumComRetries = 8;

        /// <summary>
        /// Calls func up to MaxNumComRetries = 8 times, catching every exception; the eighth
        /// failure is rethrown, and delayMs is slept between attempts only when it is positive.
        /// </summary>
        public static void MultipleRetry(Action func, int delayMs = 0)
        {
            for (int i = 0; i < MaxNumComRetries; i++)
            {
                try
                {
                    func();
                    break;
                }
                catch
                {
                    if (i == MaxNumComRetries - 1) throw;
                    if (delayMs > 0)
                        System.Threading.Thread.Sleep(delayMs);
                }
            }
        }

        /// <summary>
        /// Attribute.GetCustomAttribute also searches inherited attributes and throws
        /// AmbiguousMatchException when more than one T is applied.
        /// </summary>
        public static bool HasAttribute<T>(this MemberInfo member) where T : Attribute
        {
            return Attribute.GetCustomAttribute(member, typeof(T)) != null;
        }

        /// <summary>
        /// A null or empty message drops the prefix, since concatenating null adds nothing; the
        /// stack trace comes from GetStackTrace.
        /// </summary>
        public static string GetExceptionMsgFull(this Exception ex, string message = null)
            => (message.Is() ? message + ".\n" : null) + ex.FullMessage() + "\nСтек вызовов: " + ex.GetStackTrace();

        /// <summary>
        /// Recurses to the innermost exception and returns its stack trace. The null-conditional
        /// chain yields null past the innermost exception, and a null trace there falls back to the
        /// next outer one.
        /// </summary>
        private static string GetStackTrace(this Exception ex)
            => ex?.InnerException.GetStackTrace() ?? ex?.StackTrace;

        #endregion
    }

    // ReSharper restore InconsistentNaming

}
