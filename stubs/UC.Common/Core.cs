// Part of the plain stand-in for the host's framework (UC.Common), which is not available here.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UC.Common.Device;
using UC.Common.OAuth;

namespace UC.Common.Core
{
    public class LoginCredentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Server { get; set; }
        public string CountryPhoneCode { get; set; }
        public OAuthToken AccessToken { get; set; }
    }

    /// <summary>A device the host may load for the user.</summary>
    public class DeviceProfile
    {
        public DeviceProfile(string id) { Id = id; }

        public string Id { get; }
        public string Username { get; set; }
        public string Password { get; set; }
        public DeviceType DeviceType { get; set; }
        public DeviceClass DeviceClass { get; set; }
        public string Extension { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string CountryPhoneCode { get; set; }
        public Dictionary<string, string> CustomData { get; set; } = new Dictionary<string, string>();
    }

    public static class DeviceProfileExtensions
    {
        /// <summary>The host adds its audio settings here; the stand-in has none to add.</summary>
        public static DeviceProfile WithAudioInfo(this DeviceProfile profile) => profile;

        /// <summary>The host adds its network settings here; the stand-in has none to add.</summary>
        public static DeviceProfile WithNetworkInfo(this DeviceProfile profile) => profile;
    }

    public class UserProfile
    {
        public string Name { get; set; }
        public string UserId { get; set; }
        public string Email { get; set; }
        public string Department { get; set; }
        public string InternalTel { get; set; }
        public string ExternalTel { get; set; }
    }

    public enum ControlledFeature { }

    public class Policy
    {
        public string Id { get; set; }
        public ControlledFeature PolicyFeature { get; set; }
        public bool IsActive { get; set; }
    }

    public interface ICredentialsProvider
    {
        string Id { get; }
        Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string providerId, bool auto);
    }

    public interface IProfileProvider
    {
        string Id { get; }
        Task<UserProfile> GetUserProfile(LoginCredentials credentials);
        Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials);
    }

    public interface IPolicyProvider
    {
        event EventHandler PoliciesChanged;
        Task<Policy[]> GetPolicies(LoginCredentials credentials, string partnerId);
    }
}
