using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
    /// <summary>
    /// Represents the contract entity, this entity hold the total quantity and title of a contract
    /// </summary>
    public class ContractEntity : BaseEntity<long>, IContractEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContractEntity"/> class.
        /// </summary>
        public ContractEntity()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContractEntity"/> class.
        /// </summary>
        /// <param name="cultureId">The culture identifier, that correspond to the calnorex identifier of the culture.</param>
        /// <param name="companyId">The company identifier, that correspond to the calnorex identifier of the current company.</param>
        /// <param name="harvestYear">The harvest year.</param>
        /// <param name="contractQty">The contract quantity.</param>
        /// <param name="deliveredQty">The delivered quantity.</param>
        /// <param name="ralQty">The ral quantity.</param>
        /// <param name="label">The title of the culture.</param>
        /// <param name="contractQtyLabel">The contract quantity label title.</param>
        /// <param name="dateLabel">The date label.</param>
        /// <param name="priceLabel">The price label.</param>
        /// <param name="redPrice">if set to true the price will be shown in red.</param>
        /// <param name="date">The date.</param>
        /// <param name="expirationDate">The expiration date.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="listLabelRow3">List cultures row3.</param>
        public ContractEntity(long cultureId, long companyId, long harvestYear, double contractQty, double deliveredQty, double ralQty
            , string label, string contractQtyLabel, string dateLabel, string priceLabel, bool redPrice, DateTime date, DateTime expirationDate, string direction
            , ContractDetailDownDto item, IEnumerable<string> listLabelRow3, string labelColor, string labelPriceColor)
        {
            // CalnorexId comes from the detail item, not from a parameter, so item must not be null
            // or the constructor throws.
            CalnorexId = item.CalnorexId;
            // The composite key joins user, company and server id, e.g. user 5, company 12 and id
            // 340 give "5_12_340"; UserId is read before this constructor body assigns anything,
            // so it is whatever the base class supplies.
            Id = $"{UserId}_{companyId}_{CalnorexId}";
            CultureId = cultureId;
            CompanyId = companyId;
            HarvestYear = harvestYear;
            ContractQty = contractQty;
            DeliveredQty = deliveredQty;
            RalQty = ralQty;
            Label = label;
            ContractQtyLabel = contractQtyLabel;
            DateLabel = dateLabel;
            PriceLabel = priceLabel;
            RedPrice = redPrice;
            Date = date;
            ExpirationDate = expirationDate;
            Direction = direction;
            Item = item;
            ListLabelRow3 = listLabelRow3;
            // The row-3 labels are built from ListLabelRow3, so ListLabelRow3 must be assigned
            // before these two calls.
            LabelRow3 = GetLabelRow3();
            LabelAgriRow3 = GetAgriLabelRow3();
            Position = item.Position;
            LabelColor = labelColor;
            PriceLabelColor = labelPriceColor;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContractEntity"/> class.
        /// </summary>
        /// <param name="entityId">The identifier.</param>
        /// <param name="cultureId">The culture identifier, that correspond to the calnorex identifier of the culture.</param>
        /// <param name="companyId">The company identifier, that correspond to the calnorex identifier of the current company.</param>
        /// <param name="harvestYear">The harvest year.</param>
        /// <param name="contractQty">The contract quantity.</param>
        /// <param name="deliveredQty">The delivered quantity.</param>
        /// <param name="ralQty">The ral quantity.</param>
        /// <param name="label">The title of the culture.</param>
        /// <param name="contractQtyLabel">The contract quantity label title.</param>
        /// <param name="dateLabel">The date label.</param>
        /// <param name="priceLabel">The price label.</param>
        /// <param name="redPrice">if set to true the price will be shown in red.</param>
        /// <param name="date">The date.</param>
        /// <param name="expirationDate">The expiration date.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="labelRow3">The culture label row3.</param>
        public ContractEntity(long entityId, long cultureId, long companyId, long harvestYear, double contractQty, double deliveredQty, double ralQty
            , string label, string contractQtyLabel, string dateLabel, string priceLabel, bool redPrice, DateTime date, DateTime expirationDate, string direction
            , string labelRow3, ContractDetailDownDto item, IEnumerable<string> listLabelRow3, string labelColor, string labelPriceColor)
            : base(entityId)
        {
            // The base constructor receives entityId, but CalnorexId and Id are then overwritten
            // from item, so item's id wins over entityId.
            CalnorexId = item.CalnorexId;
            Id = $"{UserId}_{companyId}_{CalnorexId}";
            CultureId = cultureId;
            CompanyId = companyId;
            HarvestYear = harvestYear;
            ContractQty = contractQty;
            DeliveredQty = deliveredQty;
            RalQty = ralQty;
            Label = label;
            ContractQtyLabel = contractQtyLabel;
            DateLabel = dateLabel;
            PriceLabel = priceLabel;
            RedPrice = redPrice;
            Date = date;
            ExpirationDate = expirationDate;
            Direction = direction;
            // This value is replaced a few lines later by GetLabelRow3, so the labelRow3 argument
            // has no lasting effect.
            LabelRow3 = labelRow3;
            Item = item;
            ListLabelRow3 = listLabelRow3;
            // Runs after ListLabelRow3 is set; moving it above that assignment would always yield
            // an empty label.
            LabelRow3 = GetLabelRow3();
            LabelAgriRow3 = GetAgriLabelRow3();
            // UpdatedAt is stamped with local device time on each construction through this
            // overload; the other public constructor leaves it at its default.
            UpdatedAt = DateTime.Now;
            Position = item.Position;
            LabelColor = labelColor;
            PriceLabelColor = labelPriceColor;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContractEntity"/> class.
        /// </summary>
        /// <param name="entity">The contract entity.</param>
        /// <param name="priceObjectives">The price objectives.</param>
        public ContractEntity(IContractEntity entity, IEnumerable<ContractPriceObjectiveDownDto> priceObjectives)
        : this(entity.CalnorexId, entity.CultureId, entity.CompanyId, entity.HarvestYear, entity.ContractQty, entity.DeliveredQty, entity.RalQty
              , entity.Label, entity.ContractQtyLabel, entity.DateLabel, entity.PriceLabel, entity.RedPrice, entity.Date, entity.ExpirationDate, entity.Direction
              , entity.LabelRow3, entity.Item, entity.ListLabelRow3, entity.LabelColor, entity.PriceLabelColor)
        {
            // Repeats the id assignment from entity.Item, with the same result as the chained
            // constructor; entity.Item must not be null.
            CalnorexId = entity.Item.CalnorexId;
            Id = $"{UserId}_{entity.CompanyId}_{CalnorexId}";
            PriceObjectives = priceObjectives;
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public long Type { get; set; }

        /// <summary>
        /// Gets the culture identifier.
        /// </summary>
        public long CultureId { get; set; }

        /// <summary>
        /// Gets the company identifier.
        /// </summary>
        public long CompanyId { get; set; }

        /// <summary>
        /// Gets the harvest year.
        /// </summary>
        public long HarvestYear { get; set; }

        /// <summary>
        /// Gets the contract quantity.
        /// </summary>
        public double ContractQty { get; set; }

        /// <summary>
        /// Gets the delivered quantity.
        /// </summary>
        public double DeliveredQty { get; set; }

        /// <summary>
        /// Gets the ral quantity.
        /// </summary>
        public double RalQty { get; set; }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Gets the label color.
        /// </summary>
        public string LabelColor { get; set; }

        /// <summary>
        /// Gets the contract quantity label.
        /// </summary>
        public string ContractQtyLabel { get; set; }

        /// <summary>
        /// Gets the date label.
        /// </summary>
        public string DateLabel { get; set; }

        /// <summary>
        /// Gets the price label.
        /// </summary>
        public string PriceLabel { get; set; }

        /// <summary>
        /// Gets the price label color.
        /// </summary>
        public string PriceLabelColor { get; set; }

        /// <summary>
        /// Gets if the price label is red.
        /// </summary>
        public bool RedPrice { get; set; }

        /// <summary>
        /// Gets the date.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets the expiration date.
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Gets the direction.
        /// </summary>
        public string Direction { get; set; }

        /// <summary>
        /// Gets the label row3.
        /// </summary>
        public string LabelRow3 { get; set; }

        /// <summary>
        /// Gets the AgriLabel row3.
        /// </summary>
        public string LabelAgriRow3 { get; set; }

        /// <summary>
        /// Gets the last update at date time.
        /// </summary>
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        public int Position { get; set; }

        public string DetailComments { get; set; }

        /// <summary>
        /// Gets or sets the content value.
        /// </summary>
        [Ignore]
        public ContractDetailDownDto Item { get; set; }

        /// <summary>
        /// Gets the list of extra labels.
        /// a cultures row3.
        /// </summary>
        [Ignore]
        public IEnumerable<string> ListLabelRow3 { get; set; }

        /// <summary>
        /// Gets the culture price objectives.
        /// </summary>
        [Ignore]
        public IEnumerable<ContractPriceObjectiveDownDto> PriceObjectives { get; set; }

        /// <summary>
        /// Gets the formatted label row3.
        /// </summary>
        /// <returns>the formatted label row3.</returns>
        private string GetLabelRow3()
        {
            // Joins only the non-empty labels with line breaks, e.g. { "A", "", "B" } gives
            // "A\nB"; null or all-empty input gives an empty string.
            var label = string.Empty;
            if (ListLabelRow3 != null && ListLabelRow3.Any(x => !string.IsNullOrEmpty(x)))
            {
                label = string.Join("\n", ListLabelRow3.Where(x => !string.IsNullOrEmpty(x)));
            }

            return label;
        }

        /// <summary>
        /// Gets the formatted label row3.
        /// </summary>
        /// <returns>the formatted label row3.</returns>
        private string GetAgriLabelRow3()
        {
            // Unlike GetLabelRow3, empty entries are kept and every entry gets a trailing
            // semicolon, e.g. { "A", "", "B" } gives "A;;B;"; null input gives an empty string.
            var label = string.Empty;
            if (ListLabelRow3 != null)
            {
                foreach (var item in ListLabelRow3)
                    label += item + ";";
            }
            return label;
        }
    }
}
