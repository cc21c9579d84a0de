// Stand-in for the app's backend servers: the service REST API (events, subscriptions,
// attachments, feedback, closing, push registrations), the sign-in service's token endpoint and
// the global discovery service's user profiles; ASP.NET Core on a loopback address. Its data
// comes from data.json beside it; feedback, closes and registrations change it in memory, so a
// refresh shows them. REST calls need the signed-in user's ID token as bearer token, profile
// look-ups an access token from the token endpoint.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Backend
{
    public class Store
    {
        public Store(JsonObject data) => Data = data;

        public JsonObject Data { get; }

        public List<JsonObject> Registrations { get; } = new List<JsonObject>();

        public HashSet<string> AccessTokens { get; } = new HashSet<string>();

        public JsonObject User(string email) =>
            Data["users"]!.AsArray().Select(u => u!.AsObject()).FirstOrDefault(u => string.Equals((string)u["email"]!, email, StringComparison.OrdinalIgnoreCase));

        public IEnumerable<JsonObject> Events(JsonObject user)
        {
            var machines = user["subscriptions"]!.AsArray().SelectMany(s => s!["assignedMachines"]!.AsArray()).Select(m => (string)m!["tmid"]!).ToHashSet();
            return Data["events"]!.AsArray().Select(e => e!.AsObject()).Where(e => machines.Contains((string)e["machineId"]!));
        }
    }

    public static class Server
    {
        public static WebApplication Create(string url, string? dataFile = null)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            var store = new Store(JsonNode.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")))!.AsObject());
            builder.Services.AddSingleton(store);
            var app = builder.Build();

            app.MapPost("/{tenant}/oauth2/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                // Any non-empty client id and secret get a new bearer token here, with no expiry,
                // whereas a real OAuth 2.0 token endpoint authenticates the client's credentials
                // before issuing a token.
                if (form["grant_type"] != "client_credentials" || string.IsNullOrEmpty(form["client_id"]) || string.IsNullOrEmpty(form["client_secret"]))
                    return Results.BadRequest();
                var token = Guid.NewGuid().ToString("N");
                lock (store)
                    store.AccessTokens.Add(token);
                return Results.Json(new { access_token = token, token_type = "Bearer" });
            });

            app.MapGet("/api/userprofile", (HttpRequest request, string email) =>
            {
                lock (store)
                {
                    if (!store.AccessTokens.Contains(Bearer(request)))
                        return Results.Unauthorized();
                    var user = store.User(email);
                    return user == null ? Results.NotFound() : Json(user);
                }
            });

            var api = app.MapGroup("/{product}/api");
            api.MapGet("check", () => Results.Json(new { DataAccessStatus = 0, BlobStorageStatus = 0, MessagingStatus = 0 }));
            api.MapGet("events", (HttpRequest request, string? closed, string? hash) => Signed(store, request, user =>
                Content(new JsonArray(store.Events(user).Where(e => string.IsNullOrEmpty(closed) || (bool)e["closed"]! == bool.Parse(closed)).Select(e => e.DeepClone()).ToArray()), hash)));
            api.MapGet("events/{id}", (HttpRequest request, int id) => Signed(store, request, user =>
                store.Events(user).FirstOrDefault(e => (int)e["eventId"]! == id) is JsonObject found ? Content(found.DeepClone(), null) : Results.NotFound()));
            api.MapGet("subscriptions", (HttpRequest request, string? hash) => Signed(store, request, user =>
                Content(new JsonArray(user["subscriptions"]!.AsArray().Select(s => (JsonNode)new JsonObject
                {
                    ["id"] = (string)s!["subscriptionId"]!,
                    ["subscriptionId"] = (string)s["subscriptionId"]!,
                    ["name"] = (string)s["name"]!,
                    ["assignedMachines"] = s["assignedMachines"]!.DeepClone(),
                }).ToArray()), hash)));
            api.MapGet("Attachments/{id}/MimeType", (HttpRequest request, int id) => Signed(store, request, user =>
                Attachment(store, id) is JsonObject attachment ? Results.Text((string)attachment["mimetype"]!) : Results.NotFound()));
            api.MapGet("Attachments/{id}/data", (HttpRequest request, int id) => Signed(store, request, user =>
                Attachment(store, id) is JsonObject attachment
                    ? Results.Bytes(Convert.FromBase64String((string)attachment["data"]!), (string)attachment["mimetype"]!)
                    : Results.NotFound()));
            api.MapPut("Feedback/{id?}", (HttpRequest request, JsonObject feedback) => Signed(store, request, user =>
            {
                var evt = store.Events(user).FirstOrDefault(e => (int)e["eventId"]! == (int)feedback["eventId"]!);
                var solution = evt?["lcsRule"]!["solutions"]!.AsArray().FirstOrDefault(s => (int)s!["solutionId"]! == (int)feedback["solutionId"]!);
                if (solution == null)
                    return Results.NotFound();
                evt!["eventSolutions"]!.AsArray().Add(feedback.DeepClone());
                solution["Feedback"]!.AsArray().Add(feedback.DeepClone());
                return Results.Ok();
            }));
            api.MapPost("events/{id}/closed", (HttpRequest request, int id) => Signed(store, request, user => Close(store, user, new[] { id })));
            api.MapPost("events/closed", (HttpRequest request, JsonArray closes) => Signed(store, request, user =>
                Close(store, user, closes.Select(c => (int)c!["eventId"]!).ToArray())));
            api.MapPost("registrations", (HttpRequest request, JsonObject registration) => Signed(store, request, user =>
            {
                store.Registrations.RemoveAll(r => (string?)r["devicetoken"] == (string?)registration["devicetoken"]);
                registration["user"] = (string)user["email"]!;
                store.Registrations.Add(registration);
                return Results.Ok();
            }));
            api.MapDelete("registrations", (HttpRequest request, string devicetoken) => Signed(store, request, user =>
                store.Registrations.RemoveAll(r => (string?)r["devicetoken"] == devicetoken) > 0 ? Results.Ok() : Results.NotFound()));
            return app;
        }

        private static string Bearer(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") ? header.Substring("Bearer ".Length) : string.Empty;
        }

        /// <summary>
        /// Runs the call for the user whose ID token is the bearer token; 401 without one.
        /// </summary>
        private static IResult Signed(Store store, HttpRequest request, Func<JsonObject, IResult> call)
        {
            string? email = null;
            try
            {
                // Only the email claim is read from the token's payload, without checking its
                // signature, issuer, audience or expiry as a real service validating ID tokens
                // does, so any well-formed token whose email matches a user in the data is
                // accepted.
                var payload = Bearer(request).Split('.')[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                email = (string?)JsonNode.Parse(Convert.FromBase64String(payload))?["email"];
            }
            catch (Exception)
            {
            }
            lock (store)
                return store.User(email ?? string.Empty) is JsonObject user ? call(user) : Results.Unauthorized();
        }

        /// <summary>
        /// Wraps content with its hash; content the caller already has (same hash) is not sent.
        /// </summary>
        private static IResult Content(JsonNode content, string? hash)
        {
            var json = content.ToJsonString();
            var current = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
            var present = hash != current;
            return Json(new JsonObject { ["Content"] = present ? content : null, ["ContentIsPresent"] = present, ["Hash"] = current });
        }

        private static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

        private static JsonObject? Attachment(Store store, int id) =>
            store.Data["attachments"]!.AsArray().Select(a => a!.AsObject()).FirstOrDefault(a => (int)a["attachmentId"]! == id);

        private static IResult Close(Store store, JsonObject user, int[] ids)
        {
            var events = store.Events(user).Where(e => ids.Contains((int)e["eventId"]!)).ToList();
            if (events.Count != ids.Length)
                return Results.NotFound();
            foreach (var evt in events)
                evt["closed"] = true;
            return Results.Ok();
        }
    }

    public static class Program
    {
        public static void Main(string[] args) =>
            Server.Create(args.Length > 0 ? args[0] : "http://127.0.0.1:5000").Run();
    }
}
