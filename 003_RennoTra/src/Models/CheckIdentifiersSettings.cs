/*
 * Settings for identifier-check commands. The abstract base combines the object codes and their
 * sheet address, inherited from GenericAddressSettings, with output placement and header and field
 * choices. Each concrete class adds nothing but one marker interface: IInstrumentsAddress,
 * ICompaniesAddress or IIndexesAddress. That marker decides which SettingsValidator extension can
 * run on it (TryValidateInstruments, TryValidateCompanies or TryValidateIndexes), and so which
 * empty-selection message a user sees.
 */
using System;

namespace RennoTra.Models
{
    public abstract class BaseCheckIdentifiersSettings : GenericAddressSettings, 
        IOutput, IFullHeader, IFieldsSettings
    {
        public string[] SelectedFields { get; set; }
        public bool? WithTooltips { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public bool? NewSheet { get; set; }
        public string FirstCellAddress { get; set; }
        
        /// <summary>
        /// Holds two command types: the command the settings belong to and a dependent command, as
        /// a named tuple.
        /// </summary>
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
        public string SelectedFieldsAddress { get; set; }
    }

    public class CheckInstrumentsIdentitiesSettings : BaseCheckIdentifiersSettings, IInstrumentsAddress
    {
    }

    public class CheckCompaniesIdentitiesSettings : BaseCheckIdentifiersSettings, ICompaniesAddress
    {
    }

    public class CheckIndicatorsSettings : BaseCheckIdentifiersSettings, IIndexesAddress
    {
    }

    public class CheckMoexSecuritiesSettings : BaseCheckIdentifiersSettings, IIndexesAddress
    {
    }

    public class CheckRuPriceIdsSettings : BaseCheckIdentifiersSettings, IInstrumentsAddress
    {
    }

    public class CheckTradingInstrumentsSettings : BaseCheckIdentifiersSettings, IInstrumentsAddress
    {
    }

    public class CheckDfaIdentifiersSettings : BaseCheckIdentifiersSettings, IInstrumentsAddress
    {
    }
}
