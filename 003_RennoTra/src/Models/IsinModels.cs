/*
 * Holds trading-result session modes with aliases and name-kind choices. All is an alias of
 * GeneralResults (0), so it is also the default session. Code and Rus alias CodeName and RusName.
 * A second namespace keeps one-letter role group codes as string constants.
 */
namespace RennoTra.Models
{
    public enum SessionType
    {
        GeneralResults = 0,
        MainSession = 1,
        AllSessionsSeparately = 2,

        All = GeneralResults,
        Main = MainSession,
        ExchangeTurnovers = AllSessionsSeparately,
    }

    public static class RoleGroupCodes
    {
        public const string Dfa = "Dfa";
    }

    public enum NameType
    {
        CodeName, RusName, EngName,

        Code = CodeName,
        Rus = RusName,
    }
}

namespace RennoTra.Models.Ratings
{
    public static class RoleGroups
    {
        public const string Fintool = "F";
        public const string Issuer = "I";
        public const string Guarantor = "G";
        public const string Offeror = "O";
        public const string Borrower = "B";
    }
}
