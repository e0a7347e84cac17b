using Calnorex.Dorvenia.Model.Entities.Interfaces;
using PageUpX.Core.Entities;
using SQLite;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// Represents the ContractsEntity.
    /// </summary>
    /// <seealso cref="IContractsEntity" />
    public class ContractsEntity : IContractsEntity
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// Stored as a plain column; the auto-increment key means each insert adds a new row.
        /// </summary>
        public bool DisplayDirection { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContractsEntity"/> class.
        /// </summary>
        public ContractsEntity() { }
    }
}
