/*
 * Holds instrument output and header options for covenant info, plus an EditMode flag that changes
 * only through SetEditMode.
 */
using System;

namespace RennoTra.Models
{
    public class CovenantInfoSettings : GenericAddressSettings, IInstrumentsAddress, IOutput,
        IFullHeader
    {
        public bool? NewSheet { get; set; }
        /// <summary>
        /// False on construction. The private setter leaves SetEditMode as the only way to change
        /// it.
        /// </summary>
        public bool EditMode { get; private set; }
        public string FirstCellAddress { get; set; }
        public string[] SelectedFields { get; set; }
        public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
        public bool? WithTooltips { get; set; }
        public HeaderTypes? HeaderType { get; set; }
        public string SelectedFieldsAddress { get; set; }
        public HeaderCaseEnum? HeaderCase { get; set; }

        /// <summary>
        /// With no argument it switches edit mode on. Pass false to switch it off.
        /// </summary>
        public void SetEditMode(bool value = true)
        {
            EditMode = value;
        }
    }
}
