/*
 * Carousel section of the home-page payload, read through HomePageDownDto.Carousel: a DeleteAll
 * flag from the "truncate" key plus the cards it carries.
 */
using System.Collections.Generic;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class CarouselDownDto
    {
        [JsonProperty("truncate")] public bool DeleteAll { get; set; }
        [JsonProperty("cartes")] public IEnumerable<CardDownDto> Cards { get; set; }
    }
}
