/*
 * Carries the username and password that AuthenticationManager checks, and its yes-or-no result.
 */
namespace Dorrevio.Net.Models.Security.Authentication
{
    public class AppUserCredentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class LoginData
    {
        public bool IsAuthenticated { get; set; }
    }
}
