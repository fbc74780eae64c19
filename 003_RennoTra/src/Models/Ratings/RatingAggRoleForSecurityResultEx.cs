/*
 * Adds role, names and rating names; RObjectId picks FinToolID when RoleId is -1 and FinInstID
 * otherwise.
 */
namespace RennoTra.Models.Ratings
{
    public class RatingAggRoleForSecurityResultEx : RatingAggRoleForSecurityResult
    {
        public string Role { get; set; }

        public long? RObjectId => IsFintool ? FinToolID : FinInstID;

        public string ShortName { get; set; }

        public string FullName { get; set; }

        public string RatingOfficialName { get; set; }

        public string RatingFullName { get; set; }
    }
}
