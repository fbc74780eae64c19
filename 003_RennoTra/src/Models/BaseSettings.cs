using System;
using Newtonsoft.Json;

namespace RennoTra.Models
{
    /// <summary>
    /// Базовый класс для настроек
    /// </summary>
    public class BaseSettings : ICommandSettings
    {
        /// <summary>
        /// Версия (Должно соответствовать версии сборки)
        /// </summary>
        public string Version { get; set; }
    }

    /// <summary>
    /// Базовый класс для настроек с заголовком, фильтром по дате и полями
    /// </summary>
    public abstract class BaseUniversalSettings : BaseSettings, IFullHeader, IFieldsSettings, ICommandSettings, IDefaultHeaderSettings, IOutput
    {
        #region IFieldsSettings
        /// <summary>
        /// Field selection may be given either as this list or by the cell address in
        /// SelectedFieldsAddress.
        /// </summary>
        public string[] SelectedFields { get; set; }
        #endregion
        #region ICommandsSettings
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
        #endregion
        #region IFieldsSettings
        public string SelectedFieldsAddress { get; set; }
        #endregion
        #region IHeaderSettings
        public bool? WithTooltips { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
        #endregion
        #region IOutput
        /// <summary>
        /// Адрес первой ячейки
        /// </summary>
        public string FirstCellAddress { get; set; }
        /// <summary>
        /// Null leaves the choice of sheet to the caller's default.
        /// </summary>
        public bool? NewSheet { get; set; }
        #endregion
    }
}
