/*
 * Whole home-page payload, usable as an IHomePageEntity. It nests the carousel, quotations and
 * generic card sections alongside a top-level DeleteAll flag and update time.
 */
using System;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class HomePageDownDto : BaseDownDto<long?>, IHomePageEntity
    {
        [JsonProperty("truncate")] public bool DeleteAll { get; set; }
        [JsonProperty("dateMaj")] public DateTime UpdatedAt { get; set; }
        [JsonProperty("caroussel")] public CarouselDownDto Carousel { get; set; }
        [JsonProperty("cotations")] public QuotationsDownDto Quotations { get; set; }
        [JsonProperty("generique")] public GeneriqueDownDto Generic { get; set; }
        /// <summary>
        /// Not read from JSON, so it stays null until code sets it.
        /// </summary>
        [JsonIgnore] public string DiffTime { get; set; }
    }
}
