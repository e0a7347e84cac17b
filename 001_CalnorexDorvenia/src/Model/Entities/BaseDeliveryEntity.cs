/*
 * Holds a record of culture, company, quantity, weight, price, dates, display labels and quality
 * observation texts, stored under a string key built by BaseEntity. The copying constructor hands
 * every interface field to the private constructor. That constructor first passes the source's
 * remote id to BaseEntity, so the user, the selected farm or companies from Preferences and that
 * id form the key, and only then copies the fields. The two semicolon-separated quality label
 * strings are split on demand by read-only properties that are not stored.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class BaseDeliveryEntity : BaseEntity<long>, IBaseDeliveryEntity<long>
    {
        #region CTOR

        /// <summary>
        /// Still runs BaseEntity's parameterless constructor, so even an empty instance gets a key
        /// from the current Preferences.
        /// </summary>
        public BaseDeliveryEntity()
        {
        }

        /// <summary>
        /// Reached only through the copying constructor below; UpdatedAt and the two label strings
        /// stay at their defaults until that constructor sets them.
        /// </summary>
        private BaseDeliveryEntity(long id,
                                   long cultureId,
                                   long companyId,
                                   double quantity,
                                   string weight,
                                   string price,
                                   DateTime date,
                                   int recolte,
                                   DateTime expirationDate,
                                   bool toDelete,
                                   string firstRowFirstLabel,
                                   string firstRowSecondLabel,
                                   string secondRowLabel,
                                   string thirdRowLabel,
                                   string commentObsQualite,
                                   string firstRowColor) : base(id)
        {
            CultureId = cultureId;
            CompanyId = companyId;
            Quantity = quantity;
            Weight = weight;
            Price = price;
            Date = date;
            Recolte = recolte;
            ExpirationDate = expirationDate;
            ToDelete = toDelete;
            FirstRowFirstLabel = firstRowFirstLabel;
            FirstRowSecondLabel = firstRowSecondLabel;
            SecondRowLabel = secondRowLabel;
            ThirdRowLabel = thirdRowLabel;
            CommentObsQualite = commentObsQualite;
            FirstRowColor = firstRowColor;
        }

        /// <summary>
        /// The source entity's CalnorexId becomes the key's last part. Quality labels and UpdatedAt
        /// are not part of the interface, so they come as separate arguments.
        /// </summary>
        public BaseDeliveryEntity(IBaseDeliveryEntity<long> entity, DateTime updatedAt, string libelleObsQualiteEntete, string libelleObsQualite) : this(entity.CalnorexId,
                                                                                                                      entity.CultureId,
                                                                                                                      entity.CompanyId,
                                                                                                                      entity.Quantity,
                                                                                                                      entity.Weight,
                                                                                                                      entity.Price,
                                                                                                                      entity.Date,
                                                                                                                      entity.Recolte,
                                                                                                                      entity.ExpirationDate,
                                                                                                                      entity.ToDelete,
                                                                                                                      entity.FirstRowFirstLabel,
                                                                                                                      entity.FirstRowSecondLabel,
                                                                                                                      entity.SecondRowLabel,
                                                                                                                      entity.ThirdRowLabel,
                                                                                                                      entity.CommentObsQualite,
                                                                                                                      entity.FirstRowColor)
        {
            UpdatedAt = updatedAt;
            LibelleObsQualiteEntete = libelleObsQualiteEntete;
            LibelleObsQualite = libelleObsQualite;
        }

        public long CultureId { get; set; }
        public long CompanyId { get; set; }
        public double Quantity { get; set; }
        /// <summary>
        /// Weight and Price are kept as text, as received; nothing here parses them.
        /// </summary>
        public string Weight { get; set; }
        public string Price { get; set; }
        public DateTime Date { get; set; }
        public int Recolte { get; set; }
        public DateTime ExpirationDate { get; set; }
        public bool ToDelete { get; set; }

        public string FirstRowFirstLabel { get; set; }
        public string FirstRowSecondLabel { get; set; }
        public string FirstRowColor { get; set; }
        public string SecondRowLabel { get; set; }
        public string ThirdRowLabel { get; set; }
        public string CommentObsQualite { get; set; }
        /// <summary>
        /// Set only by the copying constructor from its updatedAt argument, not from the source
        /// entity.
        /// </summary>
        public DateTime UpdatedAt { get; set; }

        public string LibelleObsQualite { get; set; }
        public string LibelleObsQualiteEntete { get; set; }
        #endregion

        #region PROP

        /// <summary>
        /// Splits on ';' each time it is read. "a;b" gives "a" and "b", "a;;b" keeps an empty
        /// middle entry, and a null or empty string gives null rather than an empty sequence.
        /// SQLite ignores the property, so it is never stored.
        /// </summary>
        [SQLite.Ignore]
        public IEnumerable<string> LibelleObsQualiteList
        {
            get => !string.IsNullOrEmpty(LibelleObsQualite) ? LibelleObsQualite.Split(';') : null;
        }

        /// <summary>
        /// Same rule for the header labels: "x" gives the single entry "x", and an empty string
        /// gives null.
        /// </summary>
        [SQLite.Ignore]
        public IEnumerable<string> LibelleObsQualiteEnteteList
        {
            get => !string.IsNullOrEmpty(LibelleObsQualiteEntete) ? LibelleObsQualiteEntete.Split(';') : null;
        }
        #endregion

 
    }
}
