// Stand-in for the hosted telephony platform, which cannot be had here: a small replacement that
// answers what the plug-in sends (REST, the supplementary extension list, user info and websocket
// call control) from the accounts in accounts.json, on one loopback port over https and wss.
// Usage: VeldeDorServer [--port 8445] [--api 80|60] [--cert cert.pem --key key.pem] [--data accounts.json]
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using az;
using VeldeDorServer;

var options = new Dictionary<string, string> {
    ["--port"] = "8445", ["--api"] = "80", ["--data"] = Path.Combine(AppContext.BaseDirectory, "accounts.json")
};
for (var i = 0; i + 1 < args.Length; i += 2)
    options[args[i]] = args[i + 1];

var platform = new Platform(JsonNode.Parse(File.ReadAllText(options["--data"])).AsObject(), int.Parse(options["--api"]));
var certificate = options.ContainsKey("--cert")
    ? X509Certificate2.CreateFromPemFile(options["--cert"], options["--key"])
    : MakeCertificate();

var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k => k.ListenLocalhost(int.Parse(options["--port"]), l => l.UseHttps(certificate)));
var app = builder.Build();

app.UseWebSockets();
app.Use(async (context, next) => {
    if (context.WebSockets.IsWebSocketRequest)
        await platform.RunSocket(await context.WebSockets.AcceptWebSocketAsync());
    else
        await next();
});

// REST: form fields auth_info and json_data, a JSON reply, faults as HTTP 500 with JSON.
app.MapPost("/rest/{service}/{method}", async (HttpContext context, string service, string method) => {
    var form = await context.Request.ReadFormAsync();
    var auth = JsonNode.Parse(form["auth_info"].ToString() is { Length: > 0 } a ? a : "{}");
    var data = JsonNode.Parse(form["json_data"].ToString() is { Length: > 0 } d ? d : "{}").AsObject();
    return Reply(platform.Rest(service + "/" + method, (string)auth?["session_id"], data));
});

app.MapGet("/rest/Session/get_session_data/{sessionId}/{parameters}", (string sessionId) =>
    Reply(platform.Rest("Session/get_session_data", sessionId, new JsonObject())));

app.MapPost("/extensions/extended", async (HttpContext context) => {
    var request = JsonNode.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
    var list = platform.ExtendedExtensions((string)request["session_id"]);
    return list == null ? Results.Unauthorized() : Results.Content(list.ToJsonString(), "application/json");
});

app.MapGet("/" + bl.Z(), (HttpContext context) => {
    var header = context.Request.Headers[bl.z()].ToString();
    var info = header.StartsWith(bl.aA()) ? platform.UserInfo(header.Substring(bl.aA().Length)) : null;
    return info == null ? Results.Unauthorized() : Results.Content(info.ToJsonString(), "application/json");
});

app.Run();

static IResult Reply((JsonObject Body, bool Fault) reply) =>
    Results.Content(reply.Body.ToJsonString(), "application/json", Encoding.UTF8, reply.Fault ? 500 : 200);

static X509Certificate2 MakeCertificate()
{
    using var key = RSA.Create(2048);
    var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    var names = new SubjectAlternativeNameBuilder();
    names.AddDnsName("localhost");
    names.AddIpAddress(IPAddress.Loopback);
    request.CertificateExtensions.Add(names.Build());
    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
    using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
    return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pkcs12), null);
}
