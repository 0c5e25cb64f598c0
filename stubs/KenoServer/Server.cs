// Stand-in of the game's server (not its code): answers the requests of src/APIHandler.cs and the
// Java side stand-in's sign-in and balance requests on loopback, with accounts, balances and past
// draws kept in memory. Settings: KENO_PORT (default 5080) and KENO_API_KEY (the same key as the
// Java side stand-in's, 32 characters or more).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace KenoServer
{
    public class Server
    {
        public const string DefaultKey = "loopback-stand-in-key-0123456789abcdef";

        class Account
        {
            public string Id, Email, Password, FacebookId;
            public int Points, Tickets;
        }

        /// <summary>Tickets credited for one watched refill ad.</summary>
        public const int TicketsPerAd = 10;
        public const int SignUpPoints = 50;

        static readonly Dictionary<string, string[]> waterfalls = new Dictionary<string, string[]>
        {
            ["Interstitial"] = new[] { "admob", "facebook" },
            ["Refill"] = new[] { "unityads", "admob" },
            ["RefillClose"] = new[] { "facebook" },
        };

        readonly string key;
        readonly JsonNode odds;
        readonly HttpListener listener = new HttpListener();
        readonly List<Account> accounts = new List<Account>();
        readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        readonly List<int[]> pastDraws = new List<int[]>();
        readonly List<(string name, int tickets, int points)> winners = new List<(string, int, int)>();
        readonly object gate = new object();

        public int Port { get; }

        public Server(int port, string key)
        {
            Port = port;
            this.key = key;
            odds = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "odds.json")));
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            var port = int.TryParse(Environment.GetEnvironmentVariable("KENO_PORT"), out var p) ? p : 5080;
            var apiKey = Environment.GetEnvironmentVariable("KENO_API_KEY");
            var server = new Server(port, string.IsNullOrEmpty(apiKey) ? DefaultKey : apiKey);
            server.Start();
            Console.WriteLine("Keno server stand-in on http://127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            int status = 200;
            byte[] reply;
            string contentType = "application/json";
            try
            {
                lock (gate)
                {
                    var path = request.Url.AbsolutePath;
                    if (path == "/v1/announcements/general.png")
                    {
                        reply = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "blank.png"));
                        contentType = "image/png";
                    }
                    else
                    {
                        var answer = Answer(request, path, body);
                        if (answer == null) status = 401;
                        else if (answer is JsonValue) status = 404;
                        reply = Encoding.UTF8.GetBytes((answer ?? Error("unauthorized")).ToJsonString());
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException || e is KeyNotFoundException)
            {
                reply = Encoding.UTF8.GetBytes(Error("bad request").ToJsonString());
            }
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        static JsonObject Success(JsonNode data) => new JsonObject { ["status"] = "success", ["data"] = data };
        static JsonObject Error(string message) => new JsonObject { ["status"] = "error", ["message"] = message };

        /// <summary>The reply; null is a 401 and a bare value a 404.</summary>
        JsonNode Answer(HttpListenerRequest request, string path, string body)
        {
            var query = request.QueryString;
            switch (request.HttpMethod + " " + path)
            {
                case "GET /v1/keno/odds.json":
                    return Success(new JsonObject { ["odds"] = odds.DeepClone() });
                case "GET /v1/keno/resources.json":
                    return Success(Resources());
                case "POST /v1/keno/boards.json":
                    if (!tokens.TryGetValue(query["access_token"] ?? string.Empty, out var player)) return null;
                    return Signed(request, body) ? Board(player, JsonNode.Parse(body)) : Error("bad signature");
                case "POST /v1/keno/ads.json":
                    var adBody = JsonNode.Parse(body);
                    if (!tokens.TryGetValue((string)adBody["access_token"] ?? string.Empty, out var viewer)) return null;
                    if (!Signed(request, body)) return Error("bad signature");
                    viewer.Tickets += TicketsPerAd;
                    return Success(new JsonObject { ["ticket_balance"] = viewer.Tickets });
                case "GET /v1/announcements.json":
                    return Success(new JsonObject
                    {
                        ["announcements"] = new JsonObject
                        {
                            ["default_image"] = "http://" + request.Url.Authority + "/v1/announcements/general.png",
                            ["expiration_date"] = DateTime.UtcNow.Date.AddDays(30).ToString("yyyy-MM-dd"),
                        }
                    });
                case "POST /v1/users/signin":
                    return EmailSignIn(JsonNode.Parse(body));
                case "POST /v1/users/facebook":
                    return FacebookSignIn(JsonNode.Parse(body));
                case "GET /v1/users/me":
                    if (!tokens.TryGetValue(query["access_token"] ?? string.Empty, out var me)) return null;
                    return Success(new JsonObject { ["points"] = me.Points, ["tickets"] = me.Tickets });
            }
            if (request.HttpMethod == "GET" && path.StartsWith("/v3/waterfalls/") && path.EndsWith(".json"))
            {
                var networks = waterfalls.TryGetValue(query["placement"] ?? string.Empty, out var list) ? list : new string[0];
                return Success(new JsonObject { ["waterfall"] = new JsonArray(networks.Select(n => (JsonNode)n).ToArray()) });
            }
            return JsonValue.Create("not found");
        }

        /// <summary>Authorization: Keno followed by the hex HMAC-SHA256 of the body under the key.</summary>
        bool Signed(HttpListenerRequest request, string body)
        {
            var expected = "Keno " + Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(body))).ToLowerInvariant();
            return request.Headers["Authorization"] == expected;
        }

        JsonNode Board(Account player, JsonNode board)
        {
            var picks = board["users_numbers"].AsArray().Select(n => int.Parse((string)n)).ToList();
            int wager = int.Parse((string)board["wager"]);
            if (picks.Count < 1 || picks.Count > 10 || picks.Distinct().Count() != picks.Count || picks.Any(n => n < 1 || n > 80))
                return Error("bad board");
            if (wager < 1 || wager > player.Tickets && wager > player.Points) return Error("wager not within the balance");
            // The board names no currency: tickets stake it when they cover it, else points.
            if (wager <= player.Tickets) player.Tickets -= wager; else player.Points -= wager;

            var pool = Enumerable.Range(1, 80).ToList();
            var drawn = new int[20];
            for (int i = 0; i < drawn.Length; i++)
            {
                int at = RandomNumberGenerator.GetInt32(pool.Count);
                drawn[i] = pool[at];
                pool.RemoveAt(at);
            }
            var matched = picks.Where(drawn.Contains).ToList();
            int ticketsWon = (int)odds["tickets"][picks.Count.ToString()][matched.Count] * wager;
            int pointsWon = (int)odds["points"][picks.Count.ToString()][matched.Count] * wager;
            player.Tickets += ticketsWon;
            player.Points += pointsWon;
            pastDraws.Add(drawn);
            if (ticketsWon > 0 || pointsWon > 0) winners.Add((player.Email.Split('@')[0], ticketsWon, pointsWon));

            var result = new JsonObject
            {
                ["draw_id"] = "D" + pastDraws.Count.ToString("000000"),
                ["winning_numbers"] = Numbers(drawn),
                ["matched_numbers"] = Numbers(matched),
                ["users_numbers"] = Numbers(picks),
                ["awarded_points"] = pointsWon,
                ["awarded_tickets"] = ticketsWon,
            }.ToJsonString();
            return Success(Encrypt("s:" + Encoding.UTF8.GetByteCount(result) + ":\"" + result + "\";\n"));
        }

        static JsonArray Numbers(IEnumerable<int> numbers) => new JsonArray(numbers.Select(n => (JsonNode)n).ToArray());

        /// <summary>base64 of {"iv","value"}: AES-256-CBC with PKCS7 under the first 32 characters of the key.</summary>
        string Encrypt(string plaintext)
        {
            using var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key.Substring(0, 32));
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plaintext), aes.IV, PaddingMode.PKCS7);
            var envelope = new JsonObject { ["iv"] = Convert.ToBase64String(aes.IV), ["value"] = Convert.ToBase64String(cipher) };
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(envelope.ToJsonString()));
        }

        /// <summary>Hot and cold: the most and least drawn numbers of the past draws; the last winning boards.</summary>
        JsonObject Resources()
        {
            var byCount = Enumerable.Range(1, 80).OrderByDescending(n => pastDraws.Count(d => d.Contains(n))).ThenBy(n => n).ToList();
            var recent = new JsonArray();
            foreach (var w in Enumerable.Reverse(winners).Take(10))
                recent.Add(new JsonObject { ["name"] = w.name, ["tickets"] = w.tickets, ["point_value"] = w.points });
            return new JsonObject
            {
                ["high_low"] = new JsonObject { ["hot"] = Numbers(byCount.Take(5)), ["cold"] = Numbers(Enumerable.Reverse(byCount).Take(5)) },
                ["recent_winners"] = recent,
            };
        }

        JsonNode EmailSignIn(JsonNode form)
        {
            string email = (string)form["email"], password = (string)form["password"];
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) return Error("e-mail and password are needed");
            var account = accounts.FirstOrDefault(a => a.Email == email);
            if ((bool)form["register"])
            {
                if (account != null) return Error("this e-mail is taken");
                account = NewAccount(email, SignUpPoints);
                account.Password = password;
            }
            else if (account == null || account.Password != password)
            {
                return Error("wrong e-mail or password");
            }
            return Token(account);
        }

        JsonNode FacebookSignIn(JsonNode form)
        {
            string fbId = (string)form["fb_id"], email = (string)form["email"];
            if (string.IsNullOrEmpty((string)form["fb_token"]) || string.IsNullOrEmpty(fbId)) return Error("no Facebook token");
            var account = accounts.FirstOrDefault(a => a.FacebookId == fbId || (email != null && a.Email == email)) ?? NewAccount(email ?? fbId + "@facebook", 0);
            account.FacebookId = fbId;
            return Token(account);
        }

        Account NewAccount(string email, int points)
        {
            var account = new Account { Id = (accounts.Count + 1).ToString(), Email = email, Points = points };
            accounts.Add(account);
            return account;
        }

        JsonNode Token(Account account)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            tokens[token] = account;
            return Success(new JsonObject { ["access_token"] = token, ["user_id"] = account.Id });
        }
    }
}
