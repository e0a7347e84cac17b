/*
 * Stores a generic card of title and subtitle texts with their colours, a position, harvest year,
 * culture and type. It is built either from raw values or by copying an ICardHomeGenericEntity
 * together with a list title. Its key is made from the user, the selected companies and the card
 * title, not from a remote id, which this code never sets.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class CardHomeGenericEntity : BaseEntity<long>, ICardHomeGenericEntity
    {
        #region CTOR

        public CardHomeGenericEntity()
        {
        }

        /// <summary>
        /// Each of the four colours falls back to "#424242" when null or empty; the text values are
        /// stored as given.
        /// </summary>
        public CardHomeGenericEntity(string title, string titleColor, string titleValue, string titleValueColor, string subTitle, string subTitleColor,
            string subTitleValue, string subTitleValueColor, int position, int? harvestYear, long? cultureId, GenericHomeCardEnum type)
        {
            Title = title;
            TitleColor = !string.IsNullOrEmpty(titleColor) ? titleColor : "#424242";
            TitleValue = titleValue;
            TitleValueColor = !string.IsNullOrEmpty(titleValueColor) ? titleValueColor : "#424242"; 
            SubTitle = subTitle;
            SubTitleColor = !string.IsNullOrEmpty(subTitleColor) ? subTitleColor : "#424242"; 
            SubTitleValue = subTitleValue;
            SubTitleValueColor = !string.IsNullOrEmpty(subTitleValueColor) ? subTitleValueColor : "#424242";
            Position = position;
            HarvestYear = harvestYear;
            CultureId = cultureId;
            Type = type;
            // These overwrite the values the base constructor derived, and they read
            // SelectedCompanyIds even when a farm is selected.
            UserId = Preferences.Get("UserId", 0L);
            CompanyIds = Preferences.Get("SelectedCompanyIds", string.Empty);
            // Example: user 12, companies "3-5" and title "Stock" give "12_3-5_Stock". Two cards
            // with the same title for the same user and companies share one key, and a null title
            // leaves the key ending in "_".
            Id = $"{UserId}_{ (string.IsNullOrEmpty(CompanyIds) ? "0" : CompanyIds)}_{title}";
        }

        /// <summary>
        /// The title parameter only sets ListTitle; Title and the key both come from entity.Title.
        /// </summary>
        public CardHomeGenericEntity(string title, ICardHomeGenericEntity entity) : this(entity.Title,
                                                                                        entity.TitleColor,
                                                                                        entity.TitleValue,
                                                                                        entity.TitleValueColor,
                                                                                        entity.SubTitle,
                                                                                        entity.SubTitleColor,
                                                                                        entity.SubTitleValue,
                                                                                        entity.SubTitleValueColor,
                                                                                        entity.Position,
                                                                                        entity.HarvestYear,
                                                                                        entity.CultureId,
                                                                                        entity.Type)
        {
            ListTitle = title;
        }

        public string ListTitle { get; set; }
        public string Title { get; set; }
        public string TitleColor { get; set; }
        public string TitleValue { get; set; }
        public string TitleValueColor { get; set; }
        public string SubTitle { get; set; }
        public string SubTitleColor { get; set; }
        public string SubTitleValue { get; set; }
        public string SubTitleValueColor { get; set; }
        public int Position { get; set; }
        public int? HarvestYear { get; set; }
        public long? CultureId { get; set; }
        public GenericHomeCardEnum Type { get; set; }
        #endregion
    }
}
