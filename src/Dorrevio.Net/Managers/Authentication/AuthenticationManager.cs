/*
 * Checks a username and password against the AppUser table and reports only whether a matching row
 * exists.
 */
using Dapper;
using Dorrevio.Net.Models.Security.Authentication;
using Dorrevio.Net.Settings;
using Npgsql;

namespace Dorrevio.Net.Managers.Authentication
{
    public class AuthenticationManager
    {
        public LoginData Authenticate(AppUserCredentials credential)
        {
            using var connection = new NpgsqlConnection(AppSetting.Settings[WEBSITE_SETTING.ConnectionString.ToString()]);
            return new LoginData
            {
                IsAuthenticated = connection.ExecuteScalar<bool>(
                    "SELECT EXISTS (SELECT 1 FROM AppUser WHERE Username = @Username AND PasswordHash = crypt(@Password, PasswordHash))",
                    credential)
            };
        }
    }
}
