// Part of the plain stand-in for the host's framework (UC.Common), which is not available here.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UC.Common.Branding
{
    /// <summary>The host's settings, read from a JSON object whose members are the keys.</summary>
    public class Branding
    {
        private readonly JObject settings;

        private Branding(JObject settings) { this.settings = settings; }

        public static Branding Current { get; private set; } = new Branding(new JObject());

        /// <summary>Makes the settings in the file the current ones.</summary>
        public static void Load(string path) => Current = new Branding(JObject.Parse(File.ReadAllText(path)));

        internal JToken GetToken(string key) => settings.TryGetValue(key, out var token) && token.Type != JTokenType.Null ? token : null;

        public string GetString(string key)
        {
            var token = GetToken(key) ?? throw new KeyNotFoundException($"Branding has no '{key}'.");
            return token.Type == JTokenType.String ? (string)token : token.ToString(Newtonsoft.Json.Formatting.None);
        }

        public string TryGetStringOrDefault(string key, string defaultValue) => GetToken(key) == null ? defaultValue : GetString(key);

        public static readonly LazyBrandingValue<string> DefaultExtension = LazyBrandingValue.Optional<string>(nameof(DefaultExtension), null);

        public static class Sip
        {
            public static readonly LazyBrandingValue<string> Proxy = new LazyBrandingValue<string>("SipProxy");
            public static readonly LazyBrandingValue<int> Port = new LazyBrandingValue<int>("SipPort");
            public static readonly LazyBrandingValue<SipTransportType> TransportType = new LazyBrandingValue<SipTransportType>("SipTransportType");
        }
    }

    public enum SipTransportType { Udp, Tcp, Tls }

    /// <summary>A setting read from Branding.Current on first use and kept.</summary>
    public class LazyBrandingValue<T>
    {
        private readonly Lazy<T> value;

        public LazyBrandingValue(string key) : this(key, false, default(T)) { }

        internal LazyBrandingValue(string key, bool optional, T defaultValue)
        {
            value = new Lazy<T>(() => {
                var token = Branding.Current.GetToken(key);
                if (token == null)
                    return optional ? defaultValue : throw new KeyNotFoundException($"Branding has no '{key}'.");
                if (typeof(T) == typeof(NameValueCollection))
                {
                    var collection = new NameValueCollection();
                    foreach (var property in ((JObject)token).Properties())
                        collection[property.Name] = (string)property.Value;
                    return (T)(object)collection;
                }
                return token.ToObject<T>();
            });
        }

        public T Value => value.Value;
    }

    public static class LazyBrandingValue
    {
        /// <summary>A missing key gives defaultValue.</summary>
        public static LazyBrandingValue<T> Optional<T>(string key, T defaultValue) => new LazyBrandingValue<T>(key, true, defaultValue);
    }
}
