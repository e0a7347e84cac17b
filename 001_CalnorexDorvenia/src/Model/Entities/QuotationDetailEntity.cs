/*
 * Stores the latest figures of one quotation, keyed by the source entity's CalnorexId, together
 * with its market and whether that market is closed. The public constructor copies the figures
 * from an IQuotationDetailEntity through the private constructor. It then adds the parent id and
 * the market fields passed alongside. The members after the properties region turn the date and
 * the numbers into display text.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class QuotationDetailEntity : BaseEntity<string>, IQuotationDetailEntity
    {
        #region Constructors

        public QuotationDetailEntity()
        {
        }

        /// <summary>
        /// A null quotation id gives the key "", while QuotationId itself keeps null.
        /// </summary>
        private QuotationDetailEntity(string quotationId, bool toDelete, DateTime updatedAt, string timetable, double value, double variation, double opening, double minimum, double maximum, long volume, long po, DateTime date, string marketCode) : base(quotationId ?? "")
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

        public QuotationDetailEntity(string quotationsId, string marketName, bool isMarketClosed, string marketClosedDate, IQuotationDetailEntity entity) : this(entity.CalnorexId, entity.ToDelete, entity.UpdatedAt, entity.Timetable, entity.Value, entity.Variation, entity.Opening, entity.Minimum, entity.Maximum, entity.Volume, entity.Po, entity.Date, entity.MarketCode)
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

        /// <summary>
        /// Shows the day, the abbreviated month and a two-digit year, with the month name taken
        /// from the current culture.
        /// </summary>
        public string ShortDate => Date.ToString("dd MMM yy");
        /// <summary>
        /// The backslash makes the letter h a literal, so 14:05 shows as "14h05".
        /// </summary>
        public string ShortTime => Date.ToString("HH\\hmm");
        public string FormattedValue => Value.ToString("0.00");

        public string FormattedVariation
        {
            get
            {
                if (Variation != 0)
                {
                    // 0.8 gives "+0.80" and -1.2 gives "-1.20", while exactly zero falls through
                    // to "-".
                    return Variation > 0 ? $"+{Variation.ToString("0.00")}" : Variation.ToString("0.00");
                }

                return "-";
            }
        }

        /// <summary>
        /// No constructor here assigns IsLastItem, Name or Position, so they stay false, null and 0
        /// until they are set from outside.
        /// </summary>
        public bool IsLastItem { get; set; }
        public string Name { get; set; }
        public int Position { get; set; }
    }

    #endregion non saved properties
}
