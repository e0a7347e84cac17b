/*
 * Stores a card with optional child items, copied from an ICardEntity. Both public constructors
 * feed the private one, which sets every field and then chooses the key by card type. Market-info
 * cards get user 0, no companies and just the remote id as key, so their key does not depend on
 * who is signed in. Other cards get a per-user, per-company key. Items are held in memory only and
 * must be supplied with the card.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class CardEntity : BaseEntity<long>, ICardEntity
    {
        #region CTOR

        public CardEntity()
        {
        }


        /// <summary>
        /// No base constructor is named, so BaseEntity's parameterless one runs first, reading
        /// Preferences and setting a provisional Id. The branch below then overwrites UserId,
        /// CompanyIds and Id.
        /// </summary>
        private CardEntity(long entityId, long? imageId, string title, long typeId, CardTypeEnum type, string description, int position, DateTime expirationDate, DateTime date, string link, bool toDelete, int? recolte)
        {
            
               ImageId = imageId;
               Title = title;
               TypeId = typeId;
               Type = type;
               Description = description;
               Position = position;
               ExpirationDate = expirationDate;
               Date = date;
               Link = link;
               ToDelete = toDelete;
               HarvestYear = recolte;
               // Assigned before the branch because both key forms use it.
               CalnorexId = entityId;
              // Example with remote id 40: a MarketInfo card gets Id "40", and any other type, for
              // user 12 and companies "3-5", gets "12_3-5_40".
              if (Type == CardTypeEnum.MarketInfo)
            {
                 UserId = 0;
                 CompanyIds = string.Empty;
                 Id = $"{CalnorexId}";
            }
              else
            {
                 UserId = Preferences.Get("UserId", 0L);  
                 // Unlike BaseEntity, this reads SelectedCompanyIds even when a farm is selected,
                 // so CompanyIds can differ from the provisional value.
                 CompanyIds = Preferences.Get("SelectedCompanyIds", string.Empty);
                 Id = $"{UserId}_{ (string.IsNullOrEmpty(CompanyIds) ? "0" : CompanyIds)}_{CalnorexId}";
            }
               
        }

        /// <summary>
        /// Leaves UpdatedAt null; the three-argument overload records it.
        /// </summary>
        public CardEntity(ICardEntity entity, IEnumerable<CardItemEntity> items) : this(entity.CalnorexId,
                                                                                        entity.ImageId,
                                                                                        entity.Title,
                                                                                        entity.TypeId,
                                                                                        entity.Type,
                                                                                        entity.Description,
                                                                                        entity.Position,
                                                                                        entity.ExpirationDate,
                                                                                        entity.Date,
                                                                                        entity.Link,
                                                                                        entity.ToDelete,
                                                                                        entity.HarvestYear)
        {
            Items = items;
        }

        /// <summary>
        /// Same as the two-argument overload, plus UpdatedAt, which may itself be null.
        /// </summary>
        public CardEntity(ICardEntity entity, IEnumerable<CardItemEntity> items, DateTime? updatedAt) : this(entity.CalnorexId,
                                                                                        entity.ImageId,
                                                                                        entity.Title,
                                                                                        entity.TypeId,
                                                                                        entity.Type,
                                                                                        entity.Description,
                                                                                        entity.Position,
                                                                                        entity.ExpirationDate,
                                                                                        entity.Date,
                                                                                        entity.Link,
                                                                                        entity.ToDelete,
                                                                                        entity.HarvestYear)
        {
            Items = items;
            UpdatedAt = updatedAt;
        }
        public long? ImageId { get; set; }
        public string Title { get; set; }
        public long TypeId { get; set; }
        public CardTypeEnum Type { get; set; }
        public string Description { get; set; }
        public int Position { get; set; }
        public DateTime ExpirationDate { get; set; }
        public DateTime Date { get; set; }
        public string Link { get; set; }
        public bool ToDelete { get; set; }
        public int? HarvestYear { get; set; }
        public DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Not a column, so the items are not saved with the card and have to be set again whenever
        /// the card is rebuilt.
        /// </summary>
        [SQLite.Ignore]
        public IEnumerable<CardItemEntity> Items { get; set; }
        #endregion
    }
}
