namespace Device.VeldeDor.Client
{
    /// <summary>
    /// Paths of the platform's REST calls, relative to its base URL, and of the supplementary
    /// service's extension list, relative to that service's base URL.
    /// </summary>
    public static class RestApi
    {
        public static string Login() => "/rest/Session/login";

        /// <summary>Followed by the session id and SessionDataParams.</summary>
        public static string GetSessionData() => "/rest/Session/get_session_data/";

        public static string SessionDataParams() => "/{}";

        public static string GetAccountInfo() => "/rest/Account/get_account_info";

        public static string GetAccountsList() => "/rest/Account/get_account_list";

        public static string GetPeersContactList() => "/rest/Account/get_peers_contact_list";

        public static string GetXdrListAction() => "/rest/Account/get_xdr_list";

        public static string GetExtensions() => "/rest/Customer/get_extensions_list";

        public static string GetExtendExtension() => "/extensions/extended";
    }
}
