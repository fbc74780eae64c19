/*
 * Source names coded 0 to 4. empty is 0 and therefore the default.
 */
namespace RennoTra.Models
{
    public enum RuleHlaSourceName
    {
        empty = 0,
        main = 1,
        pcnrd = 2,
        rudip = 3,
        moex = 4
    }
}
