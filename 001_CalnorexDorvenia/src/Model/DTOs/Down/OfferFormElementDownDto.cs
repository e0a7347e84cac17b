/*
 * Form element of an offer that adds two things to the shared form-element base: a server id from
 * "idPropriete" and its choices from "choix". The choice type adds nothing to its own base.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class OfferFormElementDownDto : BaseFormElementDownDto<long>, IBaseFormElementEntity<long>
    {
        [JsonProperty("idPropriete")]
        public long CalnorexId { get; set; }
        [JsonProperty("choix")]
        public IEnumerable<OfferFormElementItemDownDto> Items { get; set; }
    }

    public class OfferFormElementItemDownDto : BaseFormElementItemDownDto, IBaseFormElementItemEntity
    {
    }
}
