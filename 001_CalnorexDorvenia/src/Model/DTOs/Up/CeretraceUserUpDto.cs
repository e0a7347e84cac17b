/*
 * Turns the user's form elements into an upload payload with one entry per element. Date-typed
 * values are formatted as text, and only selected items are sent as choices. It reuses the offer
 * choice DTO for those items.
 */
using System.Collections.Generic;
using System.Linq;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Up
{
    public class CeretraceUserUpDto
    {
        /// <summary>
        /// Leaves Properties null, which serializes as a null "proprietes".
        /// </summary>
        public CeretraceUserUpDto()
        {
        }

        public CeretraceUserUpDto(IEnumerable<FormViewWrapper> elements)
        {
            Properties = ConvertProperties(elements);
        }

        [JsonProperty("proprietes")]
        public IEnumerable<CeretraceUserPropertyUpDto> Properties { get; set; }

        private static IEnumerable<CeretraceUserPropertyUpDto>
            ConvertProperties(IEnumerable<FormViewWrapper> elements)
        {
            // If elements is null, the result is null. The Select is deferred, so the values are
            // read when the payload is enumerated. For value type "D" the value is Date formatted
            // as "yyyy-MM-dd HH:mm:ss", or null when Date is null. Other types send EntryValue as
            // is.
            return elements?.Select(x =>
                new CeretraceUserPropertyUpDto(x.Id.ToString(),
                    x.ValueType == "D" ? x.Date?.ToString("yyyy-MM-dd HH:mm:ss") : x.EntryValue, x.ValueType,
                    ConvertChoices(x)));
        }

        private static IEnumerable<OfferPropertyChoiceUpDto> ConvertChoices(FormViewWrapper x)
        {
            // Each selected item needs a non-null Id, because .Value on a null nullable throws
            // InvalidOperationException.
            return x.Items?.Where(item => item.IsSelected)
                .Select(item => new OfferPropertyChoiceUpDto(item.Id.Value, item.Value));
        }
    }
    
    public class CeretraceUserPropertyUpDto
    {
        public CeretraceUserPropertyUpDto(string propertyId, string value, string typeValue, IEnumerable<OfferPropertyChoiceUpDto> choices)
        {
            PropertyId = propertyId;
            Value = value;
            TypeValue = typeValue;
            Choices = choices;
        }

        [JsonProperty("idPropriete")]
        public string PropertyId { get; set; }

        [JsonProperty("valeur")]
        public string Value { get; set; }

        [JsonProperty("typeValeur")]
        public string TypeValue { get; set; }

        [JsonProperty("choix")]
        public IEnumerable<OfferPropertyChoiceUpDto> Choices { get; set; }
    }
}
