/*
 * Holds the instrument, header and output options for emission documents, with an IsDfa switch and
 * two Action properties that are never serialized to JSON.
 */
using Newtonsoft.Json;
using System;

namespace RennoTra.Models
{
    public class EmissionDocsSettings :
        GenericAddressSettings, IInstrumentsAddress, IFullHeader, IOnSheetSettings, IOutput
    {
        public string[] SelectedFields { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public string FirstCellAddress { get; set; }
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set;}
        public string SelectedFieldsAddress { get; set; }
        public bool? NewSheet { get; set; }
        public bool? WithTooltips { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
        /// <summary>
        /// A plain bool, so it starts false.
        /// </summary>
        public bool IsDfa { get; set; }

        #region backward compatibility
        /// <summary>
        /// JsonIgnore stops Newtonsoft from reading or writing this delegate. It stays null unless
        /// code assigns it.
        /// </summary>
        [JsonIgnore]
        public Action EmissionDocsFieldsCmd { get; set; }

        [JsonIgnore]
        public Action DfaEmissionDocsFieldsCmd { get; set; }
        #endregion
    }
}
