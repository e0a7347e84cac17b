using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using System;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// Represents the home page entity.
    /// </summary>
    public class HomePageEntity : BaseEntity<long?>, IHomePageEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageEntity"/> class.
        /// </summary>
        public HomePageEntity() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageEntity"/> class.
        /// </summary>
        /// <param name="deleteAll">if set to <c>true</c>, delete all the tab to the local database.</param>
        /// <param name="updatedAt">The last updated date.</param>
        /// <param name="diffTime">The difference time between the local and the server time.</param>
        private HomePageEntity(bool deleteAll, DateTime updatedAt, string diffTime)
        {
            // The base key stays at its default because no id is passed to the base constructor.
            DeleteAll = deleteAll;
            UpdatedAt = updatedAt;
            DiffTime = diffTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageEntity"/> class.
        /// </summary>
        /// <param name="entity">The home page entity.</param>
        public HomePageEntity(IHomePageEntity entity) : this(entity.DeleteAll, entity.UpdatedAt, entity.DiffTime) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageEntity"/> class.
        /// </summary>
        /// <param name="entity">The home page entity.</param>
        /// <param name="diffTime">The difference time between the local and the server time.</param>
        public HomePageEntity(IHomePageEntity entity, string diffTime) : this(entity.DeleteAll, entity.UpdatedAt, entity.DiffTime)
        {
            // The chained call first copies entity.DiffTime; this line then overrides it with the
            // argument.
            DiffTime = diffTime;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="HomePageEntity"/> should delete all tab in the database.
        /// </summary>
        public bool DeleteAll { get; set; }

        /// <summary>
        /// Gets the updated datetime.
        /// </summary>
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Gets the difference time between the local and the server.
        /// </summary>
        public string DiffTime { get; set; }

        /// <summary>
        /// Gets the list of cards.
        /// </summary>
        [Ignore]
        public IEnumerable<CardEntity> Cards { get; set; }

        /// <summary>
        /// Gets the list of quotation.
        /// </summary>
        [Ignore]
        public IEnumerable<QuotationEntity> Cotations { get; set; }
    }
}
