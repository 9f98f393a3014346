// The platform stand-in's state and rules: accounts, sessions, call records and live calls.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using az;

namespace VeldeDorServer;

public class Account
{
    public string Id, Password, Firstname, Lastname, Email, Phone1, ExtensionId, ExtensionName, PrimaryGroup, H323Password, DefaultExtensionUri;
    public long IAccount, IEnv;
    public string[] Addons;
}

public partial class Platform
{
    private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
    private readonly object sync = new();
    private readonly JsonObject environment, customer;
    private readonly List<Account> accounts = new();
    private readonly List<JsonObject> xdrs = new();
    private readonly Dictionary<string, Account> sessions = new();
    private readonly int apiVersion;
    private long lastXdr = 1000;

    public Platform(JsonObject data, int apiVersion)
    {
        this.apiVersion = apiVersion;
        environment = data["environment"].AsObject();
        customer = data["customer"].AsObject();
        foreach (var a in data["accounts"].AsArray())
            accounts.Add(new Account {
                Id = (string)a["id"], Password = (string)a["password"], IAccount = (long)a["i_account"],
                Firstname = (string)a["firstname"], Lastname = (string)a["lastname"], Email = (string)a["email"],
                Phone1 = (string)a["phone1"], ExtensionId = (string)a["extension_id"], ExtensionName = (string)a["extension_name"],
                PrimaryGroup = (string)a["primary_group"], H323Password = (string)a["h323_password"],
                DefaultExtensionUri = (string)a["default_extension_uri"], IEnv = (long?)a["i_env"] ?? (long)environment["i_env"],
                Addons = a["addons"]?.AsArray().Select(x => (string)x).ToArray() ?? Array.Empty<string>()
            });
        foreach (var x in data["xdrs"].AsArray())
        {
            var connect = DateTime.Parse((string)x["connect_time"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            var disconnect = DateTime.Parse((string)x["disconnect_time"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            AddXdr((long)x["i_xdr"], accounts.First(a => a.Id == (string)x["account"]), (string)x["cli"], (string)x["cld"],
                (long)x["bit_flags"], connect, connect, disconnect);
        }
    }

    private long ICustomer => (long)customer["i_customer"];

    private static (JsonObject, bool) Fault(string code, string text) => (new JsonObject { ["faultcode"] = code, ["faultstring"] = text }, true);

    /// <summary>One REST call; the bool says the reply is a fault (HTTP 500).</summary>
    public (JsonObject Body, bool Fault) Rest(string call, string sessionId, JsonObject data)
    {
        lock (sync)
        {
            if (call == "Session/login")
            {
                var account = accounts.FirstOrDefault(a => a.Id == (string)data["login"]);
                if (account == null)
                    return Fault(bl.al(), "Unknown login");
                if (account.Password != (string)data["password"])
                    return Fault(bl.aL(), "Wrong password");
                var id = Guid.NewGuid().ToString("N");
                sessions[id] = account;
                return (new JsonObject { ["session_id"] = id }, false);
            }

            if (sessionId == null || !sessions.TryGetValue(sessionId, out var me))
                return Fault("Server.Session.InvalidSession", "Unknown session");

            int limit = (int?)data["limit"] ?? int.MaxValue, offset = (int?)data["offset"] ?? 0;
            switch (call)
            {
                case "Session/get_session_data":
                    return (new JsonObject {
                        ["session_id"] = sessionId, ["i_env"] = me.IEnv, ["env_name"] = (string)environment["name"],
                        ["realm"] = (string)environment["realm"], ["user"] = me.Id, ["language"] = "en", ["tz"] = "UTC"
                    }, false);
                case "Account/get_account_info":
                    return (new JsonObject { ["account_info"] = AccountInfo(me) }, false);
                case "Account/get_account_list":
                    var listed = accounts.Where(a => data["i_customer"] == null || (long)data["i_customer"] == ICustomer).ToList();
                    return (new JsonObject {
                        ["account_list"] = new JsonArray(listed.Skip(offset).Take(limit).Select(ListedAccount).ToArray()),
                        ["total"] = listed.Count
                    }, false);
                case "Account/get_peers_contact_list":
                    return (new JsonObject {
                        ["peers_contacts_list"] = new JsonArray(accounts.Where(a => a.ExtensionId != null).Skip(offset).Take(limit).Select(Peer).ToArray())
                    }, false);
                case "Account/get_xdr_list":
                    var from = DateTime.ParseExact((string)data["from_date"], DateFormat, CultureInfo.InvariantCulture);
                    var to = DateTime.ParseExact((string)data["to_date"], DateFormat, CultureInfo.InvariantCulture);
                    var records = xdrs.Where(x => (string)x["account_id"] == me.Id)
                        .Select(x => (Xdr: x, Time: DateTimeOffset.Parse((string)x["bill_time"], CultureInfo.InvariantCulture).UtcDateTime))
                        .Where(x => x.Time >= from && x.Time.AddTicks(-(x.Time.Ticks % TimeSpan.TicksPerSecond)) <= to)
                        .OrderByDescending(x => x.Time).ThenByDescending(x => (long)x.Xdr["i_xdr"])
                        .Skip(offset).Take(limit).Select(x => x.Xdr.DeepClone()).ToArray();
                    return (new JsonObject { ["xdr_list"] = new JsonArray(records) }, false);
                case "Customer/get_extensions_list":
                    var extensions = accounts.Where(a => a.ExtensionId != null).ToList();
                    return (new JsonObject {
                        ["total"] = extensions.Count,
                        ["extensions_list"] = new JsonArray(extensions.Skip(offset).Take(limit).Select(Extension).ToArray())
                    }, false);
                default:
                    return Fault("Server.Method.NotFound", "Unknown method " + call);
            }
        }
    }

    private JsonObject AccountInfo(Account a)
    {
        var features = new JsonArray();
        if (a.DefaultExtensionUri != null)
            features.Add(new JsonObject {
                ["name"] = "DefaultExtension", ["flag_value"] = "Y", ["effective_flag_value"] = "Y",
                ["attributes"] = new JsonArray(new JsonObject {
                    ["name"] = "Uri", ["values"] = new JsonArray(a.DefaultExtensionUri), ["effective_values"] = new JsonArray(a.DefaultExtensionUri)
                })
            });
        return new JsonObject {
            ["i_account"] = a.IAccount.ToString(), ["id"] = a.Id, ["login"] = a.Id, ["firstname"] = a.Firstname, ["lastname"] = a.Lastname,
            ["phone1"] = a.Phone1, ["subscriber_email"] = a.Email, ["h323_password"] = a.H323Password,
            ["i_customer"] = ICustomer, ["customer_name"] = (string)customer["name"], ["companyname"] = (string)customer["name"],
            ["assigned_addons"] = new JsonArray(a.Addons.Select(x => (JsonNode)new JsonObject { ["end_user_name"] = x }).ToArray()),
            ["service_features"] = features
        };
    }

    private JsonNode ListedAccount(Account a) => new JsonObject {
        ["id"] = a.Id, ["login"] = a.Id, ["i_account"] = a.IAccount, ["firstname"] = a.Firstname, ["lastname"] = a.Lastname,
        ["email"] = a.Email, ["phone1"] = a.Phone1, ["i_customer"] = ICustomer,
        ["extension_id"] = a.ExtensionId == null ? null : long.Parse(a.ExtensionId), ["extension_name"] = a.ExtensionName
    };

    private JsonNode Peer(Account a) => new JsonObject {
        ["account_id"] = a.Id, ["i_account"] = a.IAccount.ToString(), ["firstname"] = a.Firstname, ["lastname"] = a.Lastname,
        ["email"] = a.Email, ["extension_id"] = a.ExtensionId, ["extension_name"] = a.ExtensionName,
        ["primary_group_name"] = a.PrimaryGroup, ["companyname"] = (string)customer["name"]
    };

    private JsonObject Extension(Account a) => new JsonObject {
        ["id"] = a.ExtensionId, ["name"] = a.ExtensionName, ["lastname"] = a.Lastname, ["account_id"] = a.Id,
        ["i_account"] = a.IAccount, ["i_customer"] = ICustomer, ["type"] = "Account", ["primary_group_name"] = a.PrimaryGroup
    };

    /// <summary>The supplementary service's list: the customer's extensions with the account emails; null for an unknown session.</summary>
    public JsonArray ExtendedExtensions(string sessionId)
    {
        lock (sync)
        {
            if (sessionId == null || !sessions.ContainsKey(sessionId))
                return null;
            return new JsonArray(accounts.Where(a => a.ExtensionId != null).Select(a => (JsonNode)new JsonObject {
                ["extension"] = Extension(a), ["account_email"] = a.Email, ["email"] = a.Email
            }).ToArray());
        }
    }

    /// <summary>The account named by the token's subject claim, or null.</summary>
    public JsonObject UserInfo(string jwt)
    {
        var parts = jwt.Split('.');
        if (parts.Length < 2)
            return null;
        var payload = parts[1].Replace('-', '+').Replace('_', '/');
        payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
        var subject = (string)JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))?["sub"];
        var a = accounts.FirstOrDefault(x => x.Id == subject);
        return a == null ? null : new JsonObject {
            ["i_env"] = a.IEnv, ["i_account"] = a.IAccount, ["i_customer"] = ICustomer, ["account_id"] = a.Id,
            ["addon_products"] = new JsonArray(a.Addons.Select(x => (JsonNode)x).ToArray()),
            ["credentials"] = new JsonObject { ["webLogin"] = a.Id, ["webPassword"] = a.Password }
        };
    }

    /// <summary>A call record; never answered when connect equals disconnect.</summary>
    private void AddXdr(long id, Account a, string cli, string cld, long flags, DateTime bill, DateTime connect, DateTime disconnect)
    {
        xdrs.Add(new JsonObject {
            ["i_xdr"] = id, ["account_id"] = a.Id, ["i_account"] = a.IAccount, ["i_customer"] = ICustomer,
            ["CLI"] = cli, ["CLD"] = cld, ["bit_flags"] = flags,
            ["bill_time"] = bill.ToString("o"), ["connect_time"] = connect.ToString("o"), ["disconnect_time"] = disconnect.ToString("o"),
            ["unix_connect_time"] = new DateTimeOffset(connect).ToUnixTimeSeconds(),
            ["unix_disconnect_time"] = new DateTimeOffset(disconnect).ToUnixTimeSeconds(),
            ["charged_quantity"] = (long)Math.Ceiling((disconnect - connect).TotalSeconds)
        });
    }
}
