/*
 * Exposes an item's group, code and English short and full names read-only, each tagged with its
 * Excel column header.
 */
using Common;
using Efir.DataHub.Models.Models;

namespace RennoTra.Providers
{
    interface IEngHeader : IFields
    {
        [ExcelColumn("Group")]
        string Group { get; }

        [ExcelColumn("Code Name")]
        string Code { get; }

        [ExcelColumn("Short Name")]
        string NameEng { get; }

        [ExcelColumn("Full Name")]
        string FullNameEng { get; }
    }
}
