/*
 * Exercises the plug-in's rules without a platform. It covers deriving the owner's name, number
 * and id from an account DTO, and merging call updates into a VeldeDorCall through the call hub.
 * It also checks the actions offered in each call state and the fixed policy list. Account builds
 * the DTO, and Update feeds a CallUpdateInfo to the telephony feature of a newly constructed,
 * unloaded device.
 */
using System.Linq;
using Device.VeldeDor.Client.Extensions;
using Device.VeldeDor.Client.RestDTO;
using UC.Common.Core;
using UC.Common.Device;
using UC.Common.Device.Features;
using Xunit;

namespace Device.VeldeDor.Tests
{
    /// <summary>The rules that need no platform, through the plug-in's classes as the host joins them.</summary>
    public class RulesTests
    {
        public RulesTests() => TestBranding.Load();

        /// <summary>
        /// With no uri the account has no service features. Otherwise it has one defaultextension
        /// feature whose Uri attribute holds the uri.
        /// </summary>
        private static AccountInfoResponseDto Account(string phone1, string uri = null)
        {
            var features = uri == null
                ? new AccountInfoResponseDto.ServiceFeatureDto[0]
                : new[] {
                    new AccountInfoResponseDto.ServiceFeatureDto {
                        Name = "defaultextension",
                        Attributes = new[] { new AccountInfoResponseDto.AttributeDto { Name = "Uri", EffectiveValues = new[] { uri } } }
                    }
                };
            return new AccountInfoResponseDto {
                Info = new AccountInfoResponseDto.InfoDto { Id = "alice", Firstname = "Alice", Lastname = "Smith", Phone1 = phone1, ServiceFeatures = features }
            };
        }

        [Fact]
        public void OwnerNameAndNumberComeFromAccountInfo()
        {
            // The defaultextension Uri wins over Phone1 and gains a plus. Without it, a Phone1
            // that already has a plus is kept, and one that is not a number falls back to 100. The
            // name joins first and last name, and the id is the account Id.
            Assert.Equal(("Alice Smith", "+15550001", "alice"), Account("15559999", "15550001").GetNameAndNumberAndId());
            Assert.Equal("+15550002", Account("+15550002").GetNameAndNumberAndId().Number);
            Assert.Equal("100", Account("not a number").GetNameAndNumberAndId().Number);
        }

        /// <summary>
        /// Every update targets call id c1, so repeated updates change the same call.
        /// </summary>
        private static void Update(ITelephonyFeature telephony, CallState state, string type, string tag, bool clickToDial = false)
        {
            telephony.CallHub.UpdateCall(new CallUpdateInfo("c1", state) {
                Data = new VeldeDorCall.StateObject { Type = type, Tag = tag, ClickToDial = clickToDial }
            });
        }

        [Fact]
        public void CallUpdatesKeepTagsTypeAndClickToDial()
        {
            var telephony = (ITelephonyFeature)new VeldeDorDevice().GetFeature(FeatureType.Telephony);
            Update(telephony, CallState.Connected, "Outbound", "LegA", clickToDial: true);
            Update(telephony, CallState.Connected, "ClickToDial", "lega", clickToDial: false);
            Update(telephony, CallState.Connected, null, "LegB");

            var call = (VeldeDorCall)telephony.CallHub.GetCallById("c1");
            // Tags are keyed in lower case, so LegA and lega share one entry, which takes the
            // later Type. LegB adds a second entry.
            Assert.Equal(new[] { "lega", "legb" }, call.Tags.Keys.OrderBy(k => k));
            Assert.Equal("ClickToDial", call.Tags["lega"].Type);
            // The call's own Type keeps its first value, and a later null Type does not clear it.
            // ClickToDial stays true even though a later update sends false.
            Assert.Equal("Outbound", call.Type);
            Assert.True(call.ClickToDial);
        }

        [Fact]
        public void CallActionsDropInProgressAndAnotherCallAndOfferConferenceOnlyWhileLocalHeld()
        {
            var telephony = (ITelephonyFeature)new VeldeDorDevice().GetFeature(FeatureType.Telephony);
            Update(telephony, CallState.Connected, "Outbound", "a");
            // The call object is read once and its Actions checked after each update, so updates
            // change it in place.
            var call = telephony.CallHub.GetCallById("c1");
            // Assert.Equal demands the exact flag set, so no other action may be present. Held
            // swaps Hold for Unhold, and only LocalHeld adds Conference.
            Assert.Equal(CallAction.Hangup | CallAction.Hold | CallAction.Transfer, call.Actions);

            Update(telephony, CallState.Held, "Outbound", "a");
            Assert.Equal(CallAction.Hangup | CallAction.Unhold | CallAction.Transfer, call.Actions);

            Update(telephony, CallState.LocalHeld, "Outbound", "a");
            Assert.Equal(CallAction.Hangup | CallAction.Unhold | CallAction.Transfer | CallAction.Conference, call.Actions);
        }

        [Fact]
        public async System.Threading.Tasks.Task PoliciesAreThreeInactiveOnes()
        {
            // Empty credentials and a null second argument are enough here. Ids and feature
            // numbers are compared in order, and every policy must be inactive.
            var policies = await new VeldeDorProvider().GetPolicies(new LoginCredentials(), null);

            Assert.Equal(new[] { ("d", 16), ("E", 1), ("e", 38) }, policies.Select(p => (p.Id, (int)p.PolicyFeature)));
            Assert.All(policies, p => Assert.False(p.IsActive));
        }
    }
}
