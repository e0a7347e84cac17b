/*
 * One contact of a company, nested in CompanyDownDto.Contacts and usable as an IContactEntity;
 * CompanyId holds the owning company's server id.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class ContactDownDto : IContactEntity
    {
        [JsonProperty("id")] public long CalnorexId { get; set; }
        [JsonProperty("idSociete")] public long CompanyId { get; set; }
        [JsonProperty("libelle")] public string Description { get; set; }
        [JsonProperty("prenom")] public string FirstName { get; set; }
        [JsonProperty("nom")] public string LastName { get; set; }
        [JsonProperty("telephone")] public string Phone { get; set; }
        [JsonProperty("mobile")] public string Mobile { get; set; }
        [JsonProperty("email")] public string Mail { get; set; }
        /// <summary>
        /// Not read from JSON: CalnorexId holds the server id, and this local key stays null until
        /// code sets it.
        /// </summary>
        [JsonIgnore] public string Id { get; set; }
    }
}
