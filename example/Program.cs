// A short host for the plug-in: it reads the host's settings (branding.json beside it), finds the
// device class by its DeviceDescription attribute as the host does, and runs one typed command a
// line, printing each result and every change of the ready state and of the call list.
// Usage: mono Example.exe [platform address, https://localhost:8445 by default]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Device.VeldeDor;
using UC.Common.Branding;
using UC.Common.Contacts;
using UC.Common.Core;
using UC.Common.Device;
using UC.Common.Device.Features;
using UC.Common.OAuth;

namespace Example
{
    /// <summary>
    /// Holds the one loaded device and the last printed call list as static state, shared by the
    /// command loop, Load and the event handlers that Load attaches.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Set from the first argument. It is sent as Server in every credentials request and as
        /// Host when a device is loaded.
        /// </summary>
        private static string address;
        /// <summary>
        /// Null until Load succeeds, and null again after unload or a failed load. Loaded throws
        /// while it is null, so every device command needs a load first.
        /// </summary>
        private static DeviceBase device;
        /// <summary>
        /// The last call list that the CallsChanged handler printed, so an event that leaves the
        /// list's text the same prints nothing.
        /// </summary>
        private static string shownCalls = "";

        /// <summary>
        /// Goes through Loaded, so it throws InvalidOperationException before a device is loaded.
        /// After that it casts whatever the device returns for Telephony.
        /// </summary>
        private static ITelephonyFeature Telephony => (ITelephonyFeature)Loaded.GetFeature(FeatureType.Telephony);

        private static DeviceBase Loaded => device ?? throw new InvalidOperationException("load a device first");

        private static int Main(string[] args)
        {
            // Only the first argument is read, and any further ones are ignored.
            address = args.FirstOrDefault() ?? "https://localhost:8445";
            // WebSocketSharp blocks pool threads (Ping, IsAlive), and Mono adds new ones slowly.
            ThreadPool.SetMinThreads(64, 64);
            // The path is built from the application's base directory, so the file must sit beside
            // the executable, whatever the working directory is.
            Branding.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "branding.json"));
            Console.WriteLine($"platform {address}; type a command, or quit");

            string line;
            // A null line means end of input, which ends the loop just as quit does, so a loaded
            // device is still unloaded on exit.
            while ((line = Console.ReadLine()) != null)
            {
                // Splits on spaces only and drops empty pieces, so runs of spaces are ignored but
                // a tab stays inside a word.
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words[0] == "quit")
                    break;
                try
                {
                    // Blocks on each command, so one command finishes before the next line is
                    // read.
                    Run(words).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    // Any failure is printed and the loop goes on, including a missing argument
                    // (IndexOutOfRangeException from w[1]) and a bad call number.
                    Console.WriteLine($"error: {e.GetType().Name}: {e.Message}");
                }
            }

            // Unloads only if a device is still loaded.
            device?.Unload().GetAwaiter().GetResult();
            return 0;
        }

        /// <summary>
        /// Dispatches on the first word. Arguments are taken by position and not counted first, so
        /// a missing argument throws and Main reports it.
        /// </summary>
        private static async Task Run(string[] w)
        {
            switch (w[0])
            {
                case "signin":
                    OAuthFlow.StoreToken(az.bl.aD(), new OAuthToken(w[1]));
                    var creds = await new BoomProvider().ProvideCredentials(new LoginCredentials { Server = address }, null, false);
                    Console.WriteLine($"credentials: login {creds.Username}, password {creds.Password}, server {creds.Server}");
                    break;
                case "profile":
                    // Uses the login and password directly, without a device, so this command
                    // works before load.
                    var login = new LoginCredentials { Username = w[1], Password = w[2], Server = address };
                    var provider = new VeldeDorProvider();
                    var user = await provider.GetUserProfile(login);
                    Console.WriteLine($"user: {user.Name}, id {user.UserId}, email {user.Email}, department {user.Department}, internal {user.InternalTel}, external {user.ExternalTel}");
                    foreach (var p in await provider.GetDeviceProfiles(login))
                        Console.WriteLine($"device profile {p.Id}: {p.DeviceType} {p.DeviceClass}, user {p.Username}, extension {p.Extension}, server {p.Server}");
                    foreach (var p in await provider.GetPolicies(login, null))
                        Console.WriteLine($"policy {p.Id}: feature {(int)p.PolicyFeature}, active {p.IsActive}");
                    break;
                case "load":
                    // The extension is optional: ElementAtOrDefault gives null when only a login
                    // and a password are typed.
                    await Load(w[1], w[2], w.ElementAtOrDefault(3));
                    break;
                case "peers":
                    foreach (var peer in await ((IPeerFeature)Loaded.GetFeature(FeatureType.PeerFeature)).FetchPeers())
                        Console.WriteLine($"peer {peer.Contact}, email {peer.Email}");
                    break;
                case "calls":
                    Console.WriteLine(CallList());
                    break;
                case "call":
                    // Number throws ArgumentException before anything is sent if the text is not
                    // accepted as a number.
                    await Telephony.MakeCallAsync(Number(w[1]));
                    Console.WriteLine($"calling {w[1]}");
                    break;
                case "answer":
                    // Call numbers are the 1-based positions printed by the calls command.
                    await Telephony.Answer(CallAt(w[1]));
                    Console.WriteLine("answered");
                    break;
                case "hangup":
                    await Telephony.Hangup(CallAt(w[1]));
                    Console.WriteLine("hung up");
                    break;
                case "hold":
                    await Telephony.Hold(CallAt(w[1]));
                    Console.WriteLine("held");
                    break;
                case "unhold":
                    await Telephony.Unhold(CallAt(w[1]));
                    Console.WriteLine("resumed");
                    break;
                case "transfer":
                    await Telephony.TransferBlind(CallAt(w[1]), Number(w[2]), null);
                    Console.WriteLine($"transferred to {w[2]}");
                    break;
                case "join":
                    // The first number names the held call and the second the other call, in the
                    // order TransferComplete takes them.
                    await Telephony.TransferComplete(CallAt(w[1]), CallAt(w[2]));
                    Console.WriteLine("joined");
                    break;
                case "history":
                    // A null history is printed as an empty one.
                    foreach (var item in await ((ICallHistoryFeature)Loaded.GetFeature(FeatureType.CallHistory)).FetchCallHistory() ?? new CallHistoryItem[0])
                        Console.WriteLine($"history {item.Id}: {item.StartTimeUtc:u} {item.Direction} from {item.CallerContact} to {item.CalledContact}, {(item.IsAnswered ? "answered" : "not answered")}, {item.Duration.TotalSeconds} s");
                    break;
                case "unload":
                    // device is cleared only after Unload completes. If Unload throws, the device
                    // stays loaded, and unload can be tried again.
                    await Loaded.Unload();
                    device = null;
                    Console.WriteLine("unloaded");
                    break;
                default:
                    Console.WriteLine("commands: signin <token> | profile <login> <password> | load <login> <password> [extension] | peers | calls | call <number> | answer <n> | hangup <n> | hold <n> | unhold <n> | transfer <n> <number> | join <held n> <n> | history | unload | quit");
                    break;
            }
        }

        /// <summary>Finds the device class by its DeviceDescription attribute, creates and loads it.</summary>
        private static async Task Load(string login, string password, string extension)
        {
            // Only one device at a time: a second load is refused before anything is created.
            if (device != null)
                throw new InvalidOperationException("unload the loaded device first");
            // Takes the first type in the assembly that carries DeviceDescriptionAttribute. First
            // throws if there is none.
            var type = Assembly.Load("Device.VeldeDor").GetTypes().First(t => t.GetCustomAttribute<DeviceDescriptionAttribute>() != null);
            var description = type.GetCustomAttribute<DeviceDescriptionAttribute>();
            Console.WriteLine($"device {description.Name} by {description.Author} ({type.FullName})");

            // CreateInstance with no arguments needs a public parameterless constructor on the
            // found type.
            var created = (DeviceBase)Activator.CreateInstance(type);
            // The ready state last printed for this device, so repeated reports with the same
            // IsReady and HookState are printed once.
            var shownState = "";
            created.ReadyStateChanged += (_, __) => {
                var state = $"ready: {created.IsReady} ({created.HookState})";
                if (state != shownState)
                    Console.WriteLine(shownState = state);
            };
            // device must be set before Telephony is read, because Telephony goes through Loaded.
            // Both handlers are attached before Load, so changes reported while loading are
            // printed too.
            device = created;
            Telephony.CallHub.CallsChanged += (_, __) => {
                var calls = CallList();
                if (calls != shownCalls)
                    Console.WriteLine(shownCalls = calls);
            };
            try
            {
                // Only Host, Username, Password and Extension are filled in.
                await created.Load(new DeviceLoadInfo { Host = address, Username = login, Password = password, Extension = extension });
            }
            catch
            {
                // Drops the device so that a new load can be tried, then rethrows the original
                // exception for Main to print.
                device = null;
                throw;
            }
        }

        /// <summary>
        /// Builds the text from one snapshot of Calls and numbers entries from 1, which are the
        /// numbers CallAt takes. For example, two calls give "calls:" followed by lines starting
        /// "1." and "2.".
        /// </summary>
        private static string CallList()
        {
            var calls = Telephony.CallHub.Calls;
            return calls.Length == 0
                ? "calls: none"
                : "calls:" + string.Concat(calls.Select((c, i) => $"\n  {i + 1}. {c.CallState} {c.Direction} from {c.Caller} to {c.Called} [{c.Actions}]"));
        }

        /// <summary>
        /// Reads the list afresh, so if calls changed since the last print the number may name
        /// another call. For example, "2" picks Calls[1]. Non-digits throw FormatException, and 0
        /// or a number above the count throws IndexOutOfRangeException.
        /// </summary>
        private static Call CallAt(string n) => Telephony.CallHub.Calls[int.Parse(n) - 1];

        /// <summary>
        /// Turns text that TryParseSimpleText rejects into an ArgumentException naming the text.
        /// </summary>
        private static PreparedNumber Number(string text) =>
            PreparedNumber.TryParseSimpleText(text, out var number) ? number : throw new ArgumentException($"not a number: {text}");
    }
}
