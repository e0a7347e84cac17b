/*
 * One site of a company, nested in CompanyDownDto.Sites and usable as an ISiteEntity;
 * CalnorexCompanyId holds the owning company's server id.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class SiteDownDto : ISiteEntity
    {
        [JsonProperty("id")] public long CalnorexId { get; set; }
        [JsonProperty("idSociete")] public long CalnorexCompanyId { get; set; }
        [JsonProperty("libelle")] public string Name { get; set; }
        [JsonProperty("adresse")] public string Address { get; set; }
        [JsonProperty("codePostal")] public string Zip { get; set; }
        [JsonProperty("ville")] public string City { get; set; }
        /// <summary>
        /// Not read from JSON, so this local key stays null until set.
        /// </summary>
        [JsonIgnore] public string Id { get; set; }
    }
}
