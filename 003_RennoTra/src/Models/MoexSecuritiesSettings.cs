/*
 * Settings for filtered listings and reference trees. The abstract FilterSettings adds filter
 * items and output placement to the column settings. Its CacheType is fixed to All and cannot be
 * assigned. Subclasses add board codes, category addresses or classifier addresses, or nothing.
 * The empty classes differ only by type, which is what picks the command they configure.
 */
using RennoTra.Caches;

namespace RennoTra.Models
{
    public abstract class FilterSettings : GenericColumnSettings, 
    IFilterSettings,
    IOutput
    {
        [System.ComponentModel.Description("Фильтр по параметрам")] 
        public FilterItem[] FilterItems { get; set; }

        public string FirstCellAddress { get; set; }
        public bool? NewSheet { get; set; }
        /// <summary>
        /// Expression-bodied and getter-only, so serialization cannot change it, and every
        /// FilterSettings subclass reports All.
        /// </summary>
        public CacheType CacheType => CacheType.All;
    }

    public class MoexSecuritiesSettings : FilterSettings, IBoardsTreeSettings
    {
        [System.ComponentModel.Description("Идентификаторы площадок")] 
        public GenericAddressSettings Boards { get; set; } = new GenericAddressSettings();
    }

    public class CategoriesSettings : FilterSettings, ICategoriesSettings
    {
        /// <summary>
        /// Defaults to an empty ValueAddress so that callers can read Value and Address before
        /// anything is loaded.
        /// </summary>
        public ValueAddress<string[]> CategoriesValueAddress { get; set; } = new ValueAddress<string[]>();
    }

    public class ClassificationSettings : CategoriesSettings, IClassificationSettings
    {
        /// <summary>
        /// ClassificationSettings keeps the categories address inherited from CategoriesSettings
        /// and adds a classifiers address. CompaniesSettings and ReferenceParamsSettings therefore
        /// carry both.
        /// </summary>
        public ValueAddress<string[]> ClassificatorsValueAddress { get; set; } = new ValueAddress<string[]>();
    }

    public class ReferenceParamsSettings : ClassificationSettings
    {
    }

    public class CompaniesSettings : ClassificationSettings
    {
    }

    public class MoexOptionsSettings : FilterSettings
    {
    }

    public class MoexFuturesSettings : FilterSettings
    {
    }

    public class MoexBoardsSettings : GenericColumnSettings
    {
    }

    public class OrgRolesQualifierSettings : GenericColumnSettings
    {
    }

    public class RatingQualifierSettings : GenericColumnSettings
    {
    }

    public class ExchangeTreeSettings : GenericColumnSettings
    {
    }

    public class DfaInstrumentsSettings : CategoriesSettings
    {
        
    }
}
