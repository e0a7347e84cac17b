/*
 * Pairs an image id with a file name; with no JsonProperty attributes, Newtonsoft.Json matches
 * keys by property name.
 */
using Newtonsoft.Json;

namespace Calnorex.Dorvenia.Model.DTOs.Down
{
    public class ImageFileDownDto
    {
        public ImageFileDownDto()
        {
        }

        public ImageFileDownDto(long id, string fileName)
        {
            Id = id;
            FileName = fileName;
        }

        public long Id { get; set; }
        public string FileName { get; set; }
    }
}
