/*
 * Stores one quotation line of a market, keyed by the source's CalnorexId, with its price,
 * variation, unit and display order. The public constructor copies every field of an
 * IQuotationEntity through the private constructor. That private constructor is the only one in
 * this class that passes a key to the base class.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class QuotationEntity : BaseEntity<string>, IQuotationEntity
    {
        #region Constructors

        public QuotationEntity()
        {
        }

        /// <summary>
        /// The id arrives as the last-but-one argument and goes to the base class rather than to a
        /// property here; Date stays text beside the typed ExpirationDate, so nothing is parsed.
        /// </summary>
        private QuotationEntity(string codeMarche, string shortLabel, string date, DateTime expirationDate, double price, double variation, string unit, int order, bool toDelete, DateTime updateDate, string id, string dateLabel) : base(id)
        {
            CodeMarche = codeMarche;
            ShortLabel = shortLabel;
            Date = date;
            ExpirationDate = expirationDate;
            Price = price;
            Variation = variation;
            Unit = unit;
            Order = order;
            ToDelete = toDelete;
            UpdateDate = updateDate;
            DateLabel = dateLabel;
        }

        public QuotationEntity(IQuotationEntity entity) : this(entity.CodeMarche, entity.ShortLabel, entity.Date, entity.ExpirationDate, entity.Price, entity.Variation, entity.Unit, entity.Order, entity.ToDelete, entity.UpdateDate, entity.CalnorexId, entity.DateLabel)
        {
        }

        #endregion Constructors

        #region Properties

        public string CodeMarche { get; set; }

        public string ShortLabel { get; set; }

        public string Date { get; set; }

        public DateTime ExpirationDate { get; set; }

        public double Price { get; set; }

        public double Variation { get; set; }

        public string Unit { get; set; }

        public int Order { get; set; }

        public bool ToDelete { get; set; }

        public DateTime UpdateDate { get; set; }

        public string DateLabel { get; set; }

        #endregion Properties
    }
}
