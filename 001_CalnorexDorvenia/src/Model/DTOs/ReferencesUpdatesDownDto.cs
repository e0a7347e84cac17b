/*
 * Describes a server reply that lists, for each reference type, when that type was last updated.
 * The list is read from the JSON field "liste" into LastUpdates.
 */
using System;
using System.Collections.Generic;

using Calnorex.Dorvenia.Model.DTOs.Down;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs
{
    public class ReferenceUpdatesDownDto : BaseDownDto<IEnumerable<ReferenceUpdateDownDto>>
    {
        #region Properties

        [JsonProperty("liste")]
        public IEnumerable<ReferenceUpdateDownDto> LastUpdates { get; set; }

        #endregion
    }

    public class ReferenceUpdateDownDto
    {
        #region Properties

        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// This is nullable, so a missing or null "dateMaj" leaves it null.
        /// </summary>
        [JsonProperty("dateMaj")]
        public DateTime? UpdatedAt { get; set; }

        #endregion
    }
}
