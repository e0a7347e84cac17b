using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// Represents the margeEntity.
    /// </summary>
    public class MargeEntity : IMargeEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MargeEntity"/> class.
        /// </summary>
        public MargeEntity() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MargeEntity"/> class.
        /// </summary>
        /// <param name="isChild">value indicating whether this <see cref="MargeEntity"/> is child or parent.</param>
        /// <param name="firstLabel">the first label.</param>
        /// <param name="secondLabel">the second label.</param>
        /// <param name="thirdLabel">the third label.</param>
        /// <param name="valueColor">the value color.</param>
        /// <param name="position">the position.</param>
        public MargeEntity(bool isChild, string firstLabel, string secondLabel, string thirdLabel, string valueColor, int position)
        {
            // Rows are tagged with the current user from Preferences, or 0 when no user is stored;
            // this lets several users' rows share the table.
            IsChild = isChild;
            FirstLabel = firstLabel;
            SecondLabel = secondLabel;
            ThirdLabel = thirdLabel;
            ValueColor = valueColor;
            Position = position;
            // The copy constructor also runs this line, so copying a row re-tags it with the
            // current user rather than keeping the source's UserId.
            UserId = Preferences.Get("UserId", 0L);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MargeEntity"/> class.
        /// </summary>
        /// <param name="entity">The <see cref="MargeEntity"/>.</param>
        public MargeEntity(IMargeEntity entity) : this(entity.IsChild, entity.FirstLabel, entity.SecondLabel, entity.ThirdLabel, entity.ValueColor, entity.Position)
        {
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="MargeEntity"/> is child or parent.
        /// </summary>
        public bool IsChild { get; set; }

        /// <summary>
        /// Gets the first label.
        /// </summary>
        public string FirstLabel { get; set; }

        /// <summary>
        /// Gets the second label.
        /// </summary>
        public string SecondLabel { get; set; }

        /// <summary>
        /// Gets the third label.
        /// </summary>
        public string ThirdLabel { get; set; }

        /// <summary>
        /// Gets the value color.
        /// </summary>
        public string ValueColor { get; set; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets the user id.
        /// </summary>
        public long UserId { get; set; }
    }
}
