/*
 * Drives real device instances through PlatformHelper to check calling, hold, both kinds of
 * transfer, login failure, peers and call history from end to end. PlatformHelper loads a device
 * for a login and number and provides the waits CallIn and NoCalls. Each test loads the devices it
 * needs and acts through the telephony feature. Call updates arrive asynchronously, so after each
 * action the test waits until every side reaches the expected state before the next step. Devices
 * are always released in a finally block through PlatformHelper.Close, so a failed assertion does
 * not leave them loaded. AliceTalksToBob builds the connected call that both transfer tests start
 * from.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Device.VeldeDor.Client.Exceptions;
using UC.Common.Contacts;
using UC.Common.Device;
using UC.Common.Device.Features;
using Xunit;

namespace Device.VeldeDor.Tests
{
    /// <summary>The device's jobs against the platform stand-in.</summary>
    public class DeviceTests
    {
        /// <summary>
        /// Asserts that the parse succeeded, so a bad literal fails the test here instead of
        /// passing on an unset number.
        /// </summary>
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

                // The same call is seen from both ends: RemoteRinging on the caller and
                // LocalRinging on the callee. Both show caller 201 and called 202, with opposite
                // directions.
                var outgoing = await alice.CallIn(CallState.RemoteRinging);
                var incoming = await bob.CallIn(CallState.LocalRinging);
                Assert.Equal((CallDirection.Outgoing, "201", "202"), (outgoing.Direction, outgoing.Caller.Tel, outgoing.Called.Tel));
                Assert.Equal((CallDirection.Incoming, "201", "202"), (incoming.Direction, incoming.Caller.Tel, incoming.Called.Tel));

                await bob.Telephony().Answer(incoming);
                // Each device learns of the answer through its own updates, so both sides are
                // awaited in turn.
                await alice.CallIn(CallState.Connected);
                await bob.CallIn(CallState.Connected);
                // A second device for the same account is loaded with keepCalls, so it picks up
                // the call already in progress and reports it Connected. It is unloaded at once,
                // but its call list still holds that call for the check at the end.
                var late = await PlatformHelper.Load("alice", "201", keepCalls: true);
                await late.CallIn(CallState.Connected);
                await late.Unload();
                await Task.Delay(1100);

                // A hold issued by alice shows as Held on both ends. After Unhold only bob's side
                // is awaited, and alice's call object is reused for the hangup.
                await alice.Telephony().Hold(outgoing);
                await alice.CallIn(CallState.Held);
                await bob.CallIn(CallState.Held);
                await alice.Telephony().Unhold(outgoing);
                await bob.CallIn(CallState.Connected);

                // Hanging up at one end clears the call from both devices.
                await alice.Telephony().Hangup(outgoing);
                await alice.NoCalls();
                await bob.NoCalls();

                // First() takes the top history entry, and the assertions expect it to be the call
                // just ended, so history must list the newest entry first. Contact names are
                // checked here, while the live calls were checked by number only.
                var aliceLast = (await ((ICallHistoryFeature)alice.GetFeature(FeatureType.CallHistory)).FetchCallHistory()).First();
                var bobLast = (await ((ICallHistoryFeature)bob.GetFeature(FeatureType.CallHistory)).FetchCallHistory()).First();
                Assert.Equal((CallDirection.Outgoing, "201", "202", "Bob", true),
                    (aliceLast.Direction, aliceLast.CallerContact.Tel, aliceLast.CalledContact.Tel, aliceLast.CalledContact.Name, aliceLast.IsAnswered));
                Assert.Equal((CallDirection.Incoming, "201", "Alice", "202", true),
                    (bobLast.Direction, bobLast.CallerContact.Tel, bobLast.CallerContact.Name, bobLast.CalledContact.Tel, bobLast.IsAnswered));

                // Unloaded, the device heard nothing more; loaded again, its stale call cannot be hung up.
                var stale = Assert.Single(late.Telephony().CallHub.Calls);
                // Loading again reuses the device's own LoadInfo. Until polls until the device
                // reports ready, and only then is the hangup tried.
                await late.Load(late.LoadInfo);
                await PlatformHelper.Until(() => late.IsReady ? "ready" : null);
                await Assert.ThrowsAsync<PortaClientException>(() => late.Telephony().Hangup(stale));
                await late.Unload();
            }
            finally
            {
                await PlatformHelper.Close(alice, bob);
            }
        }

        [Theory]
        [InlineData(PlatformHelper.Url80)]
        [InlineData(PlatformHelper.Url60)]
        public async Task DeviceConnectsAtEitherApiAndCallsAnOutsideNumberWithoutPlus(string host)
        {
            // Runs once for each API address in InlineData; host selects the one the device
            // connects to.
            var alice = await PlatformHelper.Load("alice", "201", host);
            try
            {
                Assert.True(alice.IsReady);
                // The number is dialled with a leading plus, but the assertion below expects the
                // called number without it. The outside party reaches Connected with no Answer
                // step.
                await alice.Telephony().MakeCallAsync(Number("+4930123456"));

                var call = await alice.CallIn(CallState.Connected);
                Assert.Equal(("201", "4930123456"), (call.Caller.Tel, call.Called.Tel));
                await alice.Telephony().Hangup(call);
                await alice.NoCalls();
            }
            finally
            {
                await PlatformHelper.Close(alice);
            }
        }

        [Fact]
        public async Task WrongPasswordReportsFailed()
        {
            var alice = await PlatformHelper.Load("alice", password: "wrong");
            // The state is read before Unload, so the assertion sees the result of loading, not of
            // unloading. A bad password must leave the device not ready with HookState.Failed.
            var state = (alice.IsReady, alice.HookState);
            await alice.Unload();

            Assert.Equal((false, HookState.Failed), state);
        }

        [Fact]
        public async Task PeersComeFromTheContactList()
        {
            var bob = await PlatformHelper.Load("bob", "202");
            try
            {
                // The expected list keeps two entries that share 203, so peers with the same
                // number are not merged. Assert.Equal on sequences also checks their order.
                var peers = await ((IPeerFeature)bob.GetFeature(FeatureType.PeerFeature)).FetchPeers();

                Assert.Equal(new[] { ("201", "Alice", "alice@example.com"), ("202", "Bob", "bob@example.com"), ("203", "Carol", "carol@example.com"), ("203", "Dave", "dave@example.com") },
                    peers.Select(p => (p.Contact.Tel, p.Contact.Name, p.Email)));
            }
            finally
            {
                await PlatformHelper.Close(bob);
            }
        }

        /// <summary>
        /// Loads three devices, calls 202 from 201, answers on bob's side, and returns all three
        /// devices with the connected call from each end. Carol stays idle as the transfer target,
        /// and the caller must close all three devices.
        /// </summary>
        private static async Task<(VeldeDorDevice, VeldeDorDevice, VeldeDorDevice, Call, Call)> AliceTalksToBob()
        {
            var alice = await PlatformHelper.Load("alice", "201");
            var bob = await PlatformHelper.Load("bob", "202");
            var carol = await PlatformHelper.Load("carol", "203");
            await alice.Telephony().MakeCallAsync(Number("202"));
            var incoming = await bob.CallIn(CallState.LocalRinging);
            await bob.Telephony().Answer(incoming);
            return (alice, bob, carol, await alice.CallIn(CallState.Connected), await bob.CallIn(CallState.Connected));
        }

        [Fact]
        public async Task BlindTransferHandsTheCallerToTheNewCallee()
        {
            var (alice, bob, carol, aliceCall, bobCall) = await AliceTalksToBob();
            try
            {
                // After the blind transfer, bob's call disappears and carol's device rings with
                // 201 as caller.
                await bob.Telephony().TransferBlind(bobCall, Number("203"), null);

                await bob.NoCalls();
                var ringing = await carol.CallIn(CallState.LocalRinging);
                Assert.Equal("201", ringing.Caller.Tel);
                await carol.Telephony().Answer(ringing);
                // Alice's existing call now shows 203 as the called party, so the wait filters on
                // that instead of taking any connected call.
                var connected = await alice.CallIn(CallState.Connected, c => c.Called.Tel == "203");
                // Hanging up from alice must also clear carol's side.
                await alice.Telephony().Hangup(connected);
                await carol.NoCalls();
                await alice.NoCalls();
            }
            finally
            {
                await PlatformHelper.Close(alice, bob, carol);
            }
        }

        [Fact]
        public async Task TransferCompleteJoinsTheHeldCallerWithTheNewCallee()
        {
            var (alice, bob, carol, aliceCall, bobCall) = await AliceTalksToBob();
            try
            {
                // Bob holds the first call and places a consultation call to 203, which carol
                // answers. Both calls then exist on bob's device.
                await bob.Telephony().Hold(bobCall);
                await bob.CallIn(CallState.Held);
                await bob.Telephony().MakeCallAsync(Number("203"));
                await carol.Telephony().Answer(await carol.CallIn(CallState.LocalRinging));
                var consult = await bob.CallIn(CallState.Connected);

                // Passing the same call as both legs must be rejected with a PortaClientException.
                // The real transfer then joins the held call with the consultation call.
                await Assert.ThrowsAsync<PortaClientException>(() => bob.Telephony().TransferComplete(bobCall, bobCall));
                await bob.Telephony().TransferComplete(bobCall, consult);

                await bob.NoCalls();
                // After the join bob has no calls. Alice sees 203 as called and carol sees 201 as
                // caller, on a single call rather than the consultation call plus a new one.
                await alice.CallIn(CallState.Connected, c => c.Called.Tel == "203");
                var carolCall = await carol.CallIn(CallState.Connected, c => c.Caller.Tel == "201");
                Assert.Single(carol.Telephony().CallHub.Calls);
                await carol.Telephony().Hangup(carolCall);
                await alice.NoCalls();
                await carol.NoCalls();
            }
            finally
            {
                await PlatformHelper.Close(alice, bob, carol);
            }
        }

        [Fact]
        public async Task HistoryNormalisesNumbersDropsRepeatedIncomingAndMarksUnanswered()
        {
            var carol = await PlatformHelper.Load("carol", "203");
            try
            {
                // Keeps only entries whose Id is below 1000, which limits the check to the fixed
                // low-numbered entries. int.Parse requires every Id to be numeric.
                var items = (await ((ICallHistoryFeature)carol.GetFeature(FeatureType.CallHistory)).FetchCallHistory())
                    .Where(i => int.Parse(i.Id) < 1000).ToDictionary(i => i.Id);

                // Entry 3 is absent, being the repeated incoming entry that history drops. String
                // ordering of the keys matches numeric order for these single digits.
                Assert.Equal(new[] { "1", "2", "4", "5" }, items.Keys.OrderBy(k => k));
                // Entries 1 and 2 both come back with Call.UnknownNumber as the caller.
                Assert.Equal(Call.UnknownNumber, items["1"].CallerContact.Tel);
                Assert.Equal(Call.UnknownNumber, items["2"].CallerContact.Tel);
                // Entry 4 keeps the plus on its incoming caller and reports an answered call
                // lasting four minutes. Entry 5 is outgoing and unanswered, and its called number
                // has no plus.
                Assert.Equal(("+49301234567", "Carol", true, TimeSpan.FromMinutes(4)),
                    (items["4"].CallerContact.Tel, items["4"].CalledContact.Name, items["4"].IsAnswered, items["4"].Duration));
                Assert.Equal((CallDirection.Outgoing, "4930123456", false), (items["5"].Direction, items["5"].CalledContact.Tel, items["5"].IsAnswered));
            }
            finally
            {
                await PlatformHelper.Close(carol);
            }
        }
    }
}
