using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// Represents the ImageEntity.
    /// </summary>
    public class ImageEntity : IImageEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageEntity"/> class.
        /// </summary>
        public ImageEntity() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageEntity"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="fileName">Name of the file.</param>
        public ImageEntity(long id, string fileName)
        {
            // Id is the primary key with no auto-increment, so an existing Id must be updated
            // rather than inserted again.
            Id = id;
            Path = fileName;
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        [PrimaryKey]
        public long Id { get; set; }

        /// <summary>
        /// Gets the path.
        /// </summary>
        public string Path { get; set; }
    }
}
