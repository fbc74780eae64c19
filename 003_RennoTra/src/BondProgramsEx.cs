/*
 * Extends the bond program fields with a link string and a caption string.
 */
using Efir.DataHub.Models.Models.Bond;

namespace RennoTra
{
    public class BondProgramsEx : ProgramsFields
    {
        public string link { get; set; }

        public string caption { get; set; }
    }
}
