/*
 * Holds branding settings for the client, each read lazily under its key and falling back to a
 * default when unset, and builds the supplementary client from them. CreateSupplementaryClient
 * picks a proxy for the given environment from a per-environment collection, falls back to the
 * single supplementary proxy setting, applies a prefix, and passes the result together with the
 * REST URL to the new client. The public properties only expose the private fields.
 */
using Device.VeldeDor.Client;
using Device.VeldeDor.Client.Configurations;
using System;
using System.Collections.Specialized;
using UC.Common.Branding;
using UC.Common.Extensions;
using az;

namespace Device.VeldeDor.Helpers
{
	class VeldeDorSafeLazyBrandingValueExtensions
	{
		internal static VeldeDorSupplementaryClient CreateSupplementaryClient(string restUrl, string environmentString)
		{
			// The ?. yields null when the collection is unset, and the NameValueCollection indexer
			// returns null for an absent key, so both cases reach the fallback below.
			var internalSipProxy = SupplementaryProxiesByEnvironment.Value?[environmentString];
			if (internalSipProxy == null)
				internalSipProxy = SupplementaryProxy.Value;

			// Applied after the fallback, so a proxy from either source gets the same prefix
			// handling, with the prefix compared ignoring case.
			internalSipProxy = internalSipProxy.AddPrefix(bl.F(), StringComparison.OrdinalIgnoreCase);

			return new VeldeDorSupplementaryClient(restUrl, internalSipProxy);
		}

		/// <summary>
		/// Read-only views of the fields below; a setting is looked up only when its Value is first
		/// read.
		/// </summary>
		public static UC.Common.Branding.LazyBrandingValue<bool> UseSupplementaryClient => _useSupplementaryClient;
		public static UC.Common.Branding.LazyBrandingValue<string> SupplementaryProxy => _supplementaryProxy;
		public static UC.Common.Branding.LazyBrandingValue<NameValueCollection> SupplementaryProxiesByEnvironment => _supplementaryProxiesByEnvironment;
		public static UC.Common.Branding.LazyBrandingValue<string> DefaultSipProxy => _defaultSipProxy;
		public static UC.Common.Branding.LazyBrandingValue<bool> UseSipProxiesByEnvironment => _useSipProxiesByEnvironment;
		public static UC.Common.Branding.LazyBrandingValue<NameValueCollection> SipProxiesByEnvironment => _sipProxiesByEnvironment;
		public static UC.Common.Branding.LazyBrandingValue<string> MobileClientAnswerMode => _mobileClientAnswerMode;
		public static UC.Common.Branding.LazyBrandingValue<bool> ClickToDialHack => _clickToDialHack;

		/// <summary>
		/// Unset flags default to false, and unset proxies and collections default to null, which
		/// callers treat as absent.
		/// </summary>
		private static readonly LazyBrandingValue<bool>				_useSupplementaryClient = LazyBrandingValue.Optional(bl.f(), false);
		private static readonly LazyBrandingValue<string>			_supplementaryProxy = LazyBrandingValue.Optional<string>(bl.G(), null);
		private static readonly LazyBrandingValue<NameValueCollection>	_supplementaryProxiesByEnvironment = LazyBrandingValue.Optional<NameValueCollection>(bl.g(), null);

		/// <summary>
		/// The per-environment SIP proxy collection is read by the provider's
		/// CheckIfBrandingParameterExists, keyed by the account's environment string.
		/// </summary>
		private static readonly LazyBrandingValue<string>			_defaultSipProxy = LazyBrandingValue.Optional<string>(bl.H(), null);
		private static readonly LazyBrandingValue<bool>				_useSipProxiesByEnvironment = LazyBrandingValue.Optional(bl.h(), false);
		private static readonly LazyBrandingValue<NameValueCollection>	_sipProxiesByEnvironment = LazyBrandingValue.Optional<NameValueCollection>(bl.I(), null);

		/// <summary>
		/// Unlike the settings above, these two use named keys, and the answer mode defaults to
		/// "CALLEE" when unset.
		/// </summary>
		private static readonly LazyBrandingValue<string>			_mobileClientAnswerMode = LazyBrandingValue.Optional<string>(BrandingKeys.VeldeDorMobileClientAnswerMode, "CALLEE");
		private static readonly LazyBrandingValue<bool>				_clickToDialHack = LazyBrandingValue.Optional(BrandingKeys.VeldeDorClickToDialHack, false);
	}
}
