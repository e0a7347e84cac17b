/*
 * Stores one day's figures of a quotation for its history. It is built from the same
 * IQuotationDetailEntity shape as the latest-value entity, but keyed per quotation and calendar
 * day. The public constructor copies the figures through the private one and adds the parent id
 * and the market fields. The members at the end format the stored values for display.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class QuotationDetailHistoryEntity : BaseEntity<string>, IQuotationDetailHistoryEntity
    {
        /// <summary>
        /// No constructor here sets Since, so it stays DateTime.MinValue until it is assigned.
        /// </summary>
        public DateTime Since { get; set; }

        #region Constructors

        public QuotationDetailHistoryEntity()
        {
        }

        /// <summary>
        /// date.Date drops the time of day, so two entries of the same quotation on the same day
        /// get the same key, while the full time is still kept in Date. The day's text follows the
        /// current culture's default DateTime format, time part included.
        /// </summary>
        private QuotationDetailHistoryEntity(string quotationId, bool toDelete, DateTime updatedAt, string timetable, double value, double variation, double opening, double minimum, double maximum, long volume, long po, DateTime date, string marketCode) : base($"{quotationId}_{date.Date}")
        {
            QuotationId = quotationId;
            ToDelete = toDelete;
            UpdatedAt = updatedAt;
            Timetable = timetable;
            Value = value;
            Variation = variation;
            Opening = opening;
            Minimum = minimum;
            Maximum = maximum;
            Volume = volume;
            Po = po;
            Date = date;
            MarketCode = marketCode;
        }

        public QuotationDetailHistoryEntity(string quotationsId, string marketName, bool isMarketClosed, string marketClosedDate, IQuotationDetailEntity entity) : this(entity.CalnorexId, entity.ToDelete, entity.UpdatedAt, entity.Timetable, entity.Value, entity.Variation, entity.Opening, entity.Minimum, entity.Maximum, entity.Volume, entity.Po, entity.Date, entity.MarketCode)
        {
            QuotationsId = quotationsId;
            IsMarketClosed = isMarketClosed;
            MarketClosedDate = marketClosedDate;
            MarketName = marketName;
        }

        #endregion Constructors

        #region Properties

        public string QuotationsId { get; set; }

        public string QuotationId { get; set; }

        public bool ToDelete { get; set; }

        public DateTime UpdatedAt { get; set; }

        public string Timetable { get; set; }

        public string MarketName { get; set; }

        public double Value { get; set; }

        public double Variation { get; set; }

        public double Opening { get; set; }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public long Volume { get; set; }

        public long Po { get; set; }

        public DateTime Date { get; set; }

        public string MarketCode { get; set; }

        public bool IsMarketClosed { get; set; }

        public string MarketClosedDate { get; set; }

        #endregion Properties

        #region non saved properties

        public string ShortDate => Date.ToString("dd MMM yy");
        public string ShortTime => Date.ToString("HH\\hmm");
        public string FormattedValue => Value.ToString("0.00");
        /// <summary>
        /// There is no zero case here: 0 gives "0.00", 0.8 gives "+0.80" and -1.2 gives "-1.20".
        /// </summary>
        public string FormattedVariation => Variation > 0 ? $"+{Variation.ToString("0.00")}" : Variation.ToString("0.00");

        public bool IsLastItem { get; set; }
        public string Name { get; set; }
        public int Position { get; set; }
    }

    #endregion non saved properties
}
