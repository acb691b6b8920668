// Stand-in for the market-data Web API that WebApiDemoClient talks to, which can't be had here.
// Its users, contracts, spots, fundamental products and spot price and volume series are in
// data.json. The token endpoint is a plain sign-in stand-in; every other call needs a valid bearer
// token (401 otherwise). A body is raw deflate when the request asks for deflate.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;

var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!;
var subscriptions = new ConcurrentDictionary<Guid, Subscription>();

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSignalR();
var app = builder.Build();

app.Use(async (context, next) =>
{
    if (context.Request.Path != "/token" && !Tokens.IsValid(Tokens.Of(context)))
    {
        context.Response.StatusCode = 401;
        return;
    }
    await next();
});

app.MapPost("/token", async context =>
{
    var form = await context.Request.ReadFormAsync();
    var user = data["Users"]!.AsArray().FirstOrDefault(u => (string?)u!["Username"] == form["username"]
        && (string?)u["Password"] == form["password"] && (string?)u["ClientId"] == form["client_id"]);
    if (user == null)
    {
        await Reply(context, new { error = "invalid_grant", error_description = "The user name, password or client id is incorrect." }, 400);
        return;
    }
    var token = Guid.NewGuid().ToString("N");
    Tokens.Expiries[token] = DateTime.UtcNow.AddHours(1);
    await Reply(context, new { access_token = token, token_type = "bearer", expires_in = 3600 });
});

app.MapGet("/api/token/valid", context => Reply(context, new { Valid = true }));

JsonNode[] Contracts(Func<JsonNode, bool> select) => data["Contracts"]!.AsArray().Where(c => select(c!)).Select(c => c!).ToArray();
DateTime TradingEnd(JsonNode contract) => DateTime.Parse((string)contract["TradingEnd"]!);

app.MapGet("/api/metadata/contracts/active", context =>
    Reply(context, new { Elements = Contracts(c => TradingEnd(c) >= DateTime.Now) }));
app.MapGet("/api/metadata/contracts/expired", context =>
    Reply(context, new { Elements = Contracts(c => TradingEnd(c) < DateTime.Now) }));
app.MapGet("/api/metadata/contracts", (HttpContext context, string symbolKeys) =>
    Reply(context, new { Elements = Contracts(c => symbolKeys.Split(',').Contains((string?)c["TickerSymbol"])) }));
app.MapGet("/api/metadata/spots", context => Reply(context, new { Elements = data["Spots"] }));
app.MapGet("/api/metadata/fundamentals", context => Reply(context, new { Elements = data["Fundamentals"] }));

app.MapGet("/api/spot/{type}", (HttpContext context, string type, string spotKey) =>
    data[type]?[spotKey] is JsonNode series ? Reply(context, series) : Reply(context, new { Error = "Unknown spot key" }, 404));

app.MapPost("/api/subscriptions/{id:guid}", (HttpContext context, Guid id, string type, string spotKey) =>
{
    if (data[type]?[spotKey] == null)
        return Reply(context, new { Result = "Unknown spot key " + spotKey }, 404);
    var changed = subscriptions.ContainsKey(id);
    subscriptions[id] = new Subscription(Tokens.Of(context)!, type, spotKey);
    return Reply(context, new { Result = (changed ? "Changed to " : "Subscribed to ") + type + " " + spotKey });
});

app.MapDelete("/api/subscriptions/{id:guid}", (HttpContext context, Guid id) =>
    subscriptions.TryRemove(id, out _) ? Reply(context, new { Result = "Stopped" }) : Reply(context, new { Result = "Unknown subscription" }, 404));

app.MapHub<DataHub>("/hub");

// About once a second, each running subscription's next value goes to its token's connections.
var hub = app.Services.GetRequiredService<IHubContext<DataHub>>();
_ = Task.Run(async () =>
{
    while (!app.Lifetime.ApplicationStopping.IsCancellationRequested)
    {
        await Task.Delay(1000);
        foreach (var (id, subscription) in subscriptions)
        {
            var series = data[subscription.Type]![subscription.SpotKey]!.AsArray();
            var value = series[subscription.Next++ % series.Count];
            var message = JsonSerializer.Serialize(new { SubscriptionId = id, subscription.Type, subscription.SpotKey, Value = value });
            await hub.Clients.Group(subscription.Token).SendAsync("Data", message);
        }
    }
});

app.Run();

static async Task Reply(HttpContext context, object? body, int statusCode = 200)
{
    var bytes = JsonSerializer.SerializeToUtf8Bytes(body);
    if (context.Request.Headers.AcceptEncoding.ToString().Contains("deflate"))
    {
        var compressed = new MemoryStream();
        using (var deflate = new DeflateStream(compressed, CompressionLevel.Fastest))
            deflate.Write(bytes);
        bytes = compressed.ToArray();
        context.Response.Headers.ContentEncoding = "deflate";
    }
    context.Response.StatusCode = statusCode;
    context.Response.ContentType = "application/json";
    await context.Response.Body.WriteAsync(bytes);
}

record Subscription(string Token, string Type, string SpotKey)
{
    public int Next { get; set; }
}

static class Tokens
{
    public static readonly ConcurrentDictionary<string, DateTime> Expiries = new();

    // The hub's WebSocket sends the token as access_token in the query.
    public static string? Of(HttpContext context)
    {
        var authorization = context.Request.Headers.Authorization.ToString();
        return authorization.StartsWith("Bearer ") ? authorization[7..] : context.Request.Query["access_token"].FirstOrDefault();
    }

    public static bool IsValid(string? token) => token != null && Expiries.TryGetValue(token, out var expiry) && expiry > DateTime.UtcNow;
}

class DataHub : Hub
{
    public override Task OnConnectedAsync() => Groups.AddToGroupAsync(Context.ConnectionId, Tokens.Of(Context.GetHttpContext()!)!);
}
