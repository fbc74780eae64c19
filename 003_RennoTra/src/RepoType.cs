/*
 * The two repo directions the code distinguishes: Repo and ReverseRepo.
 */
namespace RennoTra
{
    public enum RepoType
    {
        Repo,
        ReverseRepo,
    }
}
