// The platform stand-in's websocket call control: requests with a cseq answered with the same
// cseq, and call state notifications to each party's websockets.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace VeldeDorServer;

public partial class Platform
{
    private const string Event = "sip.call_control_notifications";

    private class Connection
    {
        public WebSocket Socket;
        public readonly SemaphoreSlim Sending = new(1, 1);
    }

    private class Party
    {
        public Account Account;
        public string Number, Tag;
    }

    private class Call
    {
        public int N;
        public Party Caller, Callee;
        public string State;
        public DateTime Start;
        public DateTime? Connected;
    }

    private readonly Dictionary<long, List<Connection>> connections = new();
    private readonly List<Call> calls = new();
    private int lastCall, lastTag;

    public async Task RunSocket(WebSocket socket)
    {
        var connection = new Connection { Socket = socket };
        var buffer = new byte[64 * 1024];
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                using var message = new MemoryStream();
                WebSocketReceiveResult received;
                do
                {
                    received = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                        return;
                    }
                    message.Write(buffer, 0, received.Count);
                } while (!received.EndOfMessage);

                var outbox = new List<(Connection, JsonObject)>();
                outbox.Insert(0, (connection, Handle(connection, JsonNode.Parse(message.ToArray()).AsObject(), outbox)));
                foreach (var (to, json) in outbox)
                    await Send(to, json);
            }
        }
        catch (WebSocketException) { }
        finally
        {
            lock (sync)
                foreach (var list in connections.Values)
                    list.Remove(connection);
        }
    }

    private static async Task Send(Connection to, JsonObject json)
    {
        await to.Sending.WaitAsync();
        try
        {
            if (to.Socket.State == WebSocketState.Open)
                await to.Socket.SendAsync(Encoding.UTF8.GetBytes(json.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (WebSocketException) { }
        finally
        {
            to.Sending.Release();
        }
    }

    private static JsonObject Error(string cseq, string code, string message) => new() {
        ["cseq"] = cseq, ["success"] = 0, ["error"] = new JsonObject { ["code"] = code, ["message"] = message }
    };

    private static JsonObject Success(string cseq, JsonObject result) => new() { ["cseq"] = cseq, ["success"] = 1, ["result"] = result };

    /// <summary>Runs one request and returns its reply; notifications go into outbox.</summary>
    private JsonObject Handle(Connection connection, JsonObject request, List<(Connection, JsonObject)> outbox)
    {
        var cseq = (string)request["cseq"];
        var method = (string)request["method"];
        var p = request["params"] as JsonObject ?? new JsonObject();
        lock (sync)
        {
            var sessionId = (string)request["auth_info"]?["session_id"];
            if (sessionId == null || !sessions.TryGetValue(sessionId, out var me))
                return Error(cseq, "Server.Session.InvalidSession", "Unknown session");
            if (!connections.TryGetValue(me.IAccount, out var mine))
                connections[me.IAccount] = mine = new List<Connection>();
            if (!mine.Contains(connection))
                mine.Add(connection);

            var service = apiVersion == 80 ? "CallControl" : "Account";
            switch (method)
            {
                case "enable_api_notifications":
                    return (string)request["service"] == service
                        ? Success(cseq, new JsonObject { ["success"] = 1 })
                        : Error(cseq, "Server.Service.NotFound", $"No {request["service"]} service at API {apiVersion}");
                case "get_sip_calls_list":
                    var list = calls.SelectMany(c => new[] { c.Caller, c.Callee }.Where(x => x.Account == me).Select(x => (JsonNode)CallInfo(c, x, null)));
                    return Success(cseq, new JsonObject { ["calls_list"] = new JsonArray(list.ToArray()) });
                case "originate_advanced_call" when apiVersion == 80:
                case "originate_call" when apiVersion == 60:
                    var caller = apiVersion == 80
                        ? accounts.FirstOrDefault(a => a.Id == (string)p["caller_id"])
                        : accounts.FirstOrDefault(a => a.IAccount.ToString() == (string)p["i_account"]);
                    if (caller == null)
                        return Error(cseq, "Server.CallControl.UnknownCaller", "Unknown caller");
                    var call = new Call { N = ++lastCall, Caller = NewParty(caller, null) };
                    calls.Add(call);
                    Dial(call, (string)p[apiVersion == 80 ? "callee_id" : "cld"], outbox);
                    return Success(cseq, new JsonObject { ["call"] = new JsonObject { ["id"] = CallId(call), ["tag"] = call.Caller.Tag } });
            }

            var (leg, party) = FindLeg(p["call"]);
            if (leg == null)
                return Error(cseq, "Server.CallControl.CallNotFound", "No such call");
            switch (method)
            {
                case "answer_call" when (string)p["callee_answer_mode"] is not ("CALLEE" or "TRANSFEROR"):
                    return Error(cseq, "Server.CallControl.InvalidAnswerMode", "callee_answer_mode must be CALLEE or TRANSFEROR");
                case "answer_call":
                    leg.Connected = DateTime.UtcNow;
                    SetState(leg, "InProgress", outbox);
                    break;
                case "hold_call":
                    SetState(leg, "OnHold", outbox);
                    break;
                case "unhold_call":
                    SetState(leg, "InProgress", outbox);
                    break;
                case "terminate_call":
                    calls.Remove(leg);
                    Record(leg);
                    Notify(leg, leg.Caller, "Disconnected", outbox);
                    Notify(leg, leg.Callee, "Disconnected", outbox);
                    break;
                case "transfer_call":
                    // The transferring leg ends; the other party now calls cld.
                    var other = Other(leg, party);
                    Notify(leg, party, "Disconnected", outbox);
                    leg.Caller = other;
                    Dial(leg, (string)p["cld"], outbox);
                    break;
                case "join_calls":
                    var (to, joining) = FindLeg(p["to_call"]);
                    if (to == null || to == leg)
                        return Error(cseq, "Server.CallControl.CallNotFound", "No such call to join");
                    // The joining party's legs end; its two other parties are joined in the first call.
                    var first = Other(leg, party);
                    var second = Other(to, joining);
                    calls.Remove(to);
                    Notify(leg, party, "Disconnected", outbox);
                    Notify(to, joining, "Disconnected", outbox);
                    Notify(to, second, "Disconnected", outbox);
                    leg.Caller = first;
                    leg.Callee = NewParty(second.Account, second.Number);
                    leg.Connected = DateTime.UtcNow;
                    SetState(leg, "InProgress", outbox);
                    break;
                default:
                    return Error(cseq, "Server.Method.NotFound", "Unknown method " + method);
            }
            return Success(cseq, new JsonObject { ["success"] = 1 });
        }
    }

    private Party NewParty(Account account, string number) => new() { Account = account, Number = account?.ExtensionId ?? number, Tag = "tag" + ++lastTag };

    private static Party Other(Call call, Party party) => call.Caller == party ? call.Callee : call.Caller;

    private static string CallId(Call call) => call.N + "@localhost";

    /// <summary>The call's caller calls destination: an account (by id or extension) rings, an outside number answers at once.</summary>
    private void Dial(Call call, string destination, List<(Connection, JsonObject)> outbox)
    {
        var callee = accounts.FirstOrDefault(a => a.Id == destination || a.ExtensionId == destination);
        call.Callee = NewParty(callee, destination);
        call.Start = DateTime.UtcNow;
        call.Connected = callee == null ? call.Start : null;
        SetState(call, callee == null ? "InProgress" : "Ringing", outbox);
    }

    private (Call, Party) FindLeg(JsonNode callDto)
    {
        var id = (string)callDto?["id"];
        var tag = (string)callDto?["tag"];
        foreach (var call in calls.Where(c => CallId(c) == id))
            foreach (var party in new[] { call.Caller, call.Callee })
                if (string.Equals(party.Tag, tag, StringComparison.OrdinalIgnoreCase))
                    return (call, party);
        return (null, null);
    }

    private void SetState(Call call, string state, List<(Connection, JsonObject)> outbox)
    {
        call.State = state;
        Notify(call, call.Caller, null, outbox);
        Notify(call, call.Callee, null, outbox);
    }

    private void Notify(Call call, Party party, string state, List<(Connection, JsonObject)> outbox)
    {
        if (party.Account == null || !connections.TryGetValue(party.Account.IAccount, out var list))
            return;
        foreach (var connection in list)
            outbox.Add((connection, new JsonObject {
                ["event"] = Event, ["success"] = 0, ["result"] = new JsonObject { ["call_info"] = CallInfo(call, party, state) }
            }));
    }

    /// <summary>The call as one party sees it: a ringing call is Proceeding to its caller.</summary>
    private static JsonObject CallInfo(Call call, Party party, string state) => new() {
        ["call"] = new JsonObject { ["id"] = CallId(call), ["tag"] = party.Tag },
        ["caller"] = PartyInfo(call.Caller), ["callee"] = PartyInfo(call.Callee),
        ["state"] = state ?? (call.State == "Ringing" && party == call.Caller ? "Proceeding" : call.State),
        ["type"] = "Outbound",
        ["transport_id"] = "transport-" + party.Tag
    };

    private static JsonObject PartyInfo(Party p) => p.Account == null
        ? new JsonObject { ["account_id"] = "?", ["display_id"] = p.Number, ["id"] = p.Number }
        : new JsonObject { ["account_id"] = p.Account.Id, ["display_id"] = p.Account.ExtensionId, ["extension_id"] = p.Account.ExtensionId, ["id"] = p.Account.IAccount.ToString() };

    /// <summary>One record per account party: 0x4 for the caller's outgoing, 0x8 for the callee's incoming.</summary>
    private void Record(Call call)
    {
        var end = DateTime.UtcNow;
        var connect = call.Connected ?? end;
        var cli = call.Caller.Number?.TrimStart('+');
        var cld = call.Callee.Number?.TrimStart('+');
        if (call.Caller.Account != null)
            AddXdr(++lastXdr, call.Caller.Account, cli, cld, 0x4, call.Start, connect, end);
        if (call.Callee.Account != null)
            AddXdr(++lastXdr, call.Callee.Account, cli, cld, 0x8, call.Start, connect, end);
    }
}
