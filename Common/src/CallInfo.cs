using RennoTra.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelDna.Integration;
using RennoTra.Operations;
using RennoTra.SystemEx;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// Describes one worksheet-function call: its arguments, parse state, error state and follow-up
    /// operations. HasInitError starts true and only PrepareCall clears it once the argument count
    /// checks out.
    /// </summary>
    public class CallInfo : IErrorMessage
    {
        #region internal 

        /// <summary>
        /// Аргумент
        /// </summary>
        public class Argument
        {
            /// <summary>
            /// Внутреннее имя
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Внешнее имя, данное аргументу в ручную, чтоб предоставить читабельное описание, при печати ошибок, например
            /// </summary>
            public string HelpName { get; set; }

            /// <summary>
            /// Признак того, что аргумент опциональный
            /// </summary>
            public bool IsOptional { get; set; }

            /// <summary>
            /// Оставить пустые строки, вместо приведения к <see cref="null"/>
            /// </summary>
            public bool KeepEmptyStrings { get; set; }

            /// <summary>
            /// Значение, переданное на вход при вызове
            /// </summary>
            public object CallValue { get; set; }

            /// <summary>
            /// Копия описания аргумента с новым значением, переданным при вызове
            /// </summary>
            /// <param name="callValue"></param>

            internal Argument Clone(object callValue)
            {
                // The copy shares the AcceptableValues array with the cached description, and
                // ParsedValue is not copied, so every clone starts unparsed.
                return new Argument()
                {
                    Name = this.Name,
                    HelpName = this.HelpName,
                    IsOptional = this.IsOptional,
                    KeepEmptyStrings = this.KeepEmptyStrings,
                    DefaultValue = this.DefaultValue,
                    AcceptableType = this.AcceptableType,
                    AcceptableValues = this.AcceptableValues,
                    CallValue = callValue,
                };
            }

            /// <summary>
            /// Распрарсенное значение аргумента
            /// </summary>
            public object ParsedValue { get; set; }

            /// <summary>
            /// Значение по умолчанию (например, задано аттрибутом <see cref="DefaultValueAttribute"/>)
            /// </summary>
            public object DefaultValue { get; set; }

            /// <summary>
            /// Набор допустимых значений 
            /// </summary>
            public object[] AcceptableValues { get; set; }

            /// <summary>
            /// Тип данных аргумента
            /// </summary>
            public Type AcceptableType { get; set; }

            /// <summary>
            /// Текствое имя для логгирования
            /// </summary>
            public string LogName => HelpName ?? Name;
        }

        /// <summary>
        /// Информация о проведенном вызове
        /// </summary>
        /// <param name="logger"></param>
        public CallInfo(IAddInLogger logger)
        {
            this.Logger = logger;
            // Assume a broken call until the argument count has been checked, so a CallInfo built
            // outside PrepareCall is never executed.
            this.HasInitError = true;
        }
        #endregion

        #region parent instances
        /// <summary>
        /// Логгер
        /// </summary>
        public IAddInLogger Logger { get; }
        #endregion

        /// <summary>
        /// Итоговая ячейка вызова
        /// </summary>
        public string Address { get; set; }
        #region error handling

        /// <summary>
        /// Значение ошибки
        /// </summary>
        public object Error { get; set; }

        /// <summary>
        /// Сообщение об ошибке
        /// </summary>
        public string ErrorMsg { get; set; }

        /// <summary>
        /// Признак того, что вызов сломался до <see cref="Parsed"/>
        /// </summary>
        public bool HasInitError { get; set; }

        /// <summary>
        /// Присвоить ошибку
        /// </summary>
        /// <param name="message"></param>
        public void SetError(string message)
        {
            // Either a non-null Error or a non-empty ErrorMsg makes HasError true, so a message
            // alone is enough to stop execution.
            this.ErrorMsg = message;
            this.Error = ExcelError.ExcelErrorValue;
        }

        /// <summary>
        /// Признак наличия ошибки
        /// </summary>
        public bool HasError => Error != null || !this.ErrorMsg.IsNone();

        #endregion

        #region Execution Call
        /// <summary>
        /// Вызванная функция
        /// </summary>
        public string CallFunction { get; set; }

        /// <summary>
        /// ВЫзов отпаршен и готов к выполнению
        /// </summary>
        public bool Parsed { get; set; }

        /// <summary>
        /// Ячейка, из которой вызывали
        /// </summary>
        public ExcelReference Caller { get; set; }

        /// <summary>
        /// Объект, дернувший вызов
        /// </summary>
        public object CallerObject { get; set; }

        /// <summary>
        /// Операции, которые надо выполнить после вызова
        /// </summary>
        public IEnumerable<IExcelOperation> Operations => _operations; 
        /// <summary>
        /// Follow-up operations run in the order they were added; nothing here removes or
        /// deduplicates them.
        /// </summary>
        private readonly List<IExcelOperation> _operations = new List<IExcelOperation>();

        /// <summary>
        /// Аргументы вызова
        /// </summary>
        public Dictionary<string, Argument> Arguments { get; internal set; } = new Dictionary<string, Argument>();

        /// <summary>
        /// Поставщик полей
        /// </summary>
        public IBaseFieldsProvider FieldsProvider { get; set; }

         /// <summary>
        /// Отлавливать исключения при выполнении вызова
        /// </summary>
        public bool CatchErrors { get; set; } = true;

        /// <summary>
        /// Значения аргументов, переданные при вызове
        /// </summary>
        public object[] CallValues => this.Arguments?.Select(a => a.Value.CallValue).ToArray() ?? new object[0];
       
        /// <summary>
        /// Распарсенные значения аргументов
        /// </summary>
        public object[] ParsedValues => !Parsed 
            ? new object[0] 
            : this.Arguments?.Select(a => a.Value.ParsedValue).ToArray();

        /// <summary>
        /// Добавить операцию, которую надо выполнить после вызова
        /// </summary>
        /// <param name="operation"></param>
        public void AddOperation(IExcelOperation operation)
        {
            _operations.Add(operation);
        }
        #endregion

        #region Arguments

        /// <summary>
        /// Получить "сырое" значение аргумента
        /// </summary>
        /// <param name="argName"></param>
        /// <returns></returns>
        public object ArgRawValue(string argName)
        {
            var arg = this.GetArgument(argName);
            return arg?.CallValue;
        }

        /// <summary>
        /// Значение входного параметра по имени
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="argName"></param>
        public T ArgValue<T>(string argName)
        {
            // When the name is unknown, arg is null; the parsed branch then hands null to
            // IsMissing, and the unparsed branch falls back to default(T).
            var arg = this.GetArgument(argName);
            // After parsing, the parsed value is returned as is, and a missing marker becomes
            // default(T). A value of another type throws InvalidCastException on the cast.
            if (Parsed)
            {
                var result = arg?.ParsedValue;
                return BaseParamsParser.IsMissing(result) ? default : (T)result;
            }
           // Before parsing, the raw value is parsed on the spot. If that fails, the declared
           // default is used, and if there is none, default(T).
           return BaseParamsParser.TryParse(arg?.CallValue, out T value)
                   ? value
                   : arg?.DefaultValue != null ? (T)arg.DefaultValue : default;
        }

        /// <summary>
        /// Получить аргумент вызванной фунции по имени
        /// </summary>
        /// <param name="argName">имя аргумента</param>
        /// <returns></returns>
        public Argument GetArgument(string argName)
            => this.Arguments.TryGetValue(argName, out Argument arg) ? arg : null;

        /// <summary>
        /// Добавить аргрумент
        /// </summary>
        /// <param name="name">Имя аргумента, как он зовется внутри функции</param>
        /// <param name="value">Значение аргумента</param>
        /// <param name="type">Тип аргумента, если его не угадать по значению самого аргумента</param>
        public void AddArgument(string name, object value, Type type = null)
        {
            // Dictionary.Add throws on a duplicate name; SetArgument avoids that by updating an
            // existing entry. When the value is null, the type comes from the type parameter.
            Arguments.Add(name, new Argument()
            {
                Name = name,
                HelpName = name,
                CallValue = value,
                AcceptableType = value?.GetType() ?? type
            });
        }

        /// <summary>
        /// Добавить аргумент, который уже распарсен
        /// </summary>
        /// <param name="param"></param>
        /// <param name="value"></param>
        public void AddParsedArgument(ParameterInfo param, Object value)
        {
            // The argument is stored as already parsed, so CallValue and ParsedValue hold the same
            // object. A duplicate parameter name throws.
            Arguments.Add(param.Name, new Argument()
            {
                Name = param.Name,
                HelpName = param.Name,
                CallValue = value,
                AcceptableType = param.ParameterType,
                ParsedValue = value,
                IsOptional = param.HasDefaultValue || (param.Attributes & ParameterAttributes.Optional) == ParameterAttributes.Optional ||
                        (param.Attributes & ParameterAttributes.HasDefault) == ParameterAttributes.HasDefault,
                KeepEmptyStrings = false,
                DefaultValue = param.DefaultValue
            });
        }

        /// <summary>
        /// Задать значение для не распарсенного реального входного параметра
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void SetArgument(string name, object value)
        {
            // The parsed value is replaced too, so ArgValue reads the new value after parsing as well;
            // the metadata keeps its earlier state.
            if (Arguments.ContainsKey(name))
            {
                Arguments[name].CallValue = value;
                Arguments[name].ParsedValue = value;
                return;
            }
            this.AddArgument(name, value);
        }

        #endregion
    }
}
