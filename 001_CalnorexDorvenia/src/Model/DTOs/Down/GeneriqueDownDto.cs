/*
 * Generic section of the home page: a title and its CardHomeGenericDownDto cards, read through
 * HomePageDownDto.Generic.
 */
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{  
    public class GeneriqueDownDto
    {
        [JsonProperty("titre")] public string Title { get; set; }
        [JsonProperty("liste")] public List<CardHomeGenericDownDto> GenericCards { get; set; }
    }
}
