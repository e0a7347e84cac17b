// Stand-in for the cooperative's mobile API (see Program.cs): the read-only lists (references, companies,
// cards, home, quotations, contracts, deliveries, summaries, futures operations, price sheet, margins).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Calnorex.ApiServer
{
    /// <summary>
    /// The read-only lists: references, companies, cards, home, quotations, contracts,
    /// deliveries, summaries, futures operations, price sheet and margins.
    /// </summary>
    public static class ListRoutes
    {
        private static readonly string[] _referenceTypes = { "culture", "action", "typeOffre", "typeProprieteOffre", "typeProduit", "commune", "site", "filiere" };

        public static void Map(Action<string, Func<ApiCall, object>, bool> get)
        {
            get("Referentiel", Referentiel, false);
            get("Produit/Reference", c => References(c, c.State.List("produits").Where(r => c.IsNewer(r) && c.Found(r, "libelle"))), false);
            get("Cotation/Reference", c => References(c, c.State.List("referencesCotation").Where(r => c.IsNewer(r))), false);
            get("Parcelle/Reference", c => References(c, c.State.List("parcelles")
                .Where(r => c.InScope(r) && c.InYear(r) && c.IsNewer(r) && c.Found(r, "libelle", "libelleSecondaire"))), false);
            get("Variete", Varietes, false);
            get("Societe", Societes, false);
            get("cartes", Cards, false);
            get("mesDonnees", c => new JsonObject
            {
                ["truncate"] = true,
                ["dateMaj"] = ApiState.Format(c.State.Now),
                ["cartes"] = new JsonArray(Zone(c, "mesDonnees").Select(x => x.DeepClone()).ToArray())
            }, false);
            get("accueil", Home, false);
            get("Cotation", c => Quotations(c, null), false);
            get("Cotation/{idCotation}", c => Quotations(c, (string)c.Http.Request.RouteValues["idCotation"]), false);
            get("Contrat", c => Contracts(c, c.State.List("contrats").Where(r => c.InScope(r) && c.InYear(r) && c.IsNewer(r["item"]))), false);
            get("Contrat/TC", c => Contracts(c, c.State.List("contrats").Where(r => c.InScope(r) && c.IsNewer(r["item"]))), true);
            get("Livraison", c => Deliveries(c, c.State.List("livraisons").Where(r => c.InScope(r) && c.InYear(r) && c.IsNewer(r))), false);
            get("Livraison/TC", c => Deliveries(c, c.State.List("livraisons").Where(r => c.InScope(r) && c.IsNewer(r)).Select(r => ForTrader(c, r))), true);
            get("synthese", c => new JsonObject
            {
                ["truncate"] = true,
                ["cartes"] = new JsonArray(c.State.List("syntheses").Where(r => c.InScope(r) && c.InYear(r)).Select(x => x.DeepClone()).ToArray()),
                ["dateMaj"] = ApiState.Format(c.State.Now)
            }, false);
            get("OperationTerme", Operations, false);
            get("TCOnly/FeuillePrix", c => new JsonObject
            {
                ["truncate"] = c.Page == 1,
                ["libelleAlerte"] = c.State.Data["feuillePrix"]["libelleAlerte"]?.DeepClone(),
                ["liste"] = c.Paged(c.State.Data["feuillePrix"]["liste"].AsArray())
            }, true);
            get("TCOnly/Marges", c => new JsonObject
            {
                ["truncate"] = true,
                ["dateMaj"] = c.State.Data["marges"]["dateMaj"]?.DeepClone(),
                ["liste"] = c.State.Data["marges"]["liste"].DeepClone()
            }, true);
        }

        /// <summary>BaseReferenceDownDto: truncate, dateMaj, limite, liste.</summary>
        private static JsonObject References(ApiCall c, IEnumerable<JsonNode> rows) => new JsonObject
        {
            ["truncate"] = c.Truncate,
            ["dateMaj"] = ApiState.Format(c.State.Now),
            ["limite"] = c.Limite,
            ["liste"] = c.Paged(rows)
        };

        private static object Referentiel(ApiCall c)
        {
            var type = c.Query("typeReferentiel");
            if (!_referenceTypes.Contains(type, StringComparer.OrdinalIgnoreCase))
            {
                throw new ApiError(400, "typeReferentiel", "Type de référentiel inconnu : " + type);
            }
            return References(c, c.State.List("referentiels").Where(r => string.Equals((string)r["type"], type, StringComparison.OrdinalIgnoreCase)
                && c.InScope(r) && c.IsNewer(r) && c.Found(r, "libelle", "libelleCourt")));
        }

        private static object Varietes(ApiCall c)
        {
            var culture = c.LongParam("idCulture");
            var sousFiliere = c.LongParam("idSousFiliere");
            return References(c, c.State.List("varietes").Where(r => c.InScope(r) && c.Found(r, "libelle", "libelleCourt")
                && (culture == null || (long?)r["idCulture"] == culture) && (sousFiliere == null || (long?)r["idSousFiliere"] == sousFiliere)));
        }

        private static object Societes(ApiCall c)
        {
            var id = c.LongParam("idSociete");
            if (id != null)
            {
                c.CheckSocietes(new[] { id.Value });
            }
            var rows = c.State.List("societes").Where(r => c.UserSocietes.Contains((long)r["id"]) && (id == null || (long)r["id"] == id) && c.IsNewer(r));
            return new JsonObject { ["truncate"] = c.Truncate, ["societes"] = c.Paged(rows), ["limite"] = c.Limite };
        }

        private static IEnumerable<JsonNode> Zone(ApiCall c, string zone) =>
            c.State.List("cartes").Where(r => (string)r["zone"] == zone && c.InScope(r)).OrderBy(r => (int)r["ordreCarte"]);

        /// <summary>The market news: the news cards and the carousel's, which are news too.</summary>
        internal static IEnumerable<JsonNode> News(ApiCall c) => Zone(c, "actus").Concat(Zone(c, "carrousel"));

        private static object Cards(ApiCall c)
        {
            var type = c.Query("typeCarte");
            var rows = News(c).Where(r => (type == null || (string)r["typeCarte"] == type) && c.IsNewer(r));
            return new JsonObject { ["truncate"] = c.Truncate, ["dateMaj"] = ApiState.Format(c.State.Now), ["cartes"] = c.Paged(rows), ["limite"] = c.Limite };
        }

        /// <summary>Latest value of each quotation reference (the home strip), computed from the history.</summary>
        private static IEnumerable<JsonNode> LatestQuotations(ApiCall c) =>
            c.State.List("cotations").GroupBy(x => (string)x["idCotation"]).Select(g => g.OrderBy(x => ApiState.Date(x, "dateHeure")).Last());

        private static object Home(ApiCall c)
        {
            var strip = new JsonArray();
            foreach (var reference in c.State.List("referencesCotation").OrderBy(r => (int)r["ordreTri"]))
            {
                var last = LatestQuotations(c).FirstOrDefault(x => (string)x["idCotation"] == (string)reference["idCotation"]);
                if (last == null || !c.IsNewer(last))
                {
                    continue;
                }
                var time = ApiState.Date(last, "dateHeure").Value;
                strip.Add(new JsonObject
                {
                    ["idCotation"] = (string)reference["idCotation"],
                    ["codeMArche"] = (string)reference["codeMarche"],
                    ["libelleCourt"] = (string)reference["libelleCourt"],
                    ["date"] = time.ToString("dd/MM HH:mm"),
                    ["datePeremption"] = reference["datePeremption"].DeepClone(),
                    ["valeur"] = last["valeur"].DeepClone(),
                    ["variation"] = last["variation"].DeepClone(),
                    ["unite"] = reference["unite"]?.DeepClone(),
                    ["ordreTri"] = reference["ordreTri"].DeepClone(),
                    ["supprimer"] = false,
                    ["dateMaj"] = last["dateMaj"].DeepClone(),
                    ["libelleDate"] = "Cotation du " + time.ToString("dd/MM/yyyy HH:mm")
                });
            }
            var closing = (string)c.State.List("marches").FirstOrDefault()?["dateCloture"];
            var generic = c.State.Data["generique"];
            return new JsonObject
            {
                ["truncate"] = c.DateMaj == null,
                ["dateMaj"] = ApiState.Format(c.State.Now),
                ["caroussel"] = new JsonObject
                {
                    ["truncate"] = c.DateMaj == null,
                    ["cartes"] = new JsonArray(Zone(c, "carrousel").Where(r => c.IsNewer(r)).Select(x => x.DeepClone()).ToArray())
                },
                ["cotations"] = new JsonObject { ["truncate"] = c.DateMaj == null, ["liste"] = strip, ["dateCloture"] = closing },
                ["generique"] = new JsonObject
                {
                    ["titre"] = (string)generic["titre"],
                    // The offers card opens the offers in agri mode only: a trader's own home (no client folder's companies asked) doesn't get it.
                    ["liste"] = new JsonArray(generic["liste"].AsArray().Where(x => c.InScope(x) && !(c.IsTC && c.Query("societes") == null && (string)x["type"] == "offres")).Select(x => x.DeepClone()).ToArray())
                }
            };
        }

        /// <summary>Latest value per quotation (list) or one quotation's history, grouped by market.</summary>
        private static object Quotations(ApiCall c, string id)
        {
            _ = c.Societes;
            IEnumerable<JsonNode> rows;
            if (id == null)
            {
                rows = LatestQuotations(c);
            }
            else
            {
                rows = c.State.List("cotations").Where(x => (string)x["idCotation"] == id);
                if (!rows.Any())
                {
                    throw new ApiError(404, "idCotation", "Cotation inconnue : " + id);
                }
            }
            var page = c.Paged(rows.Where(r => c.IsNewer(r)).OrderBy(x => (string)x["codeMarche"]).ThenBy(x => ApiState.Date(x, "dateHeure")));
            var markets = page.GroupBy(x => (string)x["codeMarche"]).Select(g =>
            {
                var market = c.State.List("marches").FirstOrDefault(m => (string)m["codeMarche"] == g.Key);
                return (JsonNode)new JsonObject
                {
                    ["codeMarche"] = g.Key,
                    ["cloture"] = (bool?)market?["cloture"] ?? false,
                    ["dateCloture"] = (string)market?["dateCloture"],
                    ["detail"] = new JsonArray(g.Select(x => x.DeepClone()).ToArray())
                };
            });
            return new JsonObject { ["truncate"] = c.Truncate, ["marches"] = new JsonArray(markets.ToArray()), ["limite"] = c.Limite };
        }

        private static object Contracts(ApiCall c, IEnumerable<JsonNode> rows) => new JsonObject
        {
            ["truncate"] = c.Truncate,
            ["liste"] = c.Paged(rows.OrderByDescending(r => ApiState.Date(r, "date"))),
            ["limite"] = c.Limite,
            ["page"] = c.Page,
            ["afficherSens"] = (bool?)c.State.Data["offres"]["afficherSens"] ?? false
        };

        private static object Deliveries(ApiCall c, IEnumerable<JsonNode> rows) => new JsonObject
        {
            ["truncate"] = c.Truncate,
            ["libelleEnteteObsQualite"] = c.State.Data["libelleEnteteObsQualite"]?.DeepClone(),
            ["dateMaj"] = ApiState.Format(c.State.Now),
            ["liste"] = c.Paged(rows.OrderByDescending(r => ApiState.Date(r, "date"))),
            ["limite"] = c.Limite
        };

        /// <summary>A delivery as a trader's list shows it: the client's name first, then the culture and the note.</summary>
        private static JsonNode ForTrader(ApiCall c, JsonNode row)
        {
            var copy = row.DeepClone();
            copy["libelle1a"] = (string)c.State.List("societes").First(s => (long)s["id"] == (long)row["idSociete"])["libelle"];
            copy["libelle1b"] = $"{row["libelle1a"]} - {row["libelle1b"]}";
            return copy;
        }

        private static object Operations(ApiCall c)
        {
            var all = c.State.List("operations").Where(r => c.InScope(r) && c.InYear(r)).ToList();
            var real = all.Sum(r => (double)r["plusValueReelle"]);
            var potential = all.Sum(r => (double)r["plusValuePotentielle"]);
            return new JsonObject
            {
                ["libelleTitre1"] = $"{all.Count} opération(s) à terme",
                ["libelleTitre2"] = $"Plus-value réelle : {ApiCall.FrenchNumber(real, "0.00")} €",
                ["libelleTitre3"] = $"Plus-value potentielle : {ApiCall.FrenchNumber(potential, "0.00")} €",
                ["truncate"] = c.Truncate,
                ["liste"] = c.Paged(all.Where(r => c.IsNewer(r["item"]))),
                ["limite"] = c.Limite,
                ["page"] = c.Page
            };
        }
    }
}
