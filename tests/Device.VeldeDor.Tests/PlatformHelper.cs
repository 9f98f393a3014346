using System;
using System.Linq;
using System.Threading.Tasks;
using UC.Common.Device;
using UC.Common.Device.Features;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Device.VeldeDor.Tests
{
    /// <summary>Loads devices against the platform stand-in, as the host does, and waits on them.</summary>
    internal static class PlatformHelper
    {
        public const string Url80 = "https://localhost:8445";
        public const string Url60 = "https://localhost:8446";

        /// <summary>Loads the device and, unless told to keep them, hangs up the calls that an earlier run left.</summary>
        public static async Task<VeldeDorDevice> Load(string login, string extension = null, string host = Url80, string password = null, bool keepCalls = false)
        {
            TestBranding.Load();
            var device = new VeldeDorDevice();
            var reported = new TaskCompletionSource<bool>();
            device.ReadyStateChanged += (_, __) => reported.TrySetResult(device.IsReady);
            await device.Load(new DeviceLoadInfo { Host = host, Username = login, Password = password ?? login + "-secret", Extension = extension });
            await Task.WhenAny(reported.Task, Task.Delay(30000));
            if (!keepCalls && device.Telephony().CallHub.Calls.Length > 0)
            {
                await Hangup(device);
                await device.NoCalls();
            }
            return device;
        }

        /// <summary>Hangs up what the devices still have, so that no call outlives its test, and unloads them.</summary>
        public static async Task Close(params VeldeDorDevice[] devices)
        {
            foreach (var device in devices)
                await Hangup(device);
            await Task.WhenAll(devices.Select(d => d.Unload()));
        }

        private static async Task Hangup(VeldeDorDevice device)
        {
            foreach (var call in device.Telephony().CallHub.Calls)
                await device.Telephony().Hangup(call);
        }

        public static ITelephonyFeature Telephony(this VeldeDorDevice device) => (ITelephonyFeature)device.GetFeature(FeatureType.Telephony);

        /// <summary>Polls until the device has a call in the state (and matching also, if given), and returns it.</summary>
        public static Task<Call> CallIn(this VeldeDorDevice device, CallState state, Func<Call, bool> also = null) =>
            Until(() => device.Telephony().CallHub.Calls.FirstOrDefault(c => c.CallState == state && (also == null || also(c))));

        public static Task NoCalls(this VeldeDorDevice device) =>
            Until(() => device.Telephony().CallHub.Calls.Length == 0 ? "none" : null);

        public static async Task<T> Until<T>(Func<T> probe) where T : class
        {
            for (var i = 0; i < 200; i++)
            {
                var found = probe();
                if (found != null)
                    return found;
                await Task.Delay(50);
            }
            throw new TimeoutException("The awaited state did not come.");
        }
    }
}
