// Part of the plain stand-in for the host's framework (UC.Common), which is not available here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UC.Common.Contacts;

namespace UC.Common.Device.Features
{
    public interface IFeature { }

    public interface ITelephonyFeature : IFeature
    {
        CallHub CallHub { get; }
        Call CreateCall(CallUpdateInfo info);
        Task<Call> MakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint = null, string origin = null);
        Task Answer(Call call, DialingEndpoint dialingEndpoint = null);
        Task Hangup(Call call);
        Task Hold(Call call);
        Task Unhold(Call call);
        Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint);
        Task TransferComplete(Call heldcall, Call call);
    }

    public abstract class TelephonyFeature<TDevice> : ITelephonyFeature where TDevice : DeviceBase
    {
        protected TelephonyFeature(TDevice device)
        {
            Device = device;
            CallHub = new CallHub(this);
        }

        public TDevice Device { get; }
        public CallHub CallHub { get; }

        public virtual Call CreateCall(CallUpdateInfo info) => new Call(this, info);

        public Task<Call> MakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint = null, string origin = null)
            => InnerMakeCallAsync(destination, dialingEndpoint, origin);

        public Task Answer(Call call, DialingEndpoint dialingEndpoint = null) => InnerAnswer(call, dialingEndpoint);

        public Task Unhold(Call call) => InnerUnhold(call);

        protected abstract Task<Call> InnerMakeCallAsync(PreparedNumber destination, DialingEndpoint dialingEndpoint, string origin = null);
        protected abstract Task InnerAnswer(Call call, DialingEndpoint dialingEndpoint);
        protected abstract Task InnerUnhold(Call call);
        public abstract Task Hangup(Call call);
        public abstract Task Hold(Call call);
        public abstract Task Deflect(Call call, PreparedNumber destination);
        public abstract Task TransferBlind(Call call, PreparedNumber destination, DialingEndpoint dialingEndpoint);
        public abstract Task TransferComplete(Call heldcall, Call call);
        public abstract Task Conference(Call heldcall, Call call);
    }

    public interface IPeerFeature : IFeature
    {
        Task<Peer[]> FetchPeers();
    }

    public abstract class PeerFeature<TDevice> : IPeerFeature, IDisposable where TDevice : DeviceBase
    {
        protected PeerFeature(TDevice device) { Device = device; }

        public TDevice Device { get; }

        public abstract Task<Peer[]> FetchPeers();

        public virtual void Dispose() { }
    }

    public interface ICallHistoryFeature : IFeature
    {
        Task<CallHistoryItem[]> FetchCallHistory();
    }

    public abstract class CallHistoryFeature<TDevice> : ICallHistoryFeature where TDevice : DeviceBase
    {
        protected CallHistoryFeature(TDevice device) { Device = device; }

        public TDevice Device { get; }

        public abstract Task<CallHistoryItem[]> FetchCallHistory();
    }

    public class CallHistoryItem
    {
        public CallHistoryItem(string id) { Id = id; }

        public string Id { get; }
        public CallDirection Direction { get; set; }
        public Contact CalledContact { get; set; }
        public Contact CallerContact { get; set; }
        public TimeSpan Duration { get; set; }
        public DateTime StartTimeUtc { get; set; }
        public bool IsAnswered { get; set; }
    }

    public enum CallState { Initial, Calling, RemoteRinging, LocalRinging, Connected, Held, LocalHeld, CallingTransfer }

    public enum CallDirection { Unknown, Incoming, Outgoing }

    [Flags]
    public enum CallAction
    {
        None = 0,
        Answer = 1,
        Hangup = 2,
        Hold = 4,
        Unhold = 8,
        Transfer = 16,
        Conference = 32,
        InProgressCall = 64,
        AnotherCall = 128
    }

    public enum UpdateResult { Unchanged, Changed }

    public class CallUpdateInfo
    {
        public CallUpdateInfo(string id, CallState state)
        {
            Id = id;
            State = state;
        }

        public string Id { get; }
        public CallState State { get; }
        public Contact Called { get; set; }
        public Contact Caller { get; set; }
        public object Data { get; set; }
    }

    public class Call
    {
        public const string UnknownNumber = "Unknown";

        protected internal Call(ITelephonyFeature parent, CallUpdateInfo info)
        {
            Parent = parent;
            HostId = info.Id;
        }

        public ITelephonyFeature Parent { get; }
        public string HostId { get; }
        public CallState CallState { get; private set; }
        public CallDirection Direction { get; private set; }
        public Contact Caller { get; private set; }
        public Contact Called { get; private set; }

        /// <summary>What the host may do with the call in its state.</summary>
        public virtual CallAction Actions
        {
            get
            {
                switch (CallState)
                {
                    case CallState.LocalRinging:
                        return CallAction.Answer | CallAction.Hangup;
                    case CallState.Connected:
                        return CallAction.Hangup | CallAction.Hold | CallAction.Transfer | CallAction.Conference | CallAction.InProgressCall | CallAction.AnotherCall;
                    case CallState.Held:
                    case CallState.LocalHeld:
                        return CallAction.Hangup | CallAction.Unhold | CallAction.Transfer | CallAction.Conference | CallAction.AnotherCall;
                    case CallState.Initial:
                        return CallAction.None;
                    default:
                        return CallAction.Hangup;
                }
            }
        }

        /// <summary>Takes the new state and the parties given; the first state sets the direction.</summary>
        public virtual UpdateResult Update(CallUpdateInfo info)
        {
            if (Direction == CallDirection.Unknown && CallState == CallState.Initial)
            {
                if (info.State == CallState.LocalRinging)
                    Direction = CallDirection.Incoming;
                else if (info.State == CallState.Calling || info.State == CallState.RemoteRinging)
                    Direction = CallDirection.Outgoing;
            }

            var changed = CallState != info.State;
            CallState = info.State;
            Caller = info.Caller ?? Caller;
            Called = info.Called ?? Called;
            return changed ? UpdateResult.Changed : UpdateResult.Unchanged;
        }
    }

    /// <summary>The calls of one telephony feature.</summary>
    public class CallHub
    {
        private readonly ITelephonyFeature feature;
        private readonly List<Call> calls = new List<Call>();

        public CallHub(ITelephonyFeature feature) { this.feature = feature; }

        /// <summary>Raised after a call is added, updated or removed.</summary>
        public event EventHandler CallsChanged;

        public Call[] Calls
        {
            get { lock (calls) return calls.ToArray(); }
        }

        public Call GetCallById(string hostId)
        {
            lock (calls) return calls.FirstOrDefault(c => c.HostId == hostId);
        }

        /// <summary>Creates the call through the feature when it is new, then applies the update.</summary>
        public void UpdateCall(CallUpdateInfo info)
        {
            lock (calls)
            {
                var call = calls.FirstOrDefault(c => c.HostId == info.Id);
                if (call == null)
                {
                    call = feature.CreateCall(info);
                    calls.Add(call);
                }
                call.Update(info);
            }
            CallsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveCallByHostId(string hostId, bool notify)
        {
            lock (calls) calls.RemoveAll(c => c.HostId == hostId);
            if (notify)
                CallsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
