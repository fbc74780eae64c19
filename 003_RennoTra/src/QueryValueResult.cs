using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    /// <summary>
    /// Результат вызова диалогового окна
    /// </summary>
    [Description("Результат вызова диалогового окна")]
    [ComVisible(true)]
    [Guid("28812CB5-17BB-4916-BD88-71F0E2B6D810")]
    [ClassInterface(ClassInterfaceType.None)]
    public class QueryValueResult : IQueryValueResult
    {
        #region Implementation of IQueryValueResult
        /// <summary>Результат вызова окна</summary>
        [Description("Результат показа окна")]
        public int DialogResult { get; set; }

        /// <summary>Значение, введённое пользователем</summary>
        [Description("Значение, введённое пользователем")]
        public object Value { get; set; }
        #endregion
    }
}
