/*
 * Support kinds valued 0 to 3. RUSSIA is a distinct fourth value, not an alias.
 */
namespace RennoTra.Models
{
    public enum ShareholderSupportType
    {
        Rating,
        Scoring,
        Both,

        RUSSIA,
    }
}
