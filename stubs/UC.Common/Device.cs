// Part of the plain stand-in for the host's framework (UC.Common), which is not available here.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UC.Common.Contacts;
using UC.Common.Device.Features;
using UC.Common.Exceptions;
using UC.Common.Logging;

namespace UC.Common.Device
{
    public enum DeviceType { VeldeDor, Cisco, H323, Teams }

    public enum DeviceClass { Generic, Softphone, Any }

    public enum HookState { Inactive, Failed }

    public enum FeatureType { Telephony, CallHistory, PeerFeature, VoiceMail, Message, PresenceFeature, ScreenSharing }

    /// <summary>How the host finds a device class in a plug-in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DeviceDescriptionAttribute : Attribute
    {
        public DeviceDescriptionAttribute(string name) { Name = name; }

        public string Name { get; }
        public string Author { get; set; }
        public DeviceType DeviceType { get; set; }
    }

    /// <summary>What the host hands the device to load it.</summary>
    public class DeviceLoadInfo
    {
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Extension { get; set; }
        public string Email { get; set; }
        public Dictionary<string, string> CustomData { get; set; } = new Dictionary<string, string>();
    }

    public class KeepAliveState
    {
        public KeepAliveState(object initialState) { InitialState = initialState; }

        /// <summary>What InnerLoad returned.</summary>
        public object InitialState { get; }
    }

    public abstract class DeviceBase
    {
        private static readonly TimeSpan KeepAlivePause = TimeSpan.FromSeconds(10);
        private CancellationTokenSource keepAliveStop;
        private Task keepAlive;

        protected DeviceBase(DeviceType deviceType) { DeviceType = deviceType; }

        public DeviceType DeviceType { get; }
        public DeviceLoadInfo LoadInfo { get; private set; }
        public Contact OwnerContactInt { get; protected set; }
        public Contact OwnerContactExt { get; protected set; }
        public bool IsReady { get; private set; }
        public HookState HookState { get; private set; }

        /// <summary>Raised on every ReadyState report.</summary>
        public event EventHandler ReadyStateChanged;

        protected abstract Task<object> InnerLoad(DeviceLoadInfo info);
        protected abstract Task InnerUnload(bool reset);
        public abstract IFeature GetFeature(FeatureType type);
        protected virtual Task KeepAliveProc(KeepAliveState state) => Task.CompletedTask;

        protected void ReadyState(bool ready, HookState hookState = HookState.Inactive)
        {
            IsReady = ready;
            HookState = hookState;
            ReadyStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public Contact CreateContact(ContactInfo info) => new Contact(info);

        /// <summary>Runs InnerLoad, then the keep-alive loop in the background until Unload.</summary>
        public async Task Load(DeviceLoadInfo info)
        {
            LoadInfo = info;
            var initialState = await InnerLoad(info);
            keepAliveStop = new CancellationTokenSource();
            keepAlive = KeepAliveLoop(new KeepAliveState(initialState), keepAliveStop.Token);
        }

        private async Task KeepAliveLoop(KeepAliveState state, CancellationToken stop)
        {
            await Task.Yield();
            while (!stop.IsCancellationRequested)
            {
                try
                {
                    await KeepAliveProc(state);
                }
                catch (TerminateKeepAliveException e)
                {
                    Logger.Exception(e, "Keep-alive ended");
                    return;
                }
                catch (Exception e)
                {
                    Logger.Exception(e, "Keep-alive failed");
                }

                try
                {
                    await Task.Delay(KeepAlivePause, stop);
                }
                catch (TaskCanceledException)
                {
                    return;
                }
            }
        }

        public async Task Unload(bool reset = false)
        {
            keepAliveStop?.Cancel();
            if (keepAlive != null)
                await keepAlive;
            await InnerUnload(reset);
        }
    }

    public class DialingEndpoint { }

    public static class DeviceExtensions
    {
        public static IPeerFeature PeerFeature(this DeviceBase device) => (IPeerFeature)device.GetFeature(FeatureType.PeerFeature);
    }
}
