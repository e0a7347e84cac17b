/*
 * One company as the server sends it, usable as an ICompanyEntity. Its sites and contacts nest as
 * lists of SiteDownDto and ContactDownDto, and a ToDelete flag marks removal.
 */
using System;
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class CompanyDownDto : ICompanyEntity
    {
        [JsonProperty("id")] public long CalnorexId { get; set; }
        /// <summary>
        /// Nullable, so it stays null when the JSON gives no parent.
        /// </summary>
        [JsonProperty("idParent")] public long? ParentId { get; set; }
        [JsonProperty("libelle")] public string Name { get; set; }
        [JsonProperty("numClient")] public string ClientNumber { get; set; }
        [JsonProperty("actif")] public bool IsActive { get; set; }
        /// <summary>
        /// Non-nullable, so a missing key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("dateMaj")] public DateTime UpdatedAt { get; set; }
        [JsonProperty("sites")] public List<SiteDownDto> Sites { get; set; }
        [JsonProperty("contacts")] public List<ContactDownDto> Contacts { get; set; }
        [JsonProperty("supprimer")] public bool ToDelete { get; set; }
        /// <summary>
        /// Not in the JSON; local key set after deserializing, while CalnorexId holds the server id.
        /// </summary>
        [JsonIgnore] public string Id { get; set; }
    }
}
