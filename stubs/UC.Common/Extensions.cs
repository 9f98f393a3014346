// Part of the plain stand-in for the host's framework (UC.Common), which is not available here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UC.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Generic, so that where WebSocketSharp's own IsNullOrEmpty(string) is in scope too, that
        /// one is taken rather than the call being ambiguous.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this T s) where T : class, IEnumerable<char> => s == null || !s.Any();

        public static string ToStringEmptyIfNull(this string s) => s ?? string.Empty;

        public static string StripPrefix(this string s, string prefix, StringComparison comparison = StringComparison.Ordinal)
        {
            return s != null && s.StartsWith(prefix, comparison) ? s.Substring(prefix.Length) : s;
        }

        public static string AddPrefix(this string s, string prefix, StringComparison comparison = StringComparison.Ordinal)
        {
            return s != null && s.StartsWith(prefix, comparison) ? s : prefix + s;
        }

        /// <summary>The part before the first separator, or the whole text when there is none.</summary>
        public static string SplitLeft(this string s, string separator)
        {
            var index = s.IndexOf(separator, StringComparison.Ordinal);
            return index < 0 ? s : s.Substring(0, index);
        }
    }

    public static class ObjectExtensions
    {
        public static T Cast<T>(this object o) where T : class => o as T;

        public static string ToSafeString(this object o) => o?.ToString() ?? string.Empty;

        /// <summary>Sets a property by name, whatever the setter's visibility.</summary>
        public static void SetPropertyValue(this object o, string name, object value)
        {
            o.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(o, value);
        }
    }

    public static class EnumerableExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> items, TKey key)
        {
            return items != null && items.TryGetValue(key, out var value) ? value : default(TValue);
        }

        public static IEnumerable<T> ToEnumerableWithNullCheck<T>(this IEnumerable<T> items) => items ?? Enumerable.Empty<T>();
    }

    public static class JsonExtensions
    {
        public static string SerializeToJson(this object o, Formatting formatting = Formatting.None) => JsonConvert.SerializeObject(o, formatting);

        public static T DeserializeFromJson<T>(this string json) => JsonConvert.DeserializeObject<T>(json);

        public static bool TryDeserializeJson<T>(this string json, out T result)
        {
            try
            {
                result = JsonConvert.DeserializeObject<T>(json);
                return result != null;
            }
            catch (JsonException)
            {
                result = default(T);
                return false;
            }
        }

        public static bool IsValidJson(this string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return false;
            try
            {
                JToken.Parse(json);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }
    }

    public static class UriExtensions
    {
        public static Uri ChangePort(this Uri uri, int port) => new UriBuilder(uri) { Port = port }.Uri;

        public static Uri ChangeScheme(this Uri uri, string scheme) => new UriBuilder(uri) { Scheme = scheme, Port = uri.Port }.Uri;

        public static string GetLeftPart(this Uri uri) => uri.GetLeftPart(UriPartial.Authority);
    }
}
