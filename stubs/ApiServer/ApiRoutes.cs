// Stand-in for the cooperative's mobile API (see Program.cs): the route table, the JSON envelope, the token
// check, and the log in, token refresh, password reset, update check, rights and update-dates routes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Calnorex.ApiServer
{
    /// <summary>
    /// Route table, envelope and auth. Handlers return a JsonNode (the envelope's result), a
    /// <see cref="RawAnswer"/> (a JSON string or a file body) or throw <see cref="ApiError"/>.
    /// </summary>
    public static class ApiRoutes
    {
        private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>Maps every route the app calls.</summary>
        public static void Map(WebApplication app)
        {
            var state = app.Services.GetRequiredService<ApiState>();
            app.MapPost("/api/Auth", ctx => Run(ctx, state, false, false, Login));
            app.MapPost("/api/Auth/refresh", ctx => Run(ctx, state, false, false, Refresh));
            app.MapGet("/api/Auth/ResetPassword", ctx => Run(ctx, state, false, false, ResetPassword));

            void Get(string path, Func<ApiCall, object> handler, bool tcOnly = false) =>
                app.MapGet("/{idEntite}/api/" + path, ctx => Run(ctx, state, true, tcOnly, handler));
            void Put(string path, Func<ApiCall, object> handler) =>
                app.MapPut("/{idEntite}/api/" + path, ctx => Run(ctx, state, true, false, handler));

            Get("MajApp", MajApp);
            Get("Identification", Identification);
            Get("datesMaj", DatesMaj);
            Get("Documents", Documents.Download);
            ListRoutes.Map(Get);
            OfferRoutes.Map(Get, Put);
            CeretraceRoutes.Map(Get, Put);
        }

        private static async Task Run(HttpContext ctx, ApiState state, bool needsToken, bool tcOnly, Func<ApiCall, object> handler)
        {
            var call = new ApiCall(ctx, state);
            object answer;
            Dictionary<string, string> errors = null;
            try
            {
                var text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                try
                {
                    call.Body = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
                }
                catch (JsonException e)
                {
                    throw new ApiError(400, "body", "Corps JSON invalide : " + e.Message);
                }
                lock (state)
                {
                    if (needsToken)
                    {
                        call.User = state.UserOf(ctx.Request.Headers.Authorization.FirstOrDefault());
                        if ((string)ctx.Request.RouteValues["idEntite"] != call.User["idEntite"].ToString())
                        {
                            throw new ApiError(404, "idEntite", "Entité inconnue : " + ctx.Request.RouteValues["idEntite"]);
                        }
                        if (tcOnly && !call.IsTC)
                        {
                            throw new ApiError(401, "profil", "Réservé aux technico-commerciaux.");
                        }
                    }
                    if (HttpMethods.IsPut(ctx.Request.Method) && state.FailNextPut)
                    {
                        state.FailNextPut = false;
                        throw new ApiError(500, "serveur", "Erreur du serveur (demandée par le test).");
                    }
                    answer = handler(call);
                }
            }
            catch (ApiError e)
            {
                if (e.TokenExpired)
                {
                    ctx.Response.Headers["Token-Expired"] = "true";
                }
                call.Status = e.Status;
                errors = e.Errors;
                answer = null;
            }
            catch (Exception e)
            {
                call.Status = 500;
                errors = new Dictionary<string, string> { ["serveur"] = e.GetType().Name + " : " + e.Message };
                answer = null;
            }

            ctx.Response.StatusCode = call.Status;
            if (answer is RawAnswer raw)
            {
                ctx.Response.ContentType = raw.ContentType;
                await ctx.Response.Body.WriteAsync(raw.Bytes);
                return;
            }
            var envelope = new JsonObject
            {
                ["errors"] = Dict(errors),
                ["warnings"] = Dict(call.Warnings),
                ["informations"] = Dict(call.Informations),
                ["result"] = answer as JsonNode
            };
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(envelope.ToJsonString(_json));
        }

        private static JsonObject Dict(Dictionary<string, string> values) =>
            values == null || values.Count == 0 ? null : new JsonObject(values.Select(x => KeyValuePair.Create(x.Key, (JsonNode)x.Value)));

        /// <summary>A JSON-quoted string as the whole body (answers the app reads raw).</summary>
        public static RawAnswer Message(string text) =>
            new RawAnswer("application/json; charset=utf-8", System.Text.Encoding.UTF8.GetBytes(JsonSerializer.Serialize(text, _json)));

        private static object Login(ApiCall c)
        {
            var username = (string)c.BodyField("username");
            var password = (string)c.BodyField("password");
            var user = c.State.List("utilisateurs").OfType<JsonObject>()
                .FirstOrDefault(u => string.Equals((string)u["username"], username, StringComparison.OrdinalIgnoreCase));
            if (user == null || (string)user["password"] != password)
            {
                throw new ApiError(401, "login", "Identifiant ou mot de passe incorrect.");
            }
            return c.State.IssueTokens(user);
        }

        private static object Refresh(ApiCall c) =>
            c.State.Refresh((string)c.BodyField("refreshToken")) ?? throw new ApiError(401, "refreshToken", "Jeton de renouvellement inconnu ou expiré.");

        private static object ResetPassword(ApiCall c)
        {
            var identifiant = c.Query("identifiant")?.Trim();
            var user = c.State.List("utilisateurs").FirstOrDefault(u => !string.IsNullOrEmpty(identifiant)
                && (string.Equals((string)u["email"], identifiant, StringComparison.OrdinalIgnoreCase) || string.Equals((string)u["username"], identifiant, StringComparison.OrdinalIgnoreCase)));
            if (user == null)
            {
                throw new ApiError(400, "identifiant", "Aucun compte ne correspond à cet identifiant ou à cette adresse e-mail.");
            }
            c.Informations = new Dictionary<string, string> { ["identifiant"] = "Un e-mail de réinitialisation a été envoyé à " + user["email"] + "." };
            return null;
        }

        private static object MajApp(ApiCall c)
        {
            var versions = c.State.Data["versions"];
            if (!Version.TryParse(c.Query("version"), out var current))
            {
                throw new ApiError(400, "version", "Version de l'application invalide : " + c.Query("version"));
            }
            var minimum = Version.Parse((string)versions["minimum"]);
            var latest = Version.Parse((string)versions["derniere"]);
            c.Status = current < minimum ? 426 : current < latest ? 202 : 200;
            return new JsonObject
            {
                ["version"] = latest.ToString(),
                ["environnement"] = c.Query("environnement"),
                ["identite"] = c.User["idEntite"].ToString()
            };
        }

        /// <summary>The user's profile and rights; they don't depend on the company asked for, which may still be a previous session's.</summary>
        private static object Identification(ApiCall c)
        {
            return new JsonObject { ["profil"] = c.User["profil"].DeepClone(), ["droits"] = c.User["droits"].DeepClone() };
        }

        /// <summary>The newest dateMaj per data type, in the vocabulary of the app's SyncService.</summary>
        private static object DatesMaj(ApiCall c)
        {
            var s = c.State;
            IEnumerable<JsonNode> Refs(string type) => s.List("referentiels").Where(r => string.Equals((string)r["type"], type, StringComparison.OrdinalIgnoreCase) && c.InScope(r));
            IEnumerable<JsonNode> Cards(string zone) => s.List("cartes").Where(r => (string)r["zone"] == zone && c.InScope(r));
            var offerItems = s.Data["offres"]["cultures"].AsArray().SelectMany(x => x["groupes"].AsArray()).SelectMany(g => g["items"].AsArray()).Where(c.InScope);
            var types = new List<(string, IEnumerable<JsonNode>)>
            {
                ("societe", s.List("societes").Where(x => c.UserSocietes.Contains((long)x["id"]))),
                ("referencecotation", s.List("referencesCotation")),
                ("culture", Refs("culture")), ("action", Refs("action")), ("typeproprieteoffre", Refs("typeProprieteOffre")),
                ("typeoffre", Refs("typeOffre")), ("typeproduit", Refs("typeProduit")),
                ("commune", Refs("commune")), ("site", Refs("site")), ("filiere", Refs("filiere")),
                ("parcelle", s.List("parcelles").Where(c.InScope)),
                ("produit", s.List("produits")),
                ("accueil", Cards("carrousel").Concat(s.List("cotations"))),
                ("cotations", s.List("cotations")),
                ("contrats", s.List("contrats").Where(c.InScope).Select(x => x["item"])),
                ("livraisons", s.List("livraisons").Where(c.InScope)),
                ("offres", offerItems),
                ("operations", s.List("operations").Where(c.InScope).Select(x => x["item"])),
                ("synthese", s.List("syntheses").Where(c.InScope)),
                ("mesdonnees", Cards("mesDonnees")),
                ("actus", ListRoutes.News(c))
            };
            if (c.IsTC)
            {
                types.Add(("feuilleprix", new[] { s.Data["feuillePrix"] }));
                types.Add(("marges", new[] { s.Data["marges"] }));
            }
            return new JsonObject
            {
                ["liste"] = new JsonArray(types.Select(t => (JsonNode)new JsonObject
                {
                    ["type"] = t.Item1,
                    ["dateMaj"] = t.Item2.Select(x => ApiState.Date(x)).Max() is DateTime d ? ApiState.Format(d) : null
                }).ToArray())
            };
        }
    }

    /// <summary>A body sent as is (raw JSON string or file).</summary>
    public sealed record RawAnswer(string ContentType, byte[] Bytes);
}
