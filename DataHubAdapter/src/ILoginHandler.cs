/*
 * Callback contract that receives a user name through OnLogin.
 */
namespace DataHubAdapter
{
    public interface ILoginHandler
    {
        void OnLogin(string username);
    }
}
