using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// The Id is not auto-incremented, so callers supply it, and inserting a duplicate id fails on
    /// the primary key.
    /// </summary>
    public class FileEntity : IFileEntity
    {
        /// <summary>
        /// Gets the path on device.
        /// </summary>
        public string Path { get; set; }

        [PrimaryKey]
        public long Id { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileEntity"/> class.
        /// </summary>
        public FileEntity() { }
    }
}
