/*
 * Confirmation content for an offer read from JSON: a title, labels, quantity and price as
 * strings, success and failure notices, optional document and contract ids, and the confirmation
 * checkboxes.
 */
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.DTOs.Up;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class OfferValidationDownDto
    {
        public OfferValidationDownDto() { }

        [JsonProperty("titre")]
        public string Title { get; set; }
        [JsonProperty("libelle1")]
        public string FirstLabel { get; set; }
        [JsonProperty("libelle2")]
        public string SecondLabel { get; set; }
        /// <summary>
        /// Quantity and price arrive as strings rather than numbers and are not parsed here.
        /// </summary>
        [JsonProperty("quantite")]
        public string Quantity { get; set; }
        [JsonProperty("prix")]
        public string Price { get; set; }
        [JsonProperty("complement")]
        public string Complement { get; set; }
        [JsonProperty("messageInformatif")]
        public string Message { get; set; }
        [JsonProperty("notifOK")]
        public string NotiticationSuccess { get; set; }
        [JsonProperty("notifKO")]
        public string NotificationFail { get; set; }
        /// <summary>
        /// Both ids are nullable, so they are null when the server sends none.
        /// </summary>
        [JsonProperty("idDocumentCGU")]
        public long? CguDocumentId { get; set; }
        [JsonProperty("idProjetContrat")]
        public long? ProjectContractId { get; set; }
        /// <summary>
        /// The checkbox items use OfferCheckboxValidationDto from the Up DTO namespace imported
        /// above.
        /// </summary>
        [JsonProperty("checkboxConfirmation")]
        public IEnumerable<OfferCheckboxValidationDto> Checkboxes { get; set; }
    }
}
