using System;
using System.Linq;
using System.Threading.Tasks;
using UC.Common.Contacts;
using UC.Common.Device;
using UC.Common.Device.Features;
using Xunit;

namespace Device.VeldeDor.Tests
{
    /// <summary>The device's jobs against the platform stand-in.</summary>
    public class DeviceTests
    {
        private static PreparedNumber Number(string text)
        {
            Assert.True(PreparedNumber.TryParseSimpleText(text, out var number));
            return number;
        }

        [Fact]
        public async Task CallBetweenTwoDevicesIsAnsweredHeldResumedHungUpAndInBothHistories()
        {
            var alice = await PlatformHelper.Load("alice", "201");
            var bob = await PlatformHelper.Load("bob", "202");
            try
            {
                Assert.True(alice.IsReady && bob.IsReady);
                await alice.Telephony().MakeCallAsync(Number("202"));

                var outgoing = await alice.CallIn(CallState.RemoteRinging);
                var incoming = await bob.CallIn(CallState.LocalRinging);
                Assert.Equal((CallDirection.Outgoing, "201", "202"), (outgoing.Direction, outgoing.Caller.Tel, outgoing.Called.Tel));
                Assert.Equal((CallDirection.Incoming, "201", "202"), (incoming.Direction, incoming.Caller.Tel, incoming.Called.Tel));

                await bob.Telephony().Answer(incoming);
                await alice.CallIn(CallState.Connected);
                await bob.CallIn(CallState.Connected);
                await Task.Delay(1100);

                await alice.Telephony().Hold(outgoing);
                await alice.CallIn(CallState.Held);
                await bob.CallIn(CallState.Held);
                await alice.Telephony().Unhold(outgoing);
                await bob.CallIn(CallState.Connected);

                await alice.Telephony().Hangup(outgoing);
                await alice.NoCalls();
                await bob.NoCalls();

                var aliceLast = (await ((ICallHistoryFeature)alice.GetFeature(FeatureType.CallHistory)).FetchCallHistory()).First();
                var bobLast = (await ((ICallHistoryFeature)bob.GetFeature(FeatureType.CallHistory)).FetchCallHistory()).First();
                Assert.Equal((CallDirection.Outgoing, "201", "202", "Bob", true),
                    (aliceLast.Direction, aliceLast.CallerContact.Tel, aliceLast.CalledContact.Tel, aliceLast.CalledContact.Name, aliceLast.IsAnswered));
                Assert.Equal((CallDirection.Incoming, "201", "Alice", "202", true),
                    (bobLast.Direction, bobLast.CallerContact.Tel, bobLast.CallerContact.Name, bobLast.CalledContact.Tel, bobLast.IsAnswered));
            }
            finally
            {
                await alice.Unload();
                await bob.Unload();
            }
        }
    }
}
