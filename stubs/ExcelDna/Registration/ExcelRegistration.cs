// Stand-in for ExcelDna.Registration: the registrations of worksheet functions and commands.
// Registering puts them in a table (ExcelRegistration.Functions / Commands, by name) that the host
// program reads and calls, and lets the in-memory Excel calculate formulas that call them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ExcelDna.Integration;

namespace ExcelDna.Registration
{
    public class ExcelParameterRegistration
    {
        public ExcelParameterRegistration(ExcelArgumentAttribute argumentAttribute)
        {
            ArgumentAttribute = argumentAttribute ?? new ExcelArgumentAttribute();
        }

        public ExcelParameterRegistration(ParameterInfo parameterInfo)
            : this(parameterInfo.GetCustomAttribute<ExcelArgumentAttribute>(true) ?? new ExcelArgumentAttribute { Name = parameterInfo.Name })
        {
            if (string.IsNullOrEmpty(ArgumentAttribute.Name)) ArgumentAttribute.Name = parameterInfo.Name;
            CustomAttributes = parameterInfo.GetCustomAttributes(true).OfType<Attribute>().ToList();
        }

        public ExcelArgumentAttribute ArgumentAttribute { get; set; }
        public List<Attribute> CustomAttributes { get; } = new List<Attribute>();
    }

    public class ExcelFunctionRegistration
    {
        private Delegate _compiled;

        public ExcelFunctionRegistration(LambdaExpression functionLambda, ExcelFunctionAttribute functionAttribute, IEnumerable<ExcelParameterRegistration> parameterRegistrations = null)
        {
            FunctionLambda = functionLambda ?? throw new ArgumentNullException(nameof(functionLambda));
            FunctionAttribute = functionAttribute ?? throw new ArgumentNullException(nameof(functionAttribute));
            ParameterRegistrations = parameterRegistrations?.ToList() ?? functionLambda.Parameters.Select(p => new ExcelParameterRegistration(new ExcelArgumentAttribute { Name = p.Name })).ToList();
            if (ParameterRegistrations.Count != functionLambda.Parameters.Count) throw new ArgumentException("One parameter registration is needed per parameter.");
        }

        /// <summary>Registers a public static method.</summary>
        public ExcelFunctionRegistration(MethodInfo methodInfo)
            : this(ExcelRegistration.Lambda(methodInfo), ExcelRegistration.Attribute<ExcelFunctionAttribute>(methodInfo), methodInfo.GetParameters().Select(p => new ExcelParameterRegistration(p)))
        {
        }

        public LambdaExpression FunctionLambda { get; set; }
        public ExcelFunctionAttribute FunctionAttribute { get; set; }
        public List<ExcelParameterRegistration> ParameterRegistrations { get; }

        /// <summary>
        /// Host side: calls the function as Excel would, from the caller cell (an ExcelReference, a
        /// NetOffice Range or null). Arguments left out arrive as ExcelMissing, the others are
        /// converted to the parameter types; an exception gives what the registered handler returns.
        /// </summary>
        public object Invoke(object caller, params object[] arguments)
        {
            var parameters = FunctionLambda.Parameters;
            var args = new object[parameters.Count];
            // A conversion that fails, such as an error value or non-numeric text passed to a
            // double parameter, throws out of Invoke, because it runs before the try. In Excel the
            // function is not called at all and the cell shows #VALUE!.
            for (var i = 0; i < args.Length; i++)
                args[i] = ExcelRegistration.Convert(i < arguments.Length ? arguments[i] : ExcelMissing.Value, parameters[i].Type);
            var saved = XlCall.Caller;
            XlCall.Caller = caller as ExcelReference ?? (caller is NetOffice.ExcelApi.Range r ? Host.Reference(r) : null);
            // Excel calls a function from its calculation, where no form's synchronization context is current.
            var context = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                return (_compiled ?? (_compiled = FunctionLambda.Compile())).DynamicInvoke(args);
            }
            catch (TargetInvocationException e)
            {
                return ExcelIntegration.ExceptionHandler != null ? ExcelIntegration.ExceptionHandler(e.InnerException) : ExcelError.ExcelErrorValue;
            }
            finally
            {
                XlCall.Caller = saved;
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            }
        }
    }

    public class ExcelCommandRegistration
    {
        private Delegate _compiled;

        public ExcelCommandRegistration(LambdaExpression commandLambda, ExcelCommandAttribute commandAttribute)
        {
            CommandLambda = commandLambda ?? throw new ArgumentNullException(nameof(commandLambda));
            CommandAttribute = commandAttribute ?? throw new ArgumentNullException(nameof(commandAttribute));
        }

        public LambdaExpression CommandLambda { get; set; }
        public ExcelCommandAttribute CommandAttribute { get; set; }

        /// <summary>Host side: runs the command (a macro).</summary>
        public void Invoke()
        {
            try
            {
                (_compiled ?? (_compiled = CommandLambda.Compile())).DynamicInvoke();
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }

    public static class ExcelRegistration
    {
        private static readonly Dictionary<string, ExcelFunctionRegistration> FunctionTable = new Dictionary<string, ExcelFunctionRegistration>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, ExcelCommandRegistration> CommandTable = new Dictionary<string, ExcelCommandRegistration>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The registered worksheet functions by name.</summary>
        public static IReadOnlyDictionary<string, ExcelFunctionRegistration> Functions => FunctionTable;

        /// <summary>The registered commands (macros) by name.</summary>
        public static IReadOnlyDictionary<string, ExcelCommandRegistration> Commands => CommandTable;

        /// <summary>The public static methods of the exported assemblies marked [ExcelFunction].</summary>
        public static IEnumerable<ExcelFunctionRegistration> GetExcelFunctions()
            => Exported<ExcelFunctionAttribute>().Select(m => new ExcelFunctionRegistration(m));

        /// <summary>The public static methods of the exported assemblies marked [ExcelCommand].</summary>
        public static IEnumerable<ExcelCommandRegistration> GetExcelCommands()
            => Exported<ExcelCommandAttribute>().Select(m => new ExcelCommandRegistration(Lambda(m), Attribute<ExcelCommandAttribute>(m)));

        /// <summary>
        /// Unlike Excel-DNA, which registers each function with Excel through its C API, this stub
        /// only stores it in a table keyed by name without regard to case, so a later registration
        /// of the same name replaces the earlier one.
        /// </summary>
        public static void RegisterFunctions(this IEnumerable<ExcelFunctionRegistration> registrations)
        {
            foreach (var r in registrations)
            {
                if (string.IsNullOrEmpty(r.FunctionAttribute.Name)) r.FunctionAttribute.Name = r.FunctionLambda.Name;
                FunctionTable[r.FunctionAttribute.Name] = r;
            }
            NetOffice.ExcelApi.Application.FormulaEvaluator = FormulaEngine.Evaluate;
        }

        /// <summary>
        /// Unlike Excel-DNA, which registers commands with Excel so that macros can run them, this
        /// stub only stores them in a table keyed by name without regard to case; a later command
        /// of the same name replaces the earlier one.
        /// </summary>
        public static void RegisterCommands(this IEnumerable<ExcelCommandRegistration> registrations)
        {
            foreach (var r in registrations)
            {
                if (string.IsNullOrEmpty(r.CommandAttribute.Name)) r.CommandAttribute.Name = r.CommandLambda.Name;
                CommandTable[r.CommandAttribute.Name] = r;
            }
        }

        private static IEnumerable<MethodInfo> Exported<T>() where T : Attribute
            => ExcelIntegration.GetExportedAssemblies()
                .SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .Where(m => m.GetCustomAttribute<T>(false) != null);

        internal static LambdaExpression Lambda(MethodInfo m)
        {
            var parameters = m.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToList();
            return Expression.Lambda(Expression.Call(m, parameters), m.Name, parameters);
        }

        /// <summary>The method's attribute, named after the method when it names nothing.</summary>
        internal static T Attribute<T>(MethodInfo m) where T : Attribute
        {
            var a = m.GetCustomAttribute<T>(false) ?? Activator.CreateInstance<T>();
            var name = typeof(T).GetField("Name");
            if (string.IsNullOrEmpty((string)name.GetValue(a))) name.SetValue(a, m.Name);
            return a;
        }

        /// <summary>Converts an argument as Excel-DNA does for the parameter's type.</summary>
        internal static object Convert(object value, Type type)
        {
            if (type == typeof(object)) return value;
            if (type.IsInstanceOfType(value)) return value;
            if (value is ExcelReference r) value = r.GetValue();
            if (value is ExcelMissing || value is ExcelEmpty) return type.IsValueType ? Activator.CreateInstance(type) : type == typeof(string) ? "" : null;
            if (value is object[,] a && type == typeof(object[])) return a.Cast<object>().ToArray();
            if (value is ExcelError) throw new InvalidCastException($"An error value cannot be passed as {type.Name}.");
            if (type == typeof(DateTime)) return value is double d ? DateTime.FromOADate(d) : System.Convert.ToDateTime(value, System.Globalization.CultureInfo.InvariantCulture);
            var target = Nullable.GetUnderlyingType(type) ?? type;
            return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
