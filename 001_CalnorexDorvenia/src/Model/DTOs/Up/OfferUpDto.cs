/*
 * Builds the upload payload for an offer from an OfferDetailsWrapper, along with its prices,
 * properties and optional confirmation checkboxes. Two wrapper constructors chain to the full
 * constructor: one sends IsValidation false, the other sends true and also attaches the
 * checkboxes. Both stamp UpdatedAt with the local time at construction. Prices and properties stay
 * deferred LINQ queries.
 */
using System;
using System.Linq;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.DTOs.Up
{
    public class OfferUpDto
    {
        public OfferUpDto(long? companyId, long offerId, long typeId, double? quantity, double? surface, double? yield,
            bool isValidation, DateTime updatedAt, long actionId, long? objectifId,
            IEnumerable<OfferPriceUpDto> prices, IEnumerable<OfferPropertyUpDto> properties)
        {
            CompanyId = companyId;
            OfferId = offerId;
            TypeId = typeId;
            Quantity = quantity;
            Surface = surface;
            Yield = yield;
            IsValidation = isValidation;
            UpdatedAt = updatedAt;
            ActionId = actionId;
            ObjectifId = objectifId;
            Prices = prices;
            Properties = properties;
        }

        /// <summary>
        /// Quantity falls back to 0 when GetQuantity returns null, while Surface and Yield pass
        /// through as null. Checkboxes stays null.
        /// </summary>
        public OfferUpDto(OfferDetailsWrapper offer, long? companyId, long actionId, long? objectifId) : this(
            companyId, offer.Details.CalnorexId, offer.Details.TypeId, offer.GetQuantity() ?? 0,
            offer.ConvertedSurface,
            offer.ConvertedYield,
            false,
            DateTime.Now,
            actionId,
            objectifId,
            ConvertPrices(offer),
            ConvertProperties(offer))
        {
        }

        /// <summary>
        /// Same as the other wrapper constructor, except that IsValidation is true and the
        /// checkboxes are attached.
        /// </summary>
        public OfferUpDto(OfferDetailsWrapper offer, long? companyId, long actionId, long? objectifId, IEnumerable<OfferValidationCheckboxWrapper> checkbox) : this(
            companyId, offer.Details.CalnorexId, offer.Details.TypeId, offer.GetQuantity() ?? 0,
            offer.ConvertedSurface,
            offer.ConvertedYield,
            true,
            DateTime.Now,
            actionId,
            objectifId,
            ConvertPrices(offer),
            ConvertProperties(offer))
        {
            // Copies each wrapper's IsChecked onto its Checkbox object and sends that same object.
            // ToList runs the copy once, right here, so the shared Checkbox instances are changed
            // at construction and the list is fixed. A null argument leaves Checkboxes null.
            Checkboxes = checkbox?.Select(x => { x.Checkbox.IsChecked = x.IsChecked; return x.Checkbox; }).ToList();
        }

        [JsonProperty("idSociete")]
        public long? CompanyId { get; set; }

        [JsonProperty("id")]
        public long OfferId { get; set; }

        [JsonProperty("idType")]
        public long TypeId { get; set; }

        [JsonProperty("quantite")]
        public double? Quantity { get; set; }

        [JsonProperty("surface")]
        public double? Surface { get; set; }

        [JsonProperty("rendement")]
        public double? Yield { get; set; }

        [JsonProperty("isValidation")]
        public bool IsValidation { get; set; }

        [JsonProperty("dateModification")]
        [JsonConverter(typeof(CustomJsonDateTimeConverter))]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("idAction")]
        public long ActionId { get; set; }

        [JsonProperty("idObjectif")]
        public long? ObjectifId { get; set; }

        [JsonProperty("prix")]
        public IEnumerable<OfferPriceUpDto> Prices { get; set; }

        [JsonProperty("proprietes")]
        public IEnumerable<OfferPropertyUpDto> Properties { get; set; }

        [JsonProperty("checkboxConfirmation")]
        public IEnumerable<OfferCheckboxValidationDto> Checkboxes { get; set; }

        /// <summary>
        /// If there are no prices, the result is null. The price id comes from the entity's
        /// CalnorexOfferId, and a null BasePrice is sent as 0.
        /// </summary>
        private static IEnumerable<OfferPriceUpDto> ConvertPrices(OfferDetailsWrapper offer) =>
            offer.Prices?.Select(x => new OfferPriceUpDto(x.Entity.CalnorexOfferId, x.Entity.BasePrice ?? 0,
                x.FinalCalculatedPrice, x.ConvertedFinalPrice));

        /// <summary>
        /// The element id must be numeric text: "42" becomes 42, and anything else makes long.Parse
        /// throw FormatException when the query is enumerated. Date handling matches the user
        /// payload: type "D" sends Date as "yyyy-MM-dd HH:mm:ss", or null.
        /// </summary>
        private static IEnumerable<OfferPropertyUpDto> ConvertProperties(OfferDetailsWrapper offer) =>
            offer.FormElements?.Select(x =>
                new OfferPropertyUpDto(long.Parse(x.Id.ToString()),
                    x.ValueType == "D" ? x.Date?.ToString("yyyy-MM-dd HH:mm:ss") : x.EntryValue, x.ValueType,
                    ConvertChoices(x)));

        /// <summary>
        /// Keeps only selected items, and each one needs a non-null Id for .Value to succeed.
        /// </summary>
        private static IEnumerable<OfferPropertyChoiceUpDto> ConvertChoices(FormViewWrapper x) =>
            x.Items?.Where(item => item.IsSelected)
                .Select(item => new OfferPropertyChoiceUpDto(item.Id.Value, item.Value));
    }

    public class OfferPriceUpDto
    {
        public OfferPriceUpDto(long idPrix, double basePrice, double finalCalculatedPrice, double finalPrice)
        {
            this.idPrix = idPrix;
            BasePrice = basePrice;
            FinalCalculatedPrice = finalCalculatedPrice;
            FinalPrice = finalPrice;
        }

        /// <summary>
        /// The property name is lowercase, but JsonProperty fixes the key as "idPrix" either way.
        /// </summary>
        [JsonProperty("idPrix")]
        public long idPrix { get; set; }

        [JsonProperty("valeurPrixBase")]
        public double BasePrice { get; set; }

        [JsonProperty("valeurPrixNetCalcule")]
        public double FinalCalculatedPrice { get; set; }

        [JsonProperty("valeurPrixNet")]
        public double FinalPrice { get; set; }
    }

    public class OfferPropertyUpDto
    {
        public OfferPropertyUpDto(long propertyId, string value, string typeValue, IEnumerable<OfferPropertyChoiceUpDto> choices)
        {
            PropertyId = propertyId;
            Value = value;
            TypeValue = typeValue;
            Choices = choices;
        }

        [JsonProperty("idPropriete")]
        public long PropertyId { get; set; }

        [JsonProperty("valeur")]
        public string Value { get; set; }

        [JsonProperty("typeValeur")]
        public string TypeValue { get; set; }

        [JsonProperty("choix")]
        public IEnumerable<OfferPropertyChoiceUpDto> Choices { get; set; }
    }

    public class OfferPropertyChoiceUpDto
    {
        public OfferPropertyChoiceUpDto(long choiceId, double? value)
        {
            ChoiceId = choiceId;
            Value = value;
        }

        [JsonProperty("idChoix")]
        public long ChoiceId { get; set; }

        [JsonProperty("valeur")]
        public double? Value { get; set; }
    }


    /// <summary>
    /// Used both as the outgoing checkbox shape and as the object the validation constructor
    /// changes in place.
    /// </summary>
    public class OfferCheckboxValidationDto
    {
        public OfferCheckboxValidationDto(string key, string label, bool isChecked, bool isRequired, int position)
        {
            Key = key;
            Label = label;
            IsChecked = isChecked;
            IsRequired = isRequired;
            Position = position;
        }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("checked")]
        public bool IsChecked { get; set; }

        [JsonProperty("isRequired")]
        public bool IsRequired { get; set; }

        [JsonProperty("ordreTri")]
        public int Position { get; set; }
    }
}
