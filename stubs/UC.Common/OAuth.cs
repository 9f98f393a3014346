// Part of the plain stand-in for the host's framework (UC.Common), which is not available here.
// Sign-in service: a plain stand-in. The host's own sign-in stores the token it got; this keeps
// what the host stored and hands it on, and talks to no sign-in server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UC.Common.OAuth
{
    public class OAuthToken
    {
        public OAuthToken(string value) { Value = value; }

        public string Value { get; }
    }

    public class OAuthParams
    {
        public string TokenUri { get; set; }
        public bool AlternativeClientAuth { get; set; }

        /// <summary>The token endpoint from the host's settings.</summary>
        public static OAuthParams FromBranding() => new OAuthParams { TokenUri = Branding.Branding.Current.GetString("OAuthTokenUri") };
    }

    public static class OAuthFlow
    {
        private static readonly ConcurrentDictionary<string, OAuthToken> Preferences = new ConcurrentDictionary<string, OAuthToken>();

        /// <summary>What the host's sign-in does once it has a token.</summary>
        public static void StoreToken(string key, OAuthToken token) => Preferences[key] = token;

        /// <summary>Runs action with the token stored under key; with none stored it throws.</summary>
        public static Task<T> ExecuteWithOAuthTokenFromPreferences<T>(Func<OAuthToken, Task<T>> action, OAuthParams oauthParams, string key, bool allowInteractive, object owner, bool allowRefresh)
        {
            if (!Preferences.TryGetValue(key, out var token))
                throw new InvalidOperationException($"No token is stored under '{key}'.");
            return action(token);
        }
    }
}

namespace UC.Common.Utils
{
    public class Jwt
    {
        public IDictionary<string, object> Payload { get; set; }
    }

    public static class JwtUtils
    {
        /// <summary>Decodes the payload, the second base64url part of the token.</summary>
        public static Jwt Parse(string jwt)
        {
            var part = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
            part = part.PadRight(part.Length + (4 - part.Length % 4) % 4, '=');
            var json = Encoding.UTF8.GetString(Convert.FromBase64String(part));
            return new Jwt { Payload = JsonConvert.DeserializeObject<Dictionary<string, object>>(json) };
        }
    }

    public static class DictionaryUtils
    {
        public static Dictionary<TKey, TValue> CreateDictionaryAndAdd<TKey, TValue>(TKey key, TValue value)
        {
            return new Dictionary<TKey, TValue> { { key, value } };
        }
    }
}
