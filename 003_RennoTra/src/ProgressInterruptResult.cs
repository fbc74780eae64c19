using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    /// <summary>
    /// Результат вызова прогресс-диалога
    /// </summary>
    [Description("Результат вызова прогресс-диалога")]
    [ComVisible(true)]
    [Guid("6D052FDA-BFDF-4925-88E7-2C9E09B05A17")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ProgressInterruptResult : IProgressInterruptResult
    {
        #region Implementation of IProgressInterruptResult
        /// <summary>Результат показа окна</summary>
        [Description("Результат показа окна")]
        public int DialogResult { get; set; }

        /// <summary>Состояние флага 'Больше не показывать'</summary>
        [Description("Состояние флага 'Больше не показывать'")]
        public bool DontAskAnymore { get; set; }
        #endregion
    }
}
