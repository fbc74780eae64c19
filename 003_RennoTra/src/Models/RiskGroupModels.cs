using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using ErrorBehaviors = System.Collections.Generic.Dictionary<string, string[]>;
using ReqParams = System.Collections.Generic.Dictionary<string, string[]>;

namespace RennoTra.Models
{
    /// <summary>
    /// Представляет значения входных параметров
    /// </summary>
    public class RiskGroupParamValue
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public TypedId Id;

        /// <summary>
        /// Идентификатор Инструмента
        /// </summary>
        [Description("Идентификатор инструмента в БД Интерфакс")]
        public long FintoolId { get; set; }

        /// <summary>
        /// Входной параметр
        /// </summary>
        [Description("Имя риск-параметра")]
        public string Name { get; set; }

        /// <summary>
        /// Значение входного параметра
        /// </summary>
        [Description("Значение риск-параметра")]
        public object Value { get; set; }

        /// <summary>
        /// Ошибка
        /// </summary>
        [Description("Описание ошибки")]
        public string Error { get; set; }
    }
    
    /// <summary>
    /// Представляет значения входных параметров и ошибок
    /// </summary>
    public class RiskGroupParamValueEx : RiskGroupParamValue, IRequestedCode
    {
        #region IRequestedCode
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        /// <summary>
        /// Type of the instrument that the requested code resolved to.
        /// </summary>
        public string FintoolType { get; set; }

        /// <summary>
        /// The secondary id is the instrument's FintoolId, 0 when unset.
        /// </summary>
        public long GetSecondaryId()
        {
            return FintoolId;
        }
        #endregion
    }
}
