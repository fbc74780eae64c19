/*
 * Holds the settings of the archive trading command: instrument, trading site, candle step,
 * official-results flag, row limit, sort field and direction, plus a from/to date range. Each
 * editable value is wrapped in a ValueAddress whose initializer sets its default: a one-day step,
 * sort field "TIME" and descending order. Attributes give each property a description, a
 * validator, an initializer type or a control type for building the settings form. The two Action
 * properties are marked JsonIgnore, so they are neither saved to nor read from the JSON.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды "ЭФИР.Архивные торги"
    /// </summary>
    public class ArchiveHistorySettings : BaseUniversalSettings, IDateFromToRef, ICommandSettings, ITradingInstrSettings
    {
        /// <summary>
        /// Сведения о площадках и рынках (из БД MOEX)
        /// </summary>
        [JsonIgnore]
        [Description("Площадки, рынки и режимы торгов")]
        public Action MoexBoards { get; set; }

       /// <summary>
       /// Like MoexBoards this is an action, not a value; it has no initializer and JsonIgnore
       /// keeps it out of deserialization, so on a loaded object it stays null until it is
       /// assigned.
       /// </summary>
       [JsonIgnore]
        [Description("Торговые площадки")]
        public Action ExchangeTree { get; set; }

        /// <summary>
        /// Инструмент
        /// </summary>
        [Description("Инструмент")]
        [ControlValidator(typeof(ITradingInstrSettingValidator))]
        [Required]
        public ValueAddress<TypedId> Instrument { get; set; } = new ValueAddress<TypedId>();

        /// <summary>
        /// Выбранная торговая площадка
        /// </summary>
        [Description("Торговая площадка")]
        [ControlValidator(typeof(IBoardsSettingValidator))]
        public ValueAddress<string> TradeSite { get; set; } = new ValueAddress<string>();

        /// <summary>
        /// Размерность свечей
        /// </summary>
        [Description("Шаг")]
        public ValueAddress<HistoryStep> Step { get; set; } = new ValueAddress<HistoryStep>(HistoryStep.Step_1D);

        /// <summary>
        /// Официальный режим
        /// </summary>
        [Description("Официальные итоги")]
        public ValueAddress<bool> Official { get; set; } = new ValueAddress<bool>();

        /// <summary>
        /// Число строк
        /// </summary>
        [Description("Макcимальное возвращаемое кол-во записей")]
        [ControlValidator(typeof(IPositiveNumberValidator))]
        public ValueAddress<int?> RowsCount { get; set; } = new ValueAddress<int?>();

        /// <summary>
        /// Поле сортировки
        /// </summary>
        [Description("Поле сортировки")]
        [ControlType(ControlType.ComboRef)]
        [ControlInitializer(typeof(IArchiveHistorySettingsSortFieldInitializer))]
        public ValueAddress<string> SortField { get; set; } = new ValueAddress<string>("TIME");

        /// <summary>
        /// Направление сортировки
        /// </summary>
        [Description("Направление сортировки")]
        public ValueAddress<SortDirection> SortDirection { get; set; } = new ValueAddress<SortDirection>(RennoTra.Models.SortDirection.Descending);


        #region IDateFromToRef
        /// <summary>
        /// Start of the date range that IDateFromToRef requires; it begins as an empty ValueAddress
        /// and, unlike the properties above, has no Description attribute.
        /// </summary>
        public ValueAddress<DateTime?> DateFromValueAddress { get; set; } = new ValueAddress<DateTime?>();

        /// <summary>
        /// End of the same date range, initialized the same way.
        /// </summary>
        public ValueAddress<DateTime?> DateToValueAddress { get; set; } = new ValueAddress<DateTime?>();
        #endregion
    }
}
