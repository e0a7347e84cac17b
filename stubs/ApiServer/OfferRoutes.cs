// Stand-in for the cooperative's mobile API (see Program.cs): the offers (list, details, subscription and
// price objectives).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Calnorex.ApiServer
{
    /// <summary>
    /// Offers: list, details, pre-validation (quantity checks and final prices), confirmation
    /// (stores a subscription and adds a contract, or a contract's price objective) and removal
    /// of a price objective.
    /// </summary>
    public static class OfferRoutes
    {
        public static void Map(Action<string, Func<ApiCall, object>, bool> get, Action<string, Func<ApiCall, object>> put)
        {
            get("Offres", List, false);
            get("Offres/{idOffre}", Details, false);
            put("Offres", Put);
        }

        private static IEnumerable<JsonNode> Items(ApiState s) =>
            s.Data["offres"]["cultures"].AsArray().SelectMany(x => x["groupes"].AsArray()).SelectMany(g => g["items"].AsArray());

        private static object List(ApiCall c)
        {
            var cultures = new List<JsonNode>();
            var year = c.State.Data["offres"]["cultures"].AsArray().Where(c.InYear).OrderBy(x => (int)x["ordre"]).ToList();
            // The app deletes no objective that an update leaves out: one removed since its last update comes with a full reload.
            var full = c.DateMaj == null || year.SelectMany(x => x["groupes"].AsArray()).SelectMany(g => g["items"].AsArray()).Any(i => c.InScope(i) && c.IsNewer(i, "dateSuppressionObjectif"));
            foreach (var culture in year)
            {
                var copy = culture.DeepClone().AsObject();
                var groups = new JsonArray();
                foreach (var group in culture["groupes"].AsArray())
                {
                    var items = group["items"].AsArray().Where(i => c.InScope(i) && (full || c.IsNewer(i))).Select(i => i.DeepClone()).ToArray();
                    if (items.Length > 0)
                    {
                        var g = group.DeepClone().AsObject();
                        g["items"] = new JsonArray(items);
                        groups.Add(g);
                    }
                }
                if (groups.Count > 0)
                {
                    copy["groupes"] = groups;
                    cultures.Add(copy);
                }
            }
            var page = cultures.Skip((c.Page - 1) * c.Limite).Take(c.Limite).ToArray();
            return new JsonObject
            {
                ["truncate"] = full && c.Page == 1,
                ["afficherSens"] = (bool?)c.State.Data["offres"]["afficherSens"] ?? false,
                ["cultures"] = new JsonArray(page),
                ["limite"] = c.Limite
            };
        }

        /// <summary>The offer's details; 404 if unknown, 410 when expired.</summary>
        private static JsonNode Find(ApiCall c, long id, long? type)
        {
            var detail = c.State.List("detailsOffres").FirstOrDefault(d => (long)d["id"] == id && (type == null || type == 0 || (long)d["idType"] == type))
                ?? throw new ApiError(404, "id", "Offre inconnue : " + id);
            if (ApiState.Date(detail, "datePeremption") < c.State.Now)
            {
                throw new ApiError(410, "datePeremption", "Cette offre a expiré.");
            }
            return detail;
        }

        private static object Details(ApiCall c)
        {
            var id = long.TryParse((string)c.Http.Request.RouteValues["idOffre"], out var value) ? value : throw new ApiError(400, "id", "Offre invalide.");
            if (c.LongParam("idSociete") is long company && company != 0)
            {
                c.CheckSocietes(new[] { company });
            }
            var detail = Find(c, id, c.LongParam("idType")).DeepClone().AsObject();
            detail.Remove("validation");
            return detail;
        }

        private static object Put(ApiCall c)
        {
            if (c.Body == null)
            {
                throw new ApiError(400, "body", "Souscription manquante.");
            }
            var isValidation = (bool?)c.BodyField("isValidation") ?? false;
            if (c.BodyField("idObjectif") is JsonNode objective)
            {
                return RemoveObjective(c, (long)objective, isValidation);
            }
            var detail = Find(c, (long)c.BodyField("id"), (long?)c.BodyField("idType"));
            var company = (long?)c.BodyField("idSociete") ?? (c.UserSocietes.Count == 1 ? c.UserSocietes[0] : throw new ApiError(400, "idSociete", "Veuillez choisir une exploitation."));
            c.CheckSocietes(new[] { company });

            var errors = new Dictionary<string, string>();
            double? quantity = (double?)c.BodyField("quantite");
            if ((bool?)detail["surfaceRendement"] == true)
            {
                var surface = (double?)c.BodyField("surface");
                var yield = (double?)c.BodyField("rendement");
                if (surface is not > 0 || yield is not > 0)
                {
                    errors["surface"] = "La surface et le rendement sont obligatoires.";
                }
                quantity = surface * yield;
            }
            var min = (double?)detail["quantiteMin"];
            var max = (double?)detail["quantiteMax"];
            var step = (double?)detail["pas"];
            if (quantity is not > 0)
            {
                errors.TryAdd("quantite", "La quantité est obligatoire.");
            }
            else if (quantity < min)
            {
                errors["quantite"] = $"La quantité minimale est de {ApiCall.FrenchNumber(min.Value)} t.";
            }
            else if (quantity > max)
            {
                errors["quantite"] = $"La quantité maximale est de {ApiCall.FrenchNumber(max.Value)} t.";
            }
            else if (step > 0 && Math.Abs(Math.IEEERemainder(quantity.Value - (min ?? 0), step.Value)) > 1e-6)
            {
                errors["quantite"] = $"La quantité doit être un multiple de {ApiCall.FrenchNumber(step.Value)} t.";
            }

            var answers = c.BodyField("proprietes") as JsonArray ?? new JsonArray();
            foreach (var property in detail["proprietes"]?.AsArray() ?? new JsonArray())
            {
                var answer = answers.FirstOrDefault(a => (long)a["idPropriete"] == (long)property["idPropriete"]);
                var filled = !string.IsNullOrWhiteSpace((string)answer?["valeur"]) || (answer?["choix"] as JsonArray)?.Count > 0;
                if ((bool?)property["saisieObligatoire"] == true && !filled)
                {
                    errors["propriete" + property["idPropriete"]] = $"Le champ « {property["libellePropriete"]} » est obligatoire.";
                }
            }

            var prices = new List<string>();
            var sent = c.BodyField("prix") as JsonArray ?? new JsonArray();
            foreach (var price in detail["prix"].AsArray().OrderBy(p => (int)p["ordreTri"]))
            {
                var asked = sent.FirstOrDefault(p => (long)p["idPrix"] == (long)price["idOffre"]);
                var basePrice = (double?)asked?["valeurPrixBase"] ?? (double?)price["valeurPrixBase"] ?? 0;
                // The form sends its net price pre-filled with base + options: one the user changed is taken as is, in the range moved by the options.
                var calculated = (double?)asked?["valeurPrixNetCalcule"] ?? basePrice;
                var net = (double?)asked?["valeurPrixNet"] is double typed && Math.Abs(typed - calculated) > 1e-6 ? typed : (double?)null;
                var mini = (double?)price["valeurPrixBaseMini"] + calculated - basePrice;
                var maxi = (double?)price["valeurPrixBaseMaxi"] + calculated - basePrice;
                if (net < mini || net > maxi)
                {
                    errors["prix" + price["idOffre"]] = $"{price["libellePrixFinal"]} : le prix doit être entre {ApiCall.FrenchNumber(mini ?? 0)} et {ApiCall.FrenchNumber(maxi ?? 0)} €/t.";
                }
                var final = net ?? calculated + ((double?)price["valeurVariationPrix"] ?? 0);
                prices.Add($"{price["libellePrixFinal"]} : {ApiCall.FrenchNumber(final, "0.00")} €/t");
            }
            if (errors.Count > 0)
            {
                throw new ApiError(400, errors);
            }

            var validation = detail["validation"] ?? new JsonObject();
            var companyName = (string)c.State.List("societes").FirstOrDefault(s => (long)s["id"] == company)?["libelle"];
            if (!isValidation)
            {
                return new JsonObject
                {
                    ["titre"] = (string)validation["titre"] ?? "Récapitulatif de votre souscription",
                    ["libelle1"] = (string)detail["libelle"],
                    ["libelle2"] = companyName,
                    ["quantite"] = $"{ApiCall.FrenchNumber(quantity.Value)} t",
                    ["prix"] = string.Join("\n", prices),
                    ["complement"] = string.Join("\n", detail["prix"].AsArray().Select(p => (string)p["libellePrixComplement"]).Where(x => !string.IsNullOrEmpty(x))),
                    ["messageInformatif"] = validation["messageInformatif"]?.DeepClone(),
                    ["notifOK"] = validation["notifOK"]?.DeepClone(),
                    ["notifKO"] = validation["notifKO"]?.DeepClone(),
                    ["idDocumentCGU"] = validation["idDocumentCGU"]?.DeepClone(),
                    ["idProjetContrat"] = validation["idProjetContrat"]?.DeepClone(),
                    ["checkboxConfirmation"] = validation["checkboxConfirmation"]?.DeepClone() ?? new JsonArray()
                };
            }

            var boxes = c.BodyField("checkboxConfirmation") as JsonArray ?? new JsonArray();
            foreach (var box in validation["checkboxConfirmation"]?.AsArray() ?? new JsonArray())
            {
                if ((bool?)box["isRequired"] == true && boxes.FirstOrDefault(b => (string)b["key"] == (string)box["key"])?["checked"]?.GetValue<bool>() != true)
                {
                    errors[(string)box["key"]] = "Veuillez cocher : " + (string)box["label"];
                }
            }
            if (errors.Count > 0)
            {
                throw new ApiError(400, errors);
            }
            c.State.Subscriptions.Add(c.Body.DeepClone());
            // A price objective set on a contract is listed on it; an offer subscribed makes a contract.
            var contract = c.State.List("contrats").Select(x => x["item"]).FirstOrDefault(x => (long)x["id"] == (long)detail["id"] && (long)x["idType"] == (long)detail["idType"]);
            if (contract == null)
            {
                AddContract(c, detail, company, quantity.Value, prices.FirstOrDefault());
            }
            else
            {
                var objectives = contract["objectifsPrix"].AsArray();
                // A holder that lists an objective offers to remove it.
                var actions = contract["actionsDisponibles"].AsArray();
                if (Ref(c.State, "action", "SUPOBJ") is long remove && !actions.Any(x => (long)x == remove))
                {
                    actions.Add(remove);
                }
                objectives.Add(new JsonObject
                {
                    ["id"] = c.State.NewId(), ["idSociete"] = company, ["libelle"] = $"{prices.FirstOrDefault()} - {ApiCall.FrenchNumber(quantity.Value)} t",
                    ["datePeremption"] = contract["datePeremption"].DeepClone(), ["ordre"] = objectives.Count + 1
                });
                contract["dateMaj"] = ApiState.Format(c.State.Now);
            }
            return ApiRoutes.Message((string)validation["notifOK"] ?? "Votre souscription a bien été enregistrée.");
        }

        /// <summary>The id of the reference of <paramref name="type"/> whose short name is <paramref name="code"/>.</summary>
        private static long? Ref(ApiState s, string type, string code) =>
            (long?)s.List("referentiels").FirstOrDefault(r => (string)r["type"] == type && (string)r["libelleCourt"] == code)?["id"];

        /// <summary>Adds the contract a confirmed subscription creates (and its PDF).</summary>
        private static void AddContract(ApiCall c, JsonNode detail, long company, double quantity, string price)
        {
            var s = c.State;
            var culture = s.Data["offres"]["cultures"].AsArray()
                .First(x => x["groupes"].AsArray().Any(g => g["items"].AsArray().Any(i => (long)i["id"] == (long)detail["id"])));
            var id = s.NewId();
            var now = ApiState.Format(s.Now);
            s.List("contrats").Add(new JsonObject
            {
                ["item"] = new JsonObject
                {
                    ["id"] = id, ["idType"] = Ref(s, "typeOffre", "C") ?? (long)detail["idType"], ["idSociete"] = company,
                    ["libellePrincipal"] = (string)detail["libelle"], ["libelleQuantite"] = $"{ApiCall.FrenchNumber(quantity)} t",
                    ["libellePrix"] = price, ["libelleAlerte"] = null, ["libelleCommentaire"] = "Souscrit depuis l'application",
                    ["ordre"] = 0, ["datePeremption"] = ApiState.Format(s.Now.AddYears(1)), ["dateMaj"] = now, ["supprimer"] = false,
                    ["actionsDisponibles"] = new JsonArray(new[] { Ref(s, "action", "DOC") }.Where(x => x != null).Select(x => (JsonNode)x.Value).ToArray()), ["idListeSociete"] = new JsonArray(company), ["objectifsPrix"] = new JsonArray()
                },
                ["idCulture"] = culture["id"].DeepClone(), ["idSociete"] = company, ["recolte"] = culture["recolte"].DeepClone(),
                ["qteContrat"] = quantity, ["qteLivree"] = 0, ["qteRAL"] = quantity,
                ["libelle"] = $"Contrat n°{id}", ["libelleCouleur"] = "#2E7D32", ["libelleQteContrat"] = $"{ApiCall.FrenchNumber(quantity)} t",
                ["libelleDate"] = "Souscrit le " + s.Now.ToString("dd/MM/yyyy"), ["libellePrix"] = price, ["libellePrixCouleur"] = "#000000",
                ["prixRouge"] = false, ["libellesLigne3"] = new JsonArray((JsonNode)"Livré 0 t", (JsonNode)$"Reste {ApiCall.FrenchNumber(quantity)} t"),
                ["date"] = now, ["datePeremption"] = ApiState.Format(s.Now.AddYears(1)), ["sens"] = culture["sens"].DeepClone()
            });
            s.List("documents").Add(new JsonObject { ["id"] = id, ["typeDocument"] = "contrat", ["format"] = "pdf", ["titre"] = $"Contrat n°{id} - {detail["libelle"]} - {ApiCall.FrenchNumber(quantity)} t" });
        }

        /// <summary>Summarizes the removal of a price objective (pre-validation), or removes it from contracts, offers and operations (confirmation).</summary>
        private static object RemoveObjective(ApiCall c, long id, bool isValidation)
        {
            var s = c.State;
            var holders = s.List("contrats").Select(x => x["item"]).Concat(Items(s)).Concat(s.List("operations").Select(x => x["item"])).ToList();
            JsonNode removed = null;
            foreach (var holder in holders)
            {
                var list = holder["objectifsPrix"] as JsonArray;
                var objective = list?.FirstOrDefault(o => (long)o["id"] == id);
                if (objective != null)
                {
                    c.CheckSocietes(new[] { (long)objective["idSociete"] });
                    removed = objective;
                    if (isValidation)
                    {
                        list.Remove(objective);
                        holder["dateMaj"] = ApiState.Format(s.Now);
                        holder["dateSuppressionObjectif"] = ApiState.Format(s.Now);
                    }
                }
            }
            if (removed == null)
            {
                throw new ApiError(404, "idObjectif", "Objectif de prix inconnu : " + id);
            }
            if (isValidation)
            {
                return ApiRoutes.Message("L'objectif de prix a bien été supprimé.");
            }
            return new JsonObject
            {
                ["titre"] = "Suppression d'un objectif de prix",
                ["libelle1"] = (string)removed["libelle"],
                ["libelle2"] = (string)s.List("societes").FirstOrDefault(x => (long)x["id"] == (long)removed["idSociete"])?["libelle"],
                ["quantite"] = null,
                ["prix"] = null,
                ["complement"] = null,
                ["messageInformatif"] = "L'objectif de prix a été supprimé.",
                ["notifOK"] = "Objectif de prix supprimé.",
                ["notifKO"] = "La suppression de l'objectif de prix a échoué.",
                ["idDocumentCGU"] = null,
                ["idProjetContrat"] = null,
                ["checkboxConfirmation"] = new JsonArray()
            };
        }
    }
}
