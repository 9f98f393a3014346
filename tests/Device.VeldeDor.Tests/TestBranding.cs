using System.IO;
using UC.Common.Branding;

namespace Device.VeldeDor.Tests
{
    /// <summary>Loads the host settings that the tests run with, once.</summary>
    internal static class TestBranding
    {
        private static readonly object Sync = new object();
        private static bool loaded;

        public static void Load()
        {
            lock (Sync)
            {
                if (loaded)
                    return;
                // As a host does: WebSocketSharp blocks pool threads (Ping, IsAlive), and Mono adds
                // new ones slowly.
                System.Threading.ThreadPool.SetMinThreads(64, 64);
                Branding.Load(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "branding.json"));
                loaded = true;
            }
        }
    }
}
