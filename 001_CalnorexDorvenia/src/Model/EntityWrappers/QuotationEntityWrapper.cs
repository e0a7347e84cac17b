/*
 * Copies an IQuotationEntity's market code, label, date text, price, variation, unit, order and
 * update fields into a plain object, and adds three ready-to-display strings. The parameterless
 * constructor leaves everything at its default, so the formatted properties then show an empty
 * date and zero amounts.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;
using System.Linq;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class QuotationEntityWrapper
    {
        public QuotationEntityWrapper()
        {
        }

        /// <summary>
        /// Stores each argument unchanged; Date is already text and is never parsed.
        /// </summary>
        public QuotationEntityWrapper(string codeMarche,
                                      string shortLabel,
                                      string date,
                                      DateTime expirationDate,
                                      double price,
                                      double variation,
                                      string unit,
                                      int order,
                                      bool toDelete,
                                      DateTime updateDate,
                                      string id,
                                      long userId,
                                      string dateLabel)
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
            Id = id;
            UserId = userId;
            DateLabel = dateLabel;
        }

        /// <summary>
        /// Copies every interface member, including Id and UserId, so the wrapper keeps the
        /// source's key.
        /// </summary>
        public QuotationEntityWrapper(IQuotationEntity quotationEntity) : this(quotationEntity.CodeMarche,
                                                                               quotationEntity.ShortLabel,
                                                                               quotationEntity.Date,
                                                                               quotationEntity.ExpirationDate,
                                                                               quotationEntity.Price,
                                                                               quotationEntity.Variation,
                                                                               quotationEntity.Unit,
                                                                               quotationEntity.Order,
                                                                               quotationEntity.ToDelete,
                                                                               quotationEntity.UpdateDate,
                                                                               quotationEntity.Id,
                                                                               quotationEntity.UserId,
                                                                               quotationEntity.DateLabel)
        {
        }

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
        public string Id { get; set; }
        public long UserId { get; set; }
        /// <summary>
        /// A null Date shows as an empty string.
        /// </summary>
        public string FormattedDateTime => Date ?? "";
        /// <summary>
        /// Two decimals with the current culture's separator: 1.5 gives "1.50" (or "1,50"), and
        /// -0.256 gives "-0.26". No plus sign is added for rises.
        /// </summary>
        public string FormattedVariation => Variation.ToString("0.00");
        /// <summary>
        /// Same two-decimal format with " €/T" appended whatever Unit holds, so 212.4 gives "212.40
        /// €/T".
        /// </summary>
        public string FormattedPrice => Price.ToString("0.00") + " €/T";
    }
}
