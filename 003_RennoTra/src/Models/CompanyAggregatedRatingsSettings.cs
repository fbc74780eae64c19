/*
 * Holds the parameters for aggregating company credit ratings as of one date. These cover the
 * companies and the list of ratings to use, and how ratings from several agencies are combined:
 * foreign agency use, aggregation method, priority agency, the at-least-two-agencies rule, ageing
 * in months, freezing type and scale ratio. The combining parameters are ValueAddress wrappers
 * created in their initializers, so a new instance already holds UsingTypePriority.Best,
 * MinMaxAggregationMethod.Max and a ScaleRatioId of 3. The other wrappers are created empty.
 */
using System;
using System.ComponentModel;
using Efir.DataHub.Models.Models.Affiliates;
using Efir.DataHub.Models.Requests.V2.Rating;
using RennoTra.Models.Ratings;

namespace RennoTra.Models
{
    /// <summary>
    /// Ratings is a separate GenericAddressSettings instance, so the rating list keeps its own
    /// codes apart from the company codes this class inherits.
    /// </summary>
    public class CompanyAggregatedRatingsSettings : GenericAddressSettings, ICompaniesAddress, IObjectsAddressSettings,
        IDefaultHeaderSettings, IFullHeader, IOutput, IRatingSettings
    {
        /// <summary>
        /// Дата
        /// </summary>
        [Description("Дата")]
        public ValueAddress<DateTime?> DateValueAddress { get; set; } = new ValueAddress<DateTime?>();
        /// <summary>
        /// Like the other plain reference properties here, it has no initializer and is null on a
        /// new instance.
        /// </summary>
        public string[] SelectedFields { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public bool? WithTooltips { get; set; }
        /// <summary>
        /// Tuple of a command type and a dependent command type. Both elements are null until
        /// assigned.
        /// </summary>
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }

        /// <summary>
        /// Список рейтингов
        /// </summary>
        public GenericAddressSettings Ratings { get; set; } = new GenericAddressSettings();

        /// <summary>
        /// Учет иностранных КРА
        /// </summary>
        [Description("Учет иностранных КРА")]
        public ValueAddress<UsingTypePriority?> UsingType { get; set; } = new ValueAddress<UsingTypePriority?>(UsingTypePriority.Best);

        /// <summary>
        /// Метод агрегации
        /// </summary>        
        [Description("Метод агрегации")]
        public ValueAddress<MinMaxAggregationMethod?> AggType { get; set; } = new ValueAddress<MinMaxAggregationMethod?>(MinMaxAggregationMethod.Max);

        /// <summary>
        /// Приоритетное рейтинговое агентство
        /// </summary>
        [Description("Приоритетное рейтинговое агентство")]
        public ValueAddress<AgencyCode?> PriorityAgency { get; set; } = new ValueAddress<AgencyCode?>();

        /// <summary>
        /// Оценка хотя бы от 2-х КРА
        /// </summary>
        [Description("Оценка хотя бы от 2-х КРА")]
        public ValueAddress<bool> AtLeast2RA { get; set; } = new ValueAddress<bool>();

        /// <summary>
        /// Устаревание, мес.
        /// </summary>        
        [Description("Устаревание, мес.")]
        public ValueAddress<int?> DepthInMonths { get; set; } = new ValueAddress<int?>();

        /// <summary>
        /// Тип заморозки
        /// </summary>
        [Description("Тип заморозки")]
        public ValueAddress<FreezingType?> FreezingType { get; set; } = new ValueAddress<FreezingType?>();

        /// <summary>
        /// Соотношение шкал
        /// </summary>
        [Description("Соотношение шкал")]
        public ValueAddress<int?> ScaleRatioId { get; set; } = new ValueAddress<int?>(3);

        #region bl only

        /// <summary>
        /// Set to 1 when the object is constructed. It is a plain nullable value, not a
        /// ValueAddress, so it has no address form.
        /// </summary>
        public long? AggregationListId { get; set; } = 1;

        #endregion

        /// <summary>
        /// Address counterpart of SelectedFields. Both can be null at the same time.
        /// </summary>
        public string SelectedFieldsAddress { get; set; }
        public string FirstCellAddress { get; set; }
        /// <summary>
        /// Nullable, so null, the initial state, stays distinct from an explicit false.
        /// </summary>
        public bool? NewSheet { get; set; }
    }
}
