/*
 * Flattens a contract entity, plus a culture name and a company name passed in by the caller, into
 * display properties that the constructor sets once. Only Details raises change notifications.
 * Assigning it also copies the detail's alert, price, quantity and comment into four plain
 * properties.
 */
using System;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using ReactiveUI;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class ContractGroupItemEntityWrapper : ReactiveObject
    {
        private ContractDetailEntity _details;

        public ContractGroupItemEntityWrapper(ContractEntity item, string culture, string companyName)
        {
            PriceLabel = item.PriceLabel;
            QuantityLabel = item.Label;
            // Joins the culture with the contract quantity label, so "Wheat" and "120 T" give
            // "Wheat - 120 T". A null culture leaves just " - 120 T".
            Title = culture + " - " + item.ContractQtyLabel;
            Recolte = item.HarvestYear;
            IsPriceRed = item.RedPrice;
            ContractId = item.Id;
            // String interpolation turns the id into text, and a null id becomes an empty string.
            CalnorexId = $"{item.CalnorexId}";
            CompanyName = companyName;
            CompanyId = item.CompanyId;
            // Id and ContractId both hold item.Id, just as QuantityLabel and Label both hold
            // item.Label.
            Id = item.Id;
            Date = item.DateLabel;
            Ordre = item.Position;
            ContractQtyLabel = item.ContractQtyLabel;
            Label = item.Label;
            LabelLine3 = item.LabelRow3;
            DateContract = item.Date;
        }

        public string Label { get; set; }

        public string LabelLine3 { get; set; }

        public string ContractQtyLabel { get; set; }

        public int Ordre { get; set; }

        public string Date { get; set; }

        public string Id { get; set; }

        public string CalnorexId { get; set; }

        public string PriceLabel { get; set; }

        public string QuantityLabel { get; set; }

        public string Title { get; set; }

        public long Recolte { get; set; }

        public bool IsPriceRed { get; set; }

        public string ContractId { get; set; }

        public string CompanyName { get; set; }

        public long CompanyId { get; set; }

        public DateTime DateContract { get; set; }

        public ContractDetailEntity Details
        {
            get => _details;
            set
            {
                this.RaiseAndSetIfChanged(ref _details, value);
                SetDetailProperties();
            }
        }

        /// <summary>
        /// Runs after every Details assignment. When Details is null, all four properties become
        /// null instead of keeping their old values.
        /// </summary>
        private void SetDetailProperties()
        {
            AlertLabel = Details?.Alert;
            FormattedPrice = Details?.Price;
            FormattedQuantity = Details?.Quantity;
            CommentLabel = Details?.Comment;
        }

        public string AlertLabel { get; set; }
        public string FormattedPrice { get; set; }
        public string FormattedQuantity { get; set; }
        public string CommentLabel { get; set; }
    }
}
