/*
 * Makes Newtonsoft.Json read and write dates as text in one fixed pattern.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Calnorex.Dorvenia.Model.DTOs
{
    public class CustomJsonDateTimeConverter : IsoDateTimeConverter
    {
        public CustomJsonDateTimeConverter()
        {
            // With no zone or fraction fields, writing drops offsets and sub-second digits.
            DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        }
    }
}
