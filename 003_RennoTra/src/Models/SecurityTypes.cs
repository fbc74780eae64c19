/*
 * Two Russian security type labels, held as string constants.
 */
namespace RennoTra.Models
{
    public static class SecurityTypes
    {
        public const string State = "Гос";
        public const string EuroState = "ЕвроГос";
    }
}
