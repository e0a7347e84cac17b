// Stand-in for the cooperative's mobile API (see Program.cs): one request as the route handlers read it,
// with its caller, body, paging and filters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace Calnorex.ApiServer
{
    /// <summary>
    /// One request as the handlers see it: the caller, the body, the query parameters the app
    /// sends (page, limite, dateMaj, recolte, societes, recherche) and the filters built on them.
    /// </summary>
    public sealed class ApiCall
    {
        private List<long> _societes;

        public ApiCall(HttpContext http, ApiState state)
        {
            Http = http;
            State = state;
        }

        public HttpContext Http { get; }

        public ApiState State { get; }

        /// <summary>The token's user (null on routes without token).</summary>
        public JsonObject User { get; set; }

        /// <summary>The JSON body of a PUT/POST (null when empty).</summary>
        public JsonNode Body { get; set; }

        /// <summary>Status of a successful answer (200 unless a handler changes it).</summary>
        public int Status { get; set; } = 200;

        /// <summary>The envelope's warnings.</summary>
        public Dictionary<string, string> Warnings { get; set; }

        /// <summary>The envelope's informations.</summary>
        public Dictionary<string, string> Informations { get; set; }

        public bool IsTC => (string)User?["profil"] == "TC";

        /// <summary>A query parameter (first value).</summary>
        public string Query(string name) => Http.Request.Query[name].FirstOrDefault();

        public int Page => int.TryParse(Query("page"), out var page) && page > 0 ? page : 1;

        public int Limite => int.TryParse(Query("limite"), out var limite) && limite > 0 ? limite : ApiState.DefaultPageSize;

        /// <summary>dateMaj (yyyy-MM-dd HH:mm:ss); 400 when not a date.</summary>
        public DateTime? DateMaj
        {
            get
            {
                var text = Query("dateMaj");
                if (string.IsNullOrWhiteSpace(text))
                {
                    return null;
                }
                if (DateTime.TryParse(text.Replace('+', ' '), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                {
                    return date;
                }
                throw new ApiError(400, "dateMaj", "Date de mise à jour invalide : " + text);
            }
        }

        /// <summary>A full reload: no dateMaj and the first page.</summary>
        public bool Truncate => DateMaj == null && Page == 1;

        public int? Recolte => LongParam("recolte") is long year ? (int)year : null;

        /// <summary>An optional numeric parameter; 400 when not a number.</summary>
        public long? LongParam(string name)
        {
            var text = Query(name);
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            return long.TryParse(text, out var value) ? value : throw new ApiError(400, name, $"Paramètre {name} invalide : {text}");
        }

        /// <summary>The user's companies.</summary>
        public List<long> UserSocietes => (User?["societes"] as JsonArray)?.Select(x => (long)x).ToList() ?? new List<long>();

        /// <summary>The requested companies (repeated societes), all the user's when none; 400 if one is not his.</summary>
        public List<long> Societes
        {
            get
            {
                if (_societes == null)
                {
                    var asked = Http.Request.Query["societes"].SelectMany(x => x.Split(',', '-', StringSplitOptions.RemoveEmptyEntries)).ToList();
                    var ids = new List<long>();
                    foreach (var text in asked)
                    {
                        ids.Add(long.TryParse(text, out var id) ? id : throw new ApiError(400, "societes", "Société invalide : " + text));
                    }
                    CheckSocietes(ids);
                    _societes = ids.Count > 0 ? ids : UserSocietes;
                }
                return _societes;
            }
        }

        /// <summary>400 unless every id is one of the user's companies.</summary>
        public void CheckSocietes(IEnumerable<long> ids)
        {
            var refused = ids.Except(UserSocietes).ToList();
            if (refused.Count > 0)
            {
                throw new ApiError(400, "societes", "Société non autorisée pour cet utilisateur : " + string.Join(", ", refused));
            }
        }

        /// <summary>True when the row belongs to the requested companies (idSociete or idListeSociete), or to none.</summary>
        public bool InScope(JsonNode row)
        {
            if (row?["idListeSociete"] is JsonArray list && list.Count > 0)
            {
                return list.Any(x => Societes.Contains((long)x));
            }
            return row?["idSociete"] is JsonNode id ? Societes.Contains((long)id) : true;
        }

        /// <summary>True when no recolte is asked or the row is of that harvest year.</summary>
        public bool InYear(JsonNode row) => Recolte == null || row?["recolte"] == null || (long)row["recolte"] == Recolte;

        /// <summary>True when no dateMaj is asked or the row was updated after it.</summary>
        public bool IsNewer(JsonNode row, string key = "dateMaj") => DateMaj == null || ApiState.Date(row, key) > DateMaj;

        /// <summary>True when no recherche is asked or one of the fields contains it (case-insensitive).</summary>
        public bool Found(JsonNode row, params string[] keys)
        {
            var text = Query("recherche");
            return string.IsNullOrWhiteSpace(text) || keys.Any(k => row?[k] is JsonValue v && v.ToString().Contains(text.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The asked page of rows (copies).</summary>
        public JsonArray Paged(IEnumerable<JsonNode> rows) => new JsonArray(rows.Skip((Page - 1) * Limite).Take(Limite).Select(x => x.DeepClone()).ToArray());

        /// <summary>A property of the body.</summary>
        public JsonNode BodyField(string name) => Body?[name];

        /// <summary>A number written the French way (1250,5).</summary>
        public static string FrenchNumber(double value, string format = "0.##") => value.ToString(format, CultureInfo.InvariantCulture).Replace('.', ',');
    }
}
