/*
 * Builds the upload payload for one step of a form from a CeretraceWrapper. The constructor copies
 * the header fields, picks which elements to send and turns each one into a property with its
 * choices. Choices come from a default rule or from one of two id-specific rules. Properties is a
 * deferred LINQ query, so the choice logic runs whenever the payload is enumerated, for example
 * during serialization.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Up
{
    public class CeretraceUpDto
    {
        public CeretraceUpDto(int stepNumber, CeretraceWrapper ceretrace, bool isConfirmation)
        {
            StepNumber = stepNumber;
            HarvestYear = ceretrace.HarvestYear;
            IsConfirmation = isConfirmation;
            CreatedAt = ceretrace.CreatedAt;

            // Step 1 sends only the elements marked as step 1. Any other step number sends every
            // element, so step 2 resends the step 1 answers along with its own.
            var elements = stepNumber == 1
                ? ceretrace.Elements.Where(x => x.StepNumber == 1)
                : ceretrace.Elements;

            // There is no ToList, so this projection runs again on each enumeration and reads the
            // wrapper's elements and items as they are at that moment.
            Properties = elements.Select(x =>
            {
                var id = x.Id.ToString();

                return new BLPropertyUpDto
                {
                    FormElementId = id,
                    Value = x.EntryValue,
                    Choices = GetChoicesDto(id, x, elements)
                };
            });
        }

        ///<summary>
        /// Chaque propriété peut avoir un item de choix personnalisé
        ///</summary>
        private IEnumerable<BLPropertyItemUpDto> GetChoicesDto(string id, FormViewWrapper x, IEnumerable<FormViewWrapper> elements)
        {
            // The switch uses the string form of the element id with an exact, case-sensitive
            // match. Any other id uses the default rule.
            switch (id)
            {
                case "CULTURE":
                    return GetCultureChoices(x, elements);

                case "DESINSECTISATION":
                    return GetDesinsectisationChoices(x, elements);

                default:
                    // Sends each selected item with DtoUpValue, or with Title when DtoUpValue is
                    // null. If SelectedItems is null, Choices is null.
                    return x.SelectedItems?.Select(y =>
                        new BLPropertyItemUpDto { FormElementItemId = y.Id, Value = y.DtoUpValue ?? y.Title });
            }
        }

        /// <summary>
        /// The "oui" test is exact, so any other casing also gives null. Only items with both a
        /// dose and a product are kept. Each choice's Value is itself a JSON string holding
        /// productId, dose and date, so it ends up as an encoded string inside the outer payload.
        /// </summary>
        [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
        [SuppressMessage("ReSharper", "AccessToModifiedClosure")]
        private static IEnumerable<BLPropertyItemUpDto> GetDesinsectisationChoices(FormViewWrapper x, IEnumerable<FormViewWrapper> elements)
            => x.EntryValue != "oui"
                ? null // les choix sont vides si le param d'entrée du choix est remis à Non
                : x.Items.Where(item => !string.IsNullOrEmpty(item.Dose) && !string.IsNullOrEmpty(item.Product))
                    .Select(y => new BLPropertyItemUpDto
                    {
                        FormElementItemId = y.Id,
                        Value = JsonConvert.SerializeObject(new
                        {
                            productId = y.ProductId,
                            dose = y.Dose,
                            date = y.Date
                        })
                    });

        /// <summary>
        /// Takes the first selected item of the FILIERE element and the title of the first selected
        /// culture item. It then sends every culture item with that title and that filiere id. For
        /// example, if the same title exists under filiere ids 3 and 5 and FILIERE selects 5, only
        /// the item under 5 is sent. When FILIERE is missing from the filtered elements or has no
        /// selection, the filiere id is null. When no culture item is selected, the title is null.
        /// Either way, only items that compare equal to those nulls are sent.
        /// </summary>
        private static IEnumerable<BLPropertyItemUpDto> GetCultureChoices(FormViewWrapper x, IEnumerable<FormViewWrapper> elements)
        {
            var selectedFiliereId = elements.FirstOrDefault(t => t.Id.ToString().Equals("FILIERE"))?.SelectedItems?.FirstOrDefault()?.Id;
            var selectedCultureName = x.Items?.FirstOrDefault(y => y.IsSelected)?.Title;
            return x.Items?.Where(y =>
                    y.Title == selectedCultureName && y.FiliereId == selectedFiliereId)
                    ?.Select(y => new BLPropertyItemUpDto
                    {
                        FormElementItemId = y.Id,
                        Value = y.Title
                    });
        }

        [JsonProperty("recolte")]
        public int HarvestYear { get; set; }

        [JsonProperty("etape")]
        public int StepNumber { get; set; }

        [JsonProperty("isConfirmation")]
        public bool IsConfirmation { get; set; }

        /// <summary>
        /// The wire format of the date is set by CustomJsonDateTimeConverter, not by Newtonsoft's
        /// default.
        /// </summary>
        [JsonProperty("dateCreation")]
        [JsonConverter(typeof(CustomJsonDateTimeConverter))]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("proprietes")]
        public IEnumerable<BLPropertyUpDto> Properties { get; set; }
    }

    public class BLPropertyUpDto
    {
        [JsonProperty("idPropriete")]
        public string FormElementId { get; set; }

        [JsonProperty("valeur")]
        public string Value { get; set; }

        [JsonProperty("choix")]
        public IEnumerable<BLPropertyItemUpDto> Choices { get; set; }
    }

    /// <summary>
    /// Nullable, so a choice without an item id can still be sent with only a value.
    /// </summary>
    public class BLPropertyItemUpDto
    {
        [JsonProperty("idChoix")]
        public long? FormElementItemId { get; set; }

        [JsonProperty("valeur")]
        public string Value { get; set; }
    }
}
