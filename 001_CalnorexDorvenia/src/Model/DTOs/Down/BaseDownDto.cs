/*
 * Holds the JSON shapes for data that comes down from the server. Newtonsoft maps the French JSON
 * keys onto English property names. The base class carries local fields that are never read from
 * or written to JSON, so code must fill them after parsing. Form element and choice item types
 * describe form definitions, and two envelope types wrap downloaded lists with a reset flag, an
 * update date and a limit.
 */
using System;
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    /// <summary>
    /// Every property here is JsonIgnore, so a deserialized object keeps its defaults for these
    /// fields until other code sets them. T is the type of CalnorexId.
    /// </summary>
    public class BaseDownDto<T>
    {
        [JsonIgnore]
        public long UserId { get; set; }

        [JsonIgnore]
        public string CompanyIds { get; set; }

        [JsonIgnore]
        public IEnumerable<long> Companies { get; }

        [JsonIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Derived classes may hide this with their own mapped CalnorexId, as
        /// BaseFormElementItemDownDto does.
        /// </summary>
        [JsonIgnore]
        public T CalnorexId { get; set; }
    }

    /// <summary>
    /// The inherited CalnorexId is not redeclared here and stays JsonIgnore, so a form element's
    /// CalnorexId is never taken from the JSON.
    /// </summary>
    public class BaseFormElementDownDto<T> : BaseDownDto<T>, IBaseFormElementEntity<T>
    {
        [JsonProperty("groupe")]
        public string GroupName { get; set; }

        [JsonProperty("libellePropriete")]
        public string Title { get; set; }

        [JsonProperty("ordreTri")]
        public int Position { get; set; }

        [JsonProperty("saisieObligatoire")]
        public bool IsRequired { get; set; }

        [JsonProperty("idTypePropriete")]
        public long TypeId { get; set; }

        [JsonProperty("typeValeur")]
        public string ValueType { get; set; }

        /// <summary>
        /// Nullable, so a missing or null "tailleMax" gives null rather than 0.
        /// </summary>
        [JsonProperty("tailleMax")]
        public int? MaxSize { get; set; }

        [JsonProperty("valeurDefaut")]
        public string DefaultValue { get; set; }

        /// <summary>
        /// The min and max bounds stay as the raw strings sent and are not parsed here.
        /// </summary>
        [JsonProperty("valeurMin")]
        public string ValueMini { get; set; }

        [JsonProperty("valeurMax")]
        public string ValueMaxi { get; set; }
    }

    /// <summary>
    /// The new CalnorexId hides the base one, so only this property is filled from "idChoix"; the
    /// base CalnorexId stays 0 when reached through a BaseDownDto reference.
    /// </summary>
    public class BaseFormElementItemDownDto : BaseDownDto<long>, IBaseFormElementItemEntity
    {
        [JsonProperty("idChoix")]
        public long CalnorexId { get; set; }

        [JsonProperty("libelleChoix")]
        public string Title { get; set; }

        [JsonProperty("libelleSecondaire")]
        public string Description { get; set; }

        [JsonProperty("libelleValeur")]
        public string ValueLabel { get; set; }

        [JsonProperty("estValeurParDefaut")]
        public bool IsDefaultValue { get; set; }

        [JsonProperty("ordreTri")]
        public int Position { get; set; }

        /// <summary>
        /// Nullable, so a choice with no "valeur" keeps null instead of 0.
        /// </summary>
        [JsonProperty("valeur")]
        public double? Value { get; set; }
    }

    /// <summary>
    /// Generic list envelope: the elements under "liste" come with the "truncate" flag, the update
    /// date and an optional limit.
    /// </summary>
    public class BaseReferenceDownDto<T>
    {
        [JsonProperty("truncate")]
        public bool DeleteAll { get; set; }

        [JsonProperty("dateMaj")]
        public DateTime? UpdatedAt { get; set; }

        [JsonProperty("limite")]
        public int? Limit { get; set; }

        [JsonProperty("liste")]
        public IEnumerable<T> References { get; set; }
    }

    /// <summary>
    /// Has the same envelope fields as BaseReferenceDownDto but does not derive from it, so the
    /// element list sits under "cartes" and the date is named LastUpdate. A change to one envelope
    /// has to be repeated in the other.
    /// </summary>
    public class CardsDownDto
    {
        [JsonProperty("truncate")]
        public bool DeleteAll { get; set; }

        [JsonProperty("dateMaj")]
        public DateTime? LastUpdate { get; set; }

        [JsonProperty("cartes")]
        public IEnumerable<CardDownDto> Cards { get; set; }

        [JsonProperty("limite")]
        public int? Limit { get; set; }
    }
}
