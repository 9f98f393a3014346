/*
 * Checks VeldeDorProvider and BoomProvider against the platform at PlatformHelper.Url80. It covers
 * building a user profile, listing device profiles, rejecting bad credentials and turning a stored
 * OAuth token into login credentials. Branding is loaded in the constructor, which xUnit runs
 * afresh for every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UC.Common.Core;
using UC.Common.Device;
using UC.Common.Exceptions;
using UC.Common.OAuth;
using Xunit;

namespace Device.VeldeDor.Tests
{
    /// <summary>The providers' jobs against the platform stand-in.</summary>
    public class ProviderTests
    {
        public ProviderTests() => TestBranding.Load();

        /// <summary>
        /// The password defaults to the login plus "-secret", so Credentials("alice") signs in with
        /// the account's usual password. The server is always Url80.
        /// </summary>
        private static LoginCredentials Credentials(string login, string password = null) =>
            new LoginCredentials { Username = login, Password = password ?? login + "-secret", Server = PlatformHelper.Url80 };

        [Fact]
        public async Task UserProfileComesFromTheAccountAndItsPeerEntry()
        {
            var profile = await new VeldeDorProvider().GetUserProfile(Credentials("alice"));

            Assert.Equal(("Alice Smith", "aliceaksip.localhost", "alice@example.com", "Sales", "201", "+15550001001"),
                (profile.Name, profile.UserId, profile.Email, profile.Department, profile.InternalTel, profile.ExternalTel));
        }

        [Fact]
        public async Task DeviceProfilesAddH323AndTeamsOnlyForTheAccountThatQualifies()
        {
            var provider = new VeldeDorProvider();
            var alice = await provider.GetDeviceProfiles(Credentials("alice"));
            var bob = await provider.GetDeviceProfiles(Credentials("bob"));

            // Alice gets a Cisco profile plus H323 and Teams ones, while bob gets only one.
            // Alice's H323 profile carries her login, an H323 password, the SIP server and port
            // 5061.
            Assert.Equal(new[] { ("aN", DeviceType.Cisco), ("an", DeviceType.H323), ("ao", DeviceType.Teams) }, alice.Select(p => (p.Id, p.DeviceType)));
            Assert.Equal(("alice", "alice-h323", "sip.localhost", 5061), (alice[1].Username, alice[1].Password, alice[1].Server, alice[1].Port));
            Assert.Equal(("202", "4"), (bob.Single().Extension, bob.Single().CustomData["c"]));
            // CustomData values are strings, and the entry under "c" differs between bob's and
            // alice's profiles.
            Assert.Equal("3", (await provider.GetDeviceProfiles(Credentials("alice")))[0].CustomData["c"]);
        }

        [Theory]
        [InlineData("alice", "wrong")]
        [InlineData("nobody", "secret")]
        public async Task BadCredentialsFailAuthoritatively(string login, string password)
        {
            var provider = new VeldeDorProvider();
            // A successful sign-in runs first on the same provider, so the failure below is
            // checked after that earlier success and must still be reported.
            await provider.GetUserProfile(Credentials("alice"));
            var e = await Assert.ThrowsAsync<AuthoritiveFailureException>(() => provider.GetUserProfile(Credentials(login, password)));

            Assert.Equal(AuthoritiveFailureException.FailureType.BadCredentials, e.Type);
        }

        /// <summary>
        /// Builds a token string from a fixed first segment, then the payload as JSON in base64url
        /// form, then an empty third segment after the final dot. For base64url the padding is
        /// trimmed, '+' becomes '-' and '/' becomes '_'.
        /// </summary>
        private static string Token(object payload) =>
            "e30." + Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(payload))).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".";

        [Fact]
        public async Task CredentialsComeFromTheStoredToken()
        {
            // With both sub and y set to bob, the provider yields bob's login, the default
            // "-secret" password and the server from the credentials passed in.
            OAuthFlow.StoreToken("aD", new OAuthToken(Token(new { sub = "bob", y = "bob" })));
            var creds = await new BoomProvider().ProvideCredentials(new LoginCredentials { Server = PlatformHelper.Url80 }, null, true);

            Assert.Equal(("bob", "bob-secret", PlatformHelper.Url80), (creds.Username, creds.Password, creds.Server));

            // Without the y claim, the same call throws KeyNotFoundException.
            OAuthFlow.StoreToken("aD", new OAuthToken(Token(new { sub = "bob" })));
            await Assert.ThrowsAsync<KeyNotFoundException>(() => new BoomProvider().ProvideCredentials(new LoginCredentials(), null, true));
        }
    }
}
