// Stand-in for the cooperative's mobile API (see Program.cs): its data (data.json) and what it stores while
// running: tokens, subscriptions, Cérétrace forms and users.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Calnorex.ApiServer
{
    /// <summary>
    /// The server's data (read from data.json) and what it stores while running: tokens,
    /// subscriptions, Cérétrace forms and users. Handlers run under a lock on this object.
    /// </summary>
    public sealed class ApiState
    {
        /// <summary>Page size when the request gives no limite.</summary>
        public const int DefaultPageSize = 50;

        private readonly Dictionary<string, (JsonObject User, DateTime Expiry)> _tokens = new Dictionary<string, (JsonObject, DateTime)>();
        private readonly Dictionary<string, (JsonObject User, DateTime Expiry)> _refreshTokens = new Dictionary<string, (JsonObject, DateTime)>();
        private long _nextId = 900000;

        private ApiState(JsonObject data)
        {
            Data = data;
            TokenLifetime = TimeSpan.FromMinutes((double?)data["tokenMinutes"] ?? 60);
            RefreshTokenLifetime = TimeSpan.FromMinutes((double?)data["refreshTokenMinutes"] ?? 60 * 24 * 30);
        }

        /// <summary>The whole data set; lists are changed in place by PUTs.</summary>
        public JsonObject Data { get; }

        /// <summary>Lifetime of new access tokens (data.json tokenMinutes, default 60 min).</summary>
        public TimeSpan TokenLifetime { get; set; }

        /// <summary>Lifetime of new refresh tokens (data.json refreshTokenMinutes, default 30 days).</summary>
        public TimeSpan RefreshTokenLifetime { get; set; }

        /// <summary>Added to the machine clock: a test moves it forward to make tokens expire.</summary>
        public TimeSpan ClockOffset { get; set; }

        /// <summary>Requests being answered, and when the last answer went out: a test waits for the app to go quiet.</summary>
        public int InFlight;

        public DateTime LastAnswer { get; set; }

        /// <summary>When true, the next PUT answers 500 (then this goes back to false).</summary>
        public bool FailNextPut { get; set; }

        /// <summary>Offer subscriptions received (OfferUpDto bodies).</summary>
        public List<JsonNode> Subscriptions { get; } = new List<JsonNode>();

        /// <summary>Completed Cérétrace forms (CeretraceUpDto bodies of step 2).</summary>
        public List<JsonNode> CeretraceForms { get; } = new List<JsonNode>();

        /// <summary>Cérétrace users added (CeretraceUserUpDto bodies).</summary>
        public List<JsonNode> CeretraceUsers { get; } = new List<JsonNode>();

        /// <summary>The server's clock.</summary>
        public DateTime Now => DateTime.Now + ClockOffset;

        /// <summary>A fresh id for rows the server creates.</summary>
        public long NewId() => ++_nextId;

        /// <summary>Reads the given file, else data.json beside the assembly, else the embedded copy.</summary>
        public static ApiState Load(string dataFile)
        {
            var path = dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            string json;
            if (File.Exists(path))
            {
                json = File.ReadAllText(path);
            }
            else
            {
                using var stream = typeof(ApiState).Assembly.GetManifestResourceStream("ApiServer.data.json");
                json = new StreamReader(stream).ReadToEnd();
            }
            return new ApiState(JsonNode.Parse(json).AsObject());
        }

        /// <summary>A list of the data set (empty when missing).</summary>
        public JsonArray List(string name) => Data[name] as JsonArray ?? new JsonArray();

        /// <summary>Issues a token pair for the user, as LoginDownDto.</summary>
        public JsonObject IssueTokens(JsonObject user)
        {
            var token = RandomToken();
            var refresh = RandomToken();
            var expiry = Now + TokenLifetime;
            var refreshExpiry = Now + RefreshTokenLifetime;
            _tokens[token] = (user, expiry);
            _refreshTokens[refresh] = (user, refreshExpiry);
            return new JsonObject
            {
                ["idUtilisateur"] = user["id"].DeepClone(),
                ["username"] = user["username"].DeepClone(),
                ["idEntite"] = user["idEntite"].DeepClone(),
                ["razDonnees"] = (bool?)user["razDonnees"] ?? false,
                ["token"] = token,
                ["expirationDate"] = Format(expiry),
                ["refreshToken"] = refresh,
                ["refreshTokenExpirationDate"] = Format(refreshExpiry),
                ["recolteEnCours"] = Data["recolteEnCours"].DeepClone()
            };
        }

        /// <summary>Trades a valid refresh token for a new pair; null when unknown or expired.</summary>
        public JsonObject Refresh(string refreshToken)
        {
            if (refreshToken == null || !_refreshTokens.TryGetValue(refreshToken, out var entry) || entry.Expiry < Now)
            {
                return null;
            }
            _refreshTokens.Remove(refreshToken);
            return IssueTokens(entry.User);
        }

        /// <summary>The user of a bearer token; throws 401 (with Token-Expired when expired).</summary>
        public JsonObject UserOf(string authorization)
        {
            var token = authorization?.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) == true ? authorization.Substring(7).Trim() : null;
            if (token == null || !_tokens.TryGetValue(token, out var entry))
            {
                throw new ApiError(401, "auth", "Authentification requise.");
            }
            if (entry.Expiry < Now)
            {
                throw new ApiError(401, "auth", "Session expirée.") { TokenExpired = true };
            }
            return entry.User;
        }

        /// <summary>Date format of the JSON answers.</summary>
        public static string Format(DateTime date) => date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>Reads a date field of a row (null when absent or not a date).</summary>
        public static DateTime? Date(JsonNode row, string key = "dateMaj")
        {
            var text = row?[key]?.GetValue<string>();
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;
        }

        private static string RandomToken() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    /// <summary>Ends a request with a status and an errors envelope.</summary>
    public sealed class ApiError : Exception
    {
        public ApiError(int status, string key, string message) : this(status, new Dictionary<string, string> { [key] = message })
        {
        }

        public ApiError(int status, Dictionary<string, string> errors) : base(string.Join("\n", errors.Values))
        {
            Status = status;
            Errors = errors;
        }

        /// <summary>HTTP status of the answer.</summary>
        public int Status { get; }

        /// <summary>The envelope's errors.</summary>
        public Dictionary<string, string> Errors { get; }

        /// <summary>Adds the Token-Expired: true header.</summary>
        public bool TokenExpired { get; set; }
    }
}
