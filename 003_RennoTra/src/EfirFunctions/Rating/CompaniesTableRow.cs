/*
 * Table row for a rated company that adds its name, code and code type as columns next to the
 * aggregated rating columns.
 */
using Efir.DataHub.Models.Models.Rating;

namespace RennoTra.EfirFunctions.Rating
{
    internal class CompaniesTableRow : RatingTableRow
    {
        public AggCompany Company { get; set; }

        public override object ValueOf(string field)
        {
            // Field names match regardless of case, and any other name falls through to the
            // aggregated scale lookup in RatingTableRow.
            switch (field.ToUpperInvariant())
            {
                case "COMPANY_NAME":
                    return Company.company_name;
                case "CODE":
                    return Company.code;
                case "CODE_TYPE":
                    return Company.code_type;
                default:
                    return base.ValueOf(field);
            }
        }
    }
}
