/*
 * Offers tree read as one JSON payload. OffersDownDto holds the cultures, each culture holds
 * groups, each group holds items, and each item holds price objectives. Only the culture carries
 * the harvest year ("recolte"), so the harvest year and parent ids on groups and items are ignored
 * by the serializer. They stay at their defaults (0 or null) after reading until other code sets
 * them. The top-level "truncate", "afficherSens" and "limite" values sit beside the culture list.
 */
using System;
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class OffersDownDto : BaseDownDto<long?>, IOffersEntity
    {
        [JsonProperty("truncate")]
        public bool DeleteAll { get; set; }
        [JsonProperty("afficherSens")]
        public bool IsDirectionVisible { get; set; }
        [JsonProperty("cultures")]
        public IEnumerable<CultureOfferDownDto> Cultures { get; set; }
        /// <summary>
        /// Limit is nullable, so a payload without "limite" leaves null rather than 0.
        /// </summary>
        [JsonProperty("limite")]
        public int? Limit { get; set; }
    }

    /// <summary>
    /// One culture block. CalnorexId is the server id, used with HarvestYear to place it.
    /// </summary>
    public class CultureOfferDownDto : BaseDownDto<long>, ICultureOfferEntity
    {
        [JsonProperty("id")]
        public long CalnorexId { get; set; }
        [JsonProperty("sens")]
        public string Direction { get; set; }
        [JsonProperty("recolte")]
        public int HarvestYear { get; set; }
        [JsonProperty("ordre")]
        public int Position { get; set; }
        [JsonProperty("libelleAccueil")]
        public string Title { get; set; }
        [JsonProperty("observationCulture")]
        public string Description { get; set; }
        /// <summary>
        /// Cultures, groups and items each have their own "supprimer" flag, which reads as false
        /// when the key is absent.
        /// </summary>
        [JsonProperty("supprimer")]
        public bool ToDelete { get; set; }
        [JsonProperty("groupes")]
        public IEnumerable<CultureOfferGroupDownDto> Groups { get; set; }
        [JsonProperty("messageHoraire")]
        public string OfferMessage { get; set; }

        /// <summary>
        /// OfferId is not read from JSON, and it is a string while the culture's own server id is a
        /// long.
        /// </summary>
        [JsonIgnore]
        public string OfferId { get; set; }
    }

    /// <summary>
    /// Group level of the tree; its base takes a string type argument, unlike the long used for
    /// cultures and items.
    /// </summary>
    public class CultureOfferGroupDownDto : BaseDownDto<string>, ICultureOfferGroupEntity
    {
        [JsonProperty("groupe")]
        public string Title { get; set; }
        [JsonProperty("observation")]
        public string Description { get; set; }
        [JsonProperty("idType")]
        public long TypeId { get; set; }
        [JsonProperty("ordre")]
        public int Position { get; set; }
        [JsonProperty("supprimer")]
        public bool ToDelete { get; set; }
        [JsonProperty("reduit")]
        public bool IsCollapsed { get; set; }
        [JsonProperty("items")]
        public IEnumerable<CultureOfferItemDownDto> Items { get; set; }

        /// <summary>
        /// The serializer ignores this, because the JSON gives the harvest year only on the culture
        /// above; it is 0 after reading.
        /// </summary>
        [JsonIgnore]
        public int HarvestYear { get; set; }
        [JsonIgnore]
        public string OfferId { get; set; }
    }

    public class CultureOfferItemDownDto : BaseDownDto<long>, ICultureOfferItemEntity
    {
        [JsonProperty("id")]
        public long CalnorexId { get; set; }
        [JsonProperty("idType")]
        public long TypeId { get; set; }
        [JsonProperty("libellePrincipal")]
        public string Title { get; set; }
        [JsonProperty("libelleQuantite")]
        public string Quantity { get; set; }
        [JsonProperty("libellePrix")]
        public string Price { get; set; }
        [JsonProperty("libelleAlerte")]
        public string Alert { get; set; }
        [JsonProperty("libelleCommentaire")]
        public string Comments { get; set; }
        [JsonProperty("ordre")]
        public int Position { get; set; }
        /// <summary>
        /// The expiry is nullable, while "dateMaj" is a non-nullable DateTime that becomes
        /// DateTime.MinValue when absent.
        /// </summary>
        [JsonProperty("datePeremption")]
        public DateTime? ExpirationDate { get; set; }
        [JsonProperty("dateMaj")]
        public DateTime UpdatedAt { get; set; }
        [JsonProperty("supprimer")]
        public bool ToDelete { get; set; }
        /// <summary>
        /// CompanyId is a single optional id, and "idListeSociete" is a separate list of ids; the
        /// two are read independently.
        /// </summary>
        [JsonProperty("idSociete")]
        public long? CompanyId { get; set; }
        [JsonProperty("idListeSociete")]
        public IEnumerable<long> OfferCompanies { get; set; }
        [JsonProperty("actionsDisponibles")]
        public IEnumerable<long> ActionIds { get; set; }
        [JsonProperty("objectifsPrix")]
        public IEnumerable<OfferObjectifDownDto> Objectifs { get; set; }

        /// <summary>
        /// GroupId is not read from JSON; it is a string, like the type argument of the group's
        /// base.
        /// </summary>
        [JsonIgnore]
        public string GroupId { get; set; }
        [JsonIgnore]
        public int HarvestYear { get; set; }
    }

    /// <summary>
    /// Price objective of an item, with the same shape as OperationPriceObjectiveDownDto, including
    /// a non-nullable company id.
    /// </summary>
    public class OfferObjectifDownDto : BaseDownDto<long>, IBaseObjectifEntity<long>
    {
        [JsonProperty("id")]
        public long CalnorexId { get; set; }
        [JsonProperty("idSociete")]
        public long CompanyId { get; set; }
        [JsonProperty("libelle")]
        public string Label { get; set; }
        [JsonProperty("datePeremption")]
        public DateTime? ExpirationDate { get; set; }
        [JsonProperty("ordre")]
        public int Position { get; set; }
    }
}
