/*
 * Holds instrument, output placement and header options for the fintool conversion command. Every
 * property starts at null.
 */
using System;

namespace RennoTra.Models
{
    public class FintoolConvertationSettings : GenericAddressSettings, IInstrumentsAddress, IOnSheetSettings, IOutput,
        IFullHeader
    {
        public bool? NewSheet { get; set; }
        public string FirstCellAddress { get; set; }
        public string[] SelectedFields { get; set; }
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set;}
        public bool? WithTooltips { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public string SelectedFieldsAddress { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }
    }
}
