/*
 * Answers profile and policy queries for a login by resolving the account through the REST client
 * and deriving device and user profiles from it. GetDeviceProfiles and GetUserProfile both start
 * with GetAccountInfo, which takes a lock per username/server key and shares a dictionary cache
 * between callers. A branding flag decides whether the extension comes from the supplementary
 * client or from the peers contact list. Both profile methods then choose the SIP proxy by the
 * account's environment. Policies are fixed and need no account lookup.
 */
using Device.VeldeDor.Client;
using Device.VeldeDor.Client.Exceptions;
using Device.VeldeDor.Client.Extensions;
using Device.VeldeDor.Client.RestDTO;
using Device.VeldeDor.Client.SupplementaryDTO;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UC.Common.Branding;
using UC.Common.Core;
using UC.Common.Device;
using UC.Common.Exceptions;
using UC.Common.Extensions;
using UC.Common.Logging;
using UC.Common.Misc;
using Device.VeldeDor.Helpers;
using az;

namespace Device.VeldeDor
{
	/// <summary>
	/// Supplies user, device and policy data for the billing platform, resolving each account once
	/// per process and password and reusing the cached result.
	/// </summary>
	public class VeldeDorProvider : IProfileProvider, IPolicyProvider
	{
		/// <summary>
		/// Locked per account key in GetAccountInfo, so a second caller for the same key waits and
		/// then finds the first caller's cached entry.
		/// </summary>
		private readonly AsyncDuplicateLock _asyncDuplicateLock = new AsyncDuplicateLock();
		/// <summary>
		/// Keyed by username and server; in this class entries are only added or overwritten, and a
		/// password mismatch forces a lookup that replaces the entry.
		/// </summary>
		private readonly ConcurrentDictionary<string, AccountInfoViewModel> _cacheUserInfoResolver = new ConcurrentDictionary<string, AccountInfoViewModel>();

		public string Id
		{
			get
			{
				return bl.D();
			}
		}

		public event EventHandler PoliciesChanged;

		public const string VeldeDorEnvironmentString   = "VeldeDorEnvironmentString";
		public const string VeldeDorProxyString		    = "VeldeDorProxyString";
		public const string VeldeDorTeamsAddonString    = "VeldeDorTeamsAddonString";

		public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Bundles the account response with the fields looked up after it; GetAccountInfo sets
		/// Password and SessionData just before caching.
		/// </summary>
		private class AccountInfoViewModel
		{
			private readonly AccountInfoResponseDto _accoutInfo;
			public AccountInfoViewModel(AccountInfoResponseDto accoutInfo)
			{
				_accoutInfo = accoutInfo;
			}

			public AccountInfoResponseDto AccountInfo { get => _accoutInfo; }
			public string Extension { get; set; }
			public string Email { get; set; }
			public string PrimaryGroupName { get; set; }
			public string Password { get; set; }
			public SessionDataResponseDto SessionData { get; set; }
		}

		/// <summary>
		/// Returns the cached view model when present for the same password; otherwise signs in, reads
		/// the account, its session data and its extension, and caches the result only on success.
		/// </summary>
		private async Task<AccountInfoViewModel> GetAccountInfo(LoginCredentials d)
		{
			var uniqueIdPrefix = d.Username + bl.ak() + d.Server;

			using (await _asyncDuplicateLock.LockAsync(uniqueIdPrefix))
			{
				AccountInfoViewModel v;
				// A hit also needs an equal password, so after a password change the old entry is
				// not served and a fresh sign-in runs.
				if (_cacheUserInfoResolver.TryGetValue(uniqueIdPrefix, out v) && v.Password == d.Password)
					return v;

				try
				{
					// The client is disposed at the end of this block, so every call that uses its
					// session id happens inside it.
					using (var restClient = await VeldeDorRestClient.Create(d.Username, d.Password, d.Server, null))
					{
						var veldeDorSessionDataDto = await restClient.GetSessionData();
						var accoutInfo = await restClient.GetAccountInfo();

						if (VeldeDorSafeLazyBrandingValueExtensions.UseSupplementaryClient.Value)
						{
							using (var supClient = VeldeDorSafeLazyBrandingValueExtensions.CreateSupplementaryClient(restClient.BaseUrl, veldeDorSessionDataDto.IEnv.ToString()))
							{
								var extensions = await supClient.GetExtensionsList(restClient.SessionId, veldeDorSessionDataDto.IEnv.ToString(),
									accoutInfo.Info.Id);
								// When no entry matches the account id, the ?. chains below leave
								// extension, email and group null.
								var myExtension = extensions.ToEnumerableWithNullCheck().FirstOrDefault(x => x.Extension.AccountId == accoutInfo.Info.Id);

								v = new AccountInfoViewModel(accoutInfo)
								{
									Extension = myExtension?.Extension?.Id,
									Email = myExtension?.AccountEmail,
									PrimaryGroupName = myExtension?.Extension?.PrimaryGroupName
								};
							}
						}
						else
						{
							// Only one page is read: offset 0 with at most 250 peers that have
							// extensions, so an account outside that page ends up with a null
							// extension.
							var peersArray = await restClient.GetPeersContactList(new GetPeersContactListRequestDto()
							{
								Limit = 250,
								Offset = 0,
								IAccount = accoutInfo.Info.IAccount,
								OnlyWithExtensions = 1
							});
							var myExtension = peersArray.PeersContactsList.ToEnumerableWithNullCheck()
								.FirstOrDefault(x => x.AccountId == accoutInfo.Info.Id);
							v = new AccountInfoViewModel(accoutInfo)
							{
								Extension = myExtension?.ExtensionId,
								Email = myExtension?.Email,
								PrimaryGroupName = myExtension?.PrimaryGroupName
							};
						}

						// Set after either branch so the cached entry holds the password compared
						// on the next call and the session data the profile methods read.
						v.Password = d.Password;
						v.SessionData = veldeDorSessionDataDto;
						_cacheUserInfoResolver[uniqueIdPrefix] = v;
						return v;
					}
				}
				catch (Exception ex)
				{
					// Two client error codes, compared ignoring case, become a bad-credentials
					// failure that wraps the original; any other error is rethrown unchanged, and
					// in both cases nothing is cached.
					if (ex is PortaClientException clientException
						&& (clientException.Code.Equals(bl.aL(), StringComparison.OrdinalIgnoreCase) || clientException.Code.Equals(bl.al(), StringComparison.OrdinalIgnoreCase)))
					{
						throw new AuthoritiveFailureException(AuthoritiveFailureException.FailureType.BadCredentials, clientException);
					}

					throw;
				}
			}
		}

		/// <summary>
		/// Returns the environment's entry from the branding collection, or the general SIP proxy
		/// setting when the collection is unset or has no entry for it.
		/// </summary>
		private string CheckIfBrandingParameterExists(string paramName)
		{
			var returnVal = VeldeDorSafeLazyBrandingValueExtensions.SipProxiesByEnvironment.Value?[paramName];
			if (returnVal == null)
				returnVal = Branding.Sip.Proxy.Value;
			return returnVal;
		}
		/// <summary>
		/// Always returns the generic profile. It adds an H.323 softphone profile when the account
		/// has an H.323 password, and a Teams profile when an assigned add-on's end-user name
		/// equals the branding string, so the result holds one to three profiles.
		/// </summary>
		public async Task<DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials)
		{
			var viewModel = await GetAccountInfo(credentials);
			// The session data of this account's own lookup, cached with it.
			var veldeDorEnvString = viewModel.SessionData.IEnv.ToString();
			// A missing extension is replaced by a fixed fallback, the same one GetUserProfile
			// uses.
			var extensionString = (viewModel.Extension ?? bl.aM());
			var returnArray = new List<DeviceProfile>();

			var discoveryValue = Branding.Current.GetString(bl.am());
			var anyH323 = !viewModel.AccountInfo.Info.H323Password.IsNullOrEmpty();
			var anyTeams = viewModel.AccountInfo.Info.AssignedAddons.Any(d => d.EndUserName == discoveryValue);
			var internalSipProxy = CheckIfBrandingParameterExists(veldeDorEnvString);

			returnArray.Add(new DeviceProfile(bl.aN())
			{
				Username = credentials.Username,
				Password = credentials.Password,
				DeviceType = DeviceType.Cisco,
				DeviceClass = DeviceClass.Generic,
				Extension = extensionString,
				Server = credentials.Server,
				CustomData =
				{
					{bl.C(), internalSipProxy},
					{bl.c(), veldeDorEnvString}
				}
			});

			if (anyH323)
			{
				// The softphone signs in with the account's login and H.323 password, not the
				// user's credentials, and registers at the environment's SIP proxy on the branding
				// SIP port.
				returnArray.Add(new DeviceProfile(bl.an())
				{
					Username = viewModel.AccountInfo.Info.Login,
					Password = viewModel.AccountInfo.Info.H323Password,
					DeviceClass = DeviceClass.Softphone,
					DeviceType = DeviceType.H323,
					Extension = viewModel.AccountInfo.Info.Login,
					CountryPhoneCode = credentials.CountryPhoneCode,
					Server = internalSipProxy,
					Port = Branding.Sip.Port.Value,
					CustomData = new Dictionary<string, string>
					{
						{bl.aO(), Branding.Sip.TransportType.Value.ToSafeString()}
					}
				}.WithAudioInfo().WithNetworkInfo());
			}

			if (anyTeams)
			{
				// This profile carries no password or server, only the user name and the
				// extension.
				returnArray.Add(new DeviceProfile(bl.ao())
				{
					DeviceType = DeviceType.Teams,
					DeviceClass = DeviceClass.Any,
					Extension = extensionString,
					Username = credentials.Username,
				});
			}

			return returnArray.ToArray();
		}

		public async Task<UserProfile> GetUserProfile(LoginCredentials credentials)
		{
			var viewModel = await GetAccountInfo(credentials);
			var veldeDorEnvString = viewModel.SessionData.IEnv.ToString();
			var internalSipProxy = CheckIfBrandingParameterExists(veldeDorEnvString);

			var (name, externalTel, accountId) = DtoExtensions.GetNameAndNumberAndId(viewModel.AccountInfo);
			var extension = viewModel.Extension ?? bl.aM();
			// Built with the same separator as the cache key, so the same account reached through
			// two different proxies gets two different user ids.
			var userId = accountId + bl.ak() + internalSipProxy;

			return new UserProfile
			{
				Name			= name,
				UserId			= userId,
				Email			= viewModel.Email,
				Department		= viewModel.PrimaryGroupName,
				InternalTel		= extension,
				ExternalTel		= externalTel
			};
		}

		/// <summary>
		/// Returns three fixed policies, each inactive, without using the credentials or partner id
		/// and without contacting the server.
		/// </summary>
		public Task<Policy[]> GetPolicies(LoginCredentials credentials, string partnerId)
		{
			return Task.FromResult(new List<Policy>
			{
				new Policy()
				{
					Id				= bl.d(),
					PolicyFeature	= (ControlledFeature)16,
					IsActive		= false
				},
				new Policy()
				{
					Id				= bl.E(),
					PolicyFeature	= (ControlledFeature)1,
					IsActive		= false
				},
				new Policy()
				{
					Id				= bl.e(),
					PolicyFeature	= (ControlledFeature)38,
					IsActive		= false
				},
			}.ToArray());
		}
	}
}
