/*
 * Holds the auction command settings: a from/to date range, selected fields, command types and
 * header options. It derives from BaseSettings directly rather than from BaseUniversalSettings, so
 * it declares the header and field members itself and has no FirstCellAddress or NewSheet members.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки аукционов
    /// </summary>
    public class AuctionSettings : BaseSettings, IDateFromToRef, ICommandSettings, IFullHeader, IFieldsSettings, IDefaultHeaderSettings
    {
        #region IDateFromToRef
        [Description("Начальная дата")]
        public ValueAddress<DateTime?> DateFromValueAddress { get; set; } = new ValueAddress<DateTime?>();

        [Description("Конечная дата")]
        public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();
        #endregion
        #region IFieldsSettings
        public string[] SelectedFields { get; set; }
        #endregion
        #region ICommandsSettings
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
        #endregion
        #region IHeaderSettings
        public bool? WithTooltips { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
        #endregion
        #region IFieldsSettings
        /// <summary>
        /// An address string kept alongside the explicit SelectedFields array, declared in a second
        /// IFieldsSettings region.
        /// </summary>
        public string SelectedFieldsAddress { get; set; }
        #endregion
    }
}
