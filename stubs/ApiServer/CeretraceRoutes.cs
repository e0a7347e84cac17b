// Stand-in for the cooperative's mobile API (see Program.cs): the Cérétrace routes (forms of steps 1 and 2,
// users).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Calnorex.ApiServer
{
    /// <summary>
    /// Cérétrace (delivery-note / traceability) forms: step 1 and step 2, and adding a Cérétrace user.
    /// </summary>
    public static class CeretraceRoutes
    {
        public static void Map(Action<string, Func<ApiCall, object>, bool> get, Action<string, Func<ApiCall, object>> put)
        {
            get("Ceretrace", Get, false);
            put("Ceretrace", Put);
            get("Ceretrace/User", c =>
            {
                _ = c.Societes;
                return c.State.Data["ceretraceUser"].DeepClone();
            }, false);
            put("Ceretrace/User", PutUser);
        }

        /// <summary>The form of a step; the parcel choices are the user's parcels of the year.</summary>
        private static JsonObject Form(ApiCall c, int year, string step)
        {
            var data = c.State.Data["ceretrace"];
            var properties = data[step].DeepClone().AsArray();
            // A date's default is today: the app sends the default of a date the user keeps.
            foreach (var property in properties.Where(p => (int?)p["idTypePropriete"] == 5 && p["valeurDefaut"] == null))
            {
                property["valeurDefaut"] = c.State.Now.Date.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
            foreach (var property in properties.Where(p => (string)p["typeReferentiel"] == "parcelle"))
            {
                property["choix"] = new JsonArray(c.State.List("parcelles").Where(p => c.InScope(p) && (long?)p["recolte"] == year && (bool?)p["supprimer"] != true)
                    .Select(p => (JsonNode)new JsonObject
                    {
                        ["idChoix"] = p["id"].DeepClone(), ["libelleChoix"] = (string)p["libelle"], ["libelleSecondaire"] = (string)p["libelleSecondaire"],
                        ["libelleValeur"] = null, ["estValeurParDefaut"] = false, ["ordreTri"] = p["ordre"].DeepClone(), ["valeur"] = null,
                        ["estSecondaire"] = false, ["listeEnfants"] = new JsonArray()
                    }).ToArray());
            }
            return new JsonObject
            {
                ["libelle"] = (string)data["libelle"],
                ["observations"] = (string)data["observations"],
                ["recolte"] = year,
                ["putDiffere"] = (bool?)data["putDiffere"] ?? false,
                ["listeProprietes"] = properties
            };
        }

        private static object Get(ApiCall c)
        {
            var year = c.Recolte ?? throw new ApiError(400, "recolte", "La récolte est obligatoire.");
            var form = Form(c, year, "etape1");
            var parcels = form["listeProprietes"].AsArray().Where(p => (string)p["typeReferentiel"] == "parcelle").Sum(p => p["choix"].AsArray().Count);
            if (parcels == 0)
            {
                c.Warnings = new Dictionary<string, string> { ["parcelle"] = $"Aucune parcelle n'est déclarée pour la récolte {year} : ajoutez-en une dans le formulaire." };
            }
            var sent = c.State.CeretraceForms.Count(f => (int?)f["recolte"] == year);
            c.Informations = new Dictionary<string, string> { ["recolte"] = $"Récolte {year} : {sent} bon(s) de livraison déjà envoyé(s)." };
            return form;
        }

        /// <summary>400 listing the required properties of the form left empty in the answers, and the numbers out of their property's range.</summary>
        private static void CheckAnswers(JsonArray form, JsonArray answers)
        {
            var errors = new Dictionary<string, string>();
            foreach (var property in form)
            {
                var answer = answers.FirstOrDefault(a => a?["idPropriete"]?.ToString() == property["idPropriete"].ToString());
                var choices = answer?["choix"] as JsonArray;
                var value = (string)answer?["valeur"];
                if ((bool?)property["saisieObligatoire"] == true && string.IsNullOrWhiteSpace(value) && !(choices?.Any(x => x?["idChoix"] != null || !string.IsNullOrWhiteSpace((string)x?["valeur"])) == true))
                {
                    errors[property["idPropriete"].ToString()] = $"Le champ « {property["libellePropriete"]} » est obligatoire.";
                }
                else if (Number(value) is double number && (number < Number(property["valeurMin"]?.ToString()) || number > Number(property["valeurMax"]?.ToString())))
                {
                    errors[property["idPropriete"].ToString()] = $"Le champ « {property["libellePropriete"]} » doit être entre {property["valeurMin"]} et {property["valeurMax"]}.";
                }
            }
            if (errors.Count > 0)
            {
                throw new ApiError(400, errors);
            }
        }

        /// <summary>A number typed with a comma or a dot; null when the text is none.</summary>
        private static double? Number(string text) =>
            double.TryParse(text?.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number) ? number : null;

        private static object Put(ApiCall c)
        {
            var year = (int?)c.BodyField("recolte") ?? throw new ApiError(400, "recolte", "La récolte est obligatoire.");
            var step = (int?)c.BodyField("etape");
            var answers = c.BodyField("proprietes") as JsonArray ?? new JsonArray();
            _ = c.Societes;
            if (step == 1)
            {
                CheckAnswers(c.State.Data["ceretrace"]["etape1"].AsArray(), answers);
                return Form(c, year, "etape2");
            }
            if (step != 2)
            {
                throw new ApiError(400, "etape", "Étape inconnue : " + step);
            }
            CheckAnswers(c.State.Data["ceretrace"]["etape1"].AsArray(), answers);
            CheckAnswers(c.State.Data["ceretrace"]["etape2"].AsArray(), answers);

            // Parcels typed on the device (a choice without id, its value the JSON {name, id of the commune})
            // become parcels of the user's first company.
            var parcelIds = c.State.Data["ceretrace"]["etape1"].AsArray().Where(p => (string)p["typeReferentiel"] == "parcelle").Select(p => p["idPropriete"].ToString()).ToList();
            foreach (var choice in answers.Where(a => parcelIds.Contains(a["idPropriete"]?.ToString())).SelectMany(a => a["choix"] as JsonArray ?? new JsonArray()))
            {
                if (choice["idChoix"] == null && !string.IsNullOrWhiteSpace((string)choice["valeur"]))
                {
                    var id = c.State.NewId();
                    var typed = (string)choice["valeur"];
                    var name = typed.TrimStart().StartsWith("{") ? (string)JsonNode.Parse(typed)["name"] : typed;
                    c.State.List("parcelles").Add(new JsonObject
                    {
                        ["id"] = id, ["libelle"] = name, ["libelleSecondaire"] = null, ["recolte"] = (long)year, ["idCulture"] = null,
                        ["ordre"] = 99, ["supprimer"] = false, ["dateMaj"] = ApiState.Format(c.State.Now), ["idSociete"] = c.Societes[0]
                    });
                    choice["idChoix"] = id;
                }
            }
            c.State.CeretraceForms.Add(c.Body.DeepClone());
            c.Informations = new Dictionary<string, string>
            {
                ["ok"] = $"Votre bon de livraison n°{c.State.CeretraceForms.Count} (récolte {year}) a bien été enregistré."
            };
            return null;
        }

        private static object PutUser(ApiCall c)
        {
            _ = c.Societes;
            var answers = c.BodyField("proprietes") as JsonArray ?? new JsonArray();
            CheckAnswers(c.State.Data["ceretraceUser"]["listeProprietes"].AsArray(), answers);
            var mail = answers.Select(a => (string)a["valeur"]).FirstOrDefault(v => v?.Contains('@') == true);
            if (c.State.CeretraceUsers.Any(u => u["proprietes"].AsArray().Any(a => mail != null && (string)a["valeur"] == mail)))
            {
                throw new ApiError(400, "email", $"Un utilisateur Cérétrace existe déjà avec l'adresse {mail}.");
            }
            c.State.CeretraceUsers.Add(c.Body.DeepClone());
            var name = string.Join(" ", answers.Take(2).Select(a => (string)a["valeur"]).Where(v => !string.IsNullOrWhiteSpace(v)));
            return ApiRoutes.Message($"L'utilisateur Cérétrace {name} a bien été ajouté.");
        }
    }
}
