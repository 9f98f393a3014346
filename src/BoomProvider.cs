/*
 * Supplies login credentials by getting an OAuth access token from stored preferences and fetching
 * the user's info from a server derived from the branded token URI. The web login and password are
 * copied from that reply. ProvideCredentials drives the flow and calls GetUserInfo with the token,
 * which uses the shared HttpClient field. Password changes are not supported.
 */
namespace Device.VeldeDor
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Client.RestDTO;
    using UC.Common.Core;
    using UC.Common.Extensions;
    using UC.Common.Logging;
    using UC.Common.Networking;
    using UC.Common.OAuth;
    using UC.Common.Utils;

    public class BoomProvider : ICredentialsProvider
    {
        public const string Tag = "Boom";

        public string Id => az.bl.a();

        /// <summary>
        /// Created once per provider instance and reused for every user-info request it makes.
        /// </summary>
        private HttpClient httpClient = HttpClientFactory.Default.CreateHttpClient();

        public async Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string providerId, bool auto)
        {
            Logger.Trace(
                string.Format(
                    az.bl.aa(),
                    new object[] { az.bl.aB(), creds, az.bl.ab(), auto }),
                az.bl.aC(), az.bl.ac(), 39);
            OAuthParams oauthParams = OAuthParams.FromBranding();
            oauthParams.AlternativeClientAuth = true;
            // The callback decodes the token as a JWT and reads one claim from its payload; if
            // that key is missing, the dictionary indexer throws and the whole call fails.
            var tokenInfo = await OAuthFlow.ExecuteWithOAuthTokenFromPreferences(token =>
                {
                    string claim = ((Dictionary<string, object>)JwtUtils.Parse(token.Value).Payload)[az.bl.y()].ToString();
                    return Task.FromResult(new { Token = token, Claim = claim });
                }, oauthParams, az.bl.aD(), true, null, true);

            UserInfoDto userInfo = await this.GetUserInfo(tokenInfo.Token.Value);

            // Only Server comes from the incoming creds; the other fields come from the user-info
            // reply and the token.
            return new LoginCredentials()
            {
                Username = userInfo.Credentials.WebLogin,
                Server = creds.Server,
                Password = userInfo.Credentials.WebPassword,
                AccessToken = tokenInfo.Token
            };
        }

        private async Task<UserInfoDto> GetUserInfo(string accessToken)
        {
            // Starts from the left part of the branded token URI and replaces its path with a
            // fixed one for the user-info request.
            var uriBuilder = new UriBuilder(new Uri(OAuthParams.FromBranding().TokenUri).GetLeftPart());
            uriBuilder.Path = az.bl.Z();
            // The token is sent in a single request header whose value is a fixed prefix followed
            // by the access token.
            return await this.httpClient.GetForResultAs<UserInfoDto>(uriBuilder.ToString(), DictionaryUtils.CreateDictionaryAndAdd(az.bl.z(), az.bl.aA() + accessToken));
        }

        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
        {
            throw new NotSupportedException();
        }
    }
}
