/*
 * Gets an admin token from the cloud identity service and caches it in a static field.
 * GetAdminAuthToken returns the cached token unless refresh is true or none is cached yet.
 * Otherwise it posts the configured admin username and password as JSON and stores the token id
 * from the reply.
 */
using Dorrevio.Net.Settings;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Dorrevio.Net.ExternalAPIs.Gallerel.CloudAuth.V2
{
    public static class PrivateCloudAuth_v2_0
    {
        private static string _mToken;

        public static string GetAdminAuthToken(bool refresh)
        {
            if (_mToken != null && !refresh)
            {
                return _mToken;
            }
            var body = new
            {
                auth = new
                {
                    passwordCredentials = new
                    {
                        username = AppSetting.Settings[WEBSITE_SETTING.CloudAuthAdminUsername.ToString()],
                        password = AppSetting.Settings[WEBSITE_SETTING.CloudAuthAdminPassword.ToString()]
                    }
                }
            };
            using var client = new HttpClient();
            using var response = client.PostAsync(AppSetting.Settings[WEBSITE_SETTING.CloudAuthUrl.ToString()],
                new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")).Result;
            // A non-success status throws here, before _mToken is assigned, so any previously
            // cached token stays in place.
            response.EnsureSuccessStatusCode();
            // Reads access.token.id; if any level is missing, the indexer yields null and the next
            // access throws.
            _mToken = JsonNode.Parse(response.Content.ReadAsStringAsync().Result)["access"]["token"]["id"].GetValue<string>();
            return _mToken;
        }
    }
}
