using System.Linq;
using System.Threading.Tasks;
using Device.VeldeDor.Client;
using Device.VeldeDor.Client.Exceptions;
using Device.VeldeDor.Client.RestDTO;
using Xunit;

namespace Device.VeldeDor.Tests
{
    /// <summary>The platform clients' own calls and error paths against the platform stand-in.</summary>
    public class ClientTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test, so this load runs before each
        /// one.
        /// </summary>
        public ClientTests() => TestBranding.Load();

        [Fact]
        public async Task RestClientListsAccountsAndExtensionsOnAnExistingSession()
        {
            using (var login = await VeldeDorRestClient.Create("carol", "carol-secret", PlatformHelper.Url80))
            using (var client = VeldeDorRestClient.CreateAuthenticated(login.SessionId, PlatformHelper.Url80))
            {
                var all = await client.GetAccountList();
                // Offset 1 and Limit 2 skip alice and take the next two accounts, bob and carol;
                // Total is counted before paging, which is why the unpaged call still reports 4.
                var page = await client.GetAccountsList(new GetAccountListRequestDto { ICustomer = 7, Limit = 2, Offset = 1 });
                var extensions = await client.GetExtensionsList(new GetExtensionsListRequestDto { ICustomer = 7 });

                Assert.Equal(4L, all.Total);
                Assert.Equal(new[] { "alice", "bob", "carol", "dave" }, all.AccountList.Select(a => a.Id));
                Assert.Equal(new[] { ("bob", 202L), ("carol", 203L) }, page.AccountList.Select(a => (a.Id, a.ExtensionId.Value)));
                // The id 203 appears twice because carol and dave share that extension, and the
                // list is not deduplicated.
                Assert.Equal(new[] { "201", "202", "203", "203" }, extensions.ExtensionsList.Select(e => e.Id));
            }
        }

        [Fact]
        public async Task FaultRepliesBecomePortaClientExceptions()
        {
            using (var client = VeldeDorRestClient.CreateAuthenticated("no-such-session", PlatformHelper.Url80))
            {
                var posted = await Assert.ThrowsAsync<PortaClientException>(() => client.GetAccountInfo());
                var got = await Assert.ThrowsAsync<PortaClientException>(() => client.GetSessionData());

                Assert.Equal(("Server.Session.InvalidSession", "Unknown session"), (posted.Code, posted.Message));
                Assert.Equal("Server.Session.InvalidSession", got.Code);
            }

            using (var login = await VeldeDorRestClient.Create("carol", "carol-secret", PlatformHelper.Url80))
            using (var ws = new VeldeDorWsClient(login.SessionId, "1003", "wss://localhost:8445/"))
            {
                await ws.Connect();
                var e = await Assert.ThrowsAsync<PortaClientException>(() => ws.Hangup("99@localhost", "none", null));

                Assert.Equal("Server.CallControl.CallNotFound", e.Code);
            }
        }

        [Fact]
        public async Task SupplementaryClientListsExtensionsWithEmails()
        {
            using (var login = await VeldeDorRestClient.Create("carol", "carol-secret", PlatformHelper.Url80))
            using (var client = new VeldeDorSupplementaryClient(PlatformHelper.Url80, PlatformHelper.Url80))
            {
                var list = await client.GetExtensionsList(login.SessionId, "3");

                Assert.Equal(new[] { ("201", "alice@example.com"), ("202", "bob@example.com"), ("203", "carol@example.com"), ("203", "dave@example.com") },
                    list.Select(i => (i.Extension.Id, i.AccountEmail)));
            }
        }
    }
}
