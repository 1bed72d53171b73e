// Stand-in for Discord's servers (REST API and gateway), on 127.0.0.1 at the port given as the
// first argument. It serves one guild with one text channel, #general, and one human user; each
// line typed on standard input is sent to the bot as that user's message in #general, and each
// message the bot sends is printed on standard output.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

string port = args.Length > 0 ? args[0] : "5005";
const string GuildId = "300000000000000003", ChannelId = "400000000000000004";
JsonObject Human() => new() { ["id"] = "200000000000000002", ["username"] = "alice", ["discriminator"] = "0001" };
JsonObject Bot(string token)
{
    // A bot token's first part is its user id in base64.
    string id = token.Split('.')[0];
    id = Encoding.UTF8.GetString(Convert.FromBase64String(id.PadRight((id.Length + 3) / 4 * 4, '=')));
    return new() { ["id"] = id, ["username"] = "bot", ["discriminator"] = "0000", ["bot"] = true };
}
long lastId = 500000000000000000;
string NewId() => Interlocked.Increment(ref lastId).ToString();
string Now() => DateTimeOffset.UtcNow.ToString("o");
var sessions = new List<Session>();

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls("http://127.0.0.1:" + port);
var app = builder.Build();
app.UseWebSockets();

// Only the URL is returned; Discord's real endpoint also gives the shard count and session start
// limits.
app.MapGet("/api/v10/gateway/bot", () => Results.Json(new { url = $"ws://127.0.0.1:{port}/gateway" }));
// Any token and any channel id are accepted and the message is echoed back, whereas Discord
// answers 401 for a bad token and 404 for an unknown channel.
app.MapPost("/api/v10/channels/{channel}/messages", async (string channel, HttpRequest request) =>
{
    JsonObject sent = (await JsonNode.ParseAsync(request.Body))!.AsObject();
    string content = (string?)sent["content"] ?? "";
    if (content != "") { Console.WriteLine($"[#{channel}] {content}"); }
    var embeds = sent["embeds"]?.AsArray() ?? new JsonArray();
    foreach (var embed in embeds)
    {
        Console.WriteLine($"[#{channel}] embed: {embed?["title"]}: {embed?["description"]}");
    }
    string token = request.Headers.Authorization.ToString().Split(' ').Last();
    return Results.Json(new JsonObject
    {
        ["id"] = NewId(), ["channel_id"] = channel, ["author"] = Bot(token), ["content"] = content,
        ["timestamp"] = Now(), ["embeds"] = embeds.DeepClone()
    });
});
app.Map("/gateway", async (HttpContext context) =>
{
    if (!context.WebSockets.IsWebSocketRequest) { return Results.BadRequest(); }
    var session = new Session(await context.WebSockets.AcceptWebSocketAsync());
    await session.Send(new JsonObject { ["op"] = 10, ["d"] = new JsonObject { ["heartbeat_interval"] = 41250 } });
    try
    {
        for (JsonNode? payload; (payload = await session.Receive()) != null;)
        {
            int op = (int)payload["op"]!;
            // Only heartbeat and identify are handled; unlike Discord, a resume gets no answer and
            // missed heartbeats never close the session.
            if (op == 1) { await session.Send(new JsonObject { ["op"] = 11 }); }
            if (op != 2) { continue; }
            session.MessageContent = (((long?)payload["d"]!["intents"] ?? 0) & (1 << 15)) != 0;
            // The token is not checked here, while Discord closes the gateway for an invalid one.
            JsonObject bot = Bot((string)payload["d"]!["token"]!);
            await session.Dispatch("READY", new JsonObject
            {
                ["v"] = 10, ["user"] = bot, ["session_id"] = Guid.NewGuid().ToString("N"),
                ["guilds"] = new JsonArray(new JsonObject { ["id"] = GuildId, ["unavailable"] = true }),
                ["private_channels"] = new JsonArray()
            });
            JsonObject Member(JsonObject user) => new() { ["user"] = user, ["roles"] = new JsonArray(), ["joined_at"] = Now(), ["deaf"] = false, ["mute"] = false };
            await session.Dispatch("GUILD_CREATE", new JsonObject
            {
                ["id"] = GuildId, ["name"] = "Test guild", ["unavailable"] = false, ["owner_id"] = "200000000000000002", ["member_count"] = 2,
                ["roles"] = new JsonArray(new JsonObject { ["id"] = GuildId, ["name"] = "@everyone", ["permissions"] = "0", ["position"] = 0 }),
                ["channels"] = new JsonArray(new JsonObject { ["id"] = ChannelId, ["type"] = 0, ["name"] = "general", ["position"] = 0 }),
                ["members"] = new JsonArray(Member(bot.DeepClone().AsObject()), Member(Human())),
                ["presences"] = new JsonArray(), ["voice_states"] = new JsonArray(), ["threads"] = new JsonArray(), ["guild_scheduled_events"] = new JsonArray()
            });
            lock (sessions) { sessions.Add(session); }
        }
    }
    finally { lock (sessions) { sessions.Remove(session); } }
    return Results.Empty;
});

new Thread(() =>
{
    for (string? line; (line = Console.ReadLine()) != null;)
    {
        Session[] open;
        lock (sessions) { open = sessions.ToArray(); }
        foreach (var session in open)
        {
            session.Dispatch("MESSAGE_CREATE", new JsonObject
            {
                ["id"] = NewId(), ["channel_id"] = ChannelId, ["guild_id"] = GuildId, ["author"] = Human(),
                ["content"] = session.MessageContent ? line : "", ["timestamp"] = Now()
            }).Wait();
        }
    }
}) { IsBackground = true }.Start();

Console.WriteLine("Discord stand-in listening on http://127.0.0.1:" + port + "/api/v10/");
app.Run();

class Session(WebSocket socket)
{
    private readonly SemaphoreSlim sending = new(1);
    private int sequence;
    public bool MessageContent;

    public async Task Send(JsonObject payload)
    {
        await sending.WaitAsync();
        try { await socket.SendAsync(Encoding.UTF8.GetBytes(payload.ToJsonString()), WebSocketMessageType.Text, true, default); }
        finally { sending.Release(); }
    }

    public Task Dispatch(string type, JsonObject data) =>
        Send(new JsonObject { ["op"] = 0, ["s"] = Interlocked.Increment(ref sequence), ["t"] = type, ["d"] = data });

    public async Task<JsonNode?> Receive()
    {
        var buffer = new byte[4096];
        using var message = new MemoryStream();
        WebSocketReceiveResult result;
        do
        {
            result = await socket.ReceiveAsync(buffer, default);
            if (result.MessageType == WebSocketMessageType.Close) { return null; }
            message.Write(buffer, 0, result.Count);
        } while (!result.EndOfMessage);
        return JsonNode.Parse(message.ToArray());
    }
}
