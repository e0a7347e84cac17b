/*
 * Builds the summary card for one culture's deliveries, either from a downloaded DTO or from a
 * stored SummaryCardEntity. It copies each quantity both as a number and as text, and parses the
 * CaSecured and PotentialAverage strings into doubles. The two constructors fill the same
 * properties and differ only in how they clean those strings before parsing. IsOpen drives the
 * card's button caption.
 */
using System;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using ReactiveUI;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class DeliverySummaryEntityWrapper : ReactiveObject
    {
        private bool _isOpen;
        private string _buttonText;

        public DeliverySummaryEntityWrapper(DeliveriesSummaryCardDownDto dto, ReferenceEntity culture)
        {
            // Without a culture the card shows "-" and CultureId is 0.
            Name = culture != null ? culture.Name : "-";
            CultureId = culture?.ReferenceId ?? 0;
            Delivered = dto.QteLivre;
            ToDeliver = dto.QteALivrer;
            ToSell = dto.QteReste;
            Deposit = dto.QteDepot;
            // An empty or null value gives 0. Otherwise the "%" is removed and the rest is parsed
            // with the current culture's number format, so "45%" gives 45.
            CaSecur = string.IsNullOrEmpty(dto.CaSecured) ? 0 : Double.Parse(dto.CaSecured.ToString().Replace("%", ""));
            // Only the exact suffix " €/T" is stripped, so "180 €/T" gives 180.
            PotentialAverage = string.IsNullOrEmpty(dto.PotentialAverage) ? 0 : Double.Parse(dto.PotentialAverage.Replace(" €/T", ""));
            DeliveredValue = dto.QteLivre.ToString();
            ToDeliverValue = dto.QteALivrer.ToString();
            ToSellValue = dto.QteReste.ToString();
            DepositValue = dto.QteDepot.ToString();
            Color = dto.Color;
            TotalWeight = dto.QteTotal.ToString();
            CaSecurValue = dto.CaSecured;
            PotentialAverageValue = dto.PotentialAverage;
            CaSecureLabel = dto.CaSecuredLabel;
            PotentialAverageLabel = dto.PotentialAverageLabel;
            // The id is the display order, as in the entity constructor.
            Id = dto.Order;
            Url = "ble";
            // Assigning false still runs the setter body, which fills ButtonText even though the
            // value does not change.
            IsOpen = false;
            Order = dto.Order;
        }

        public DeliverySummaryEntityWrapper(SummaryCardEntity entity, ReferenceEntity culture)
        {
            Name = culture != null ? culture.Name : "-";
            CultureId = culture?.ReferenceId ?? 0;
            Delivered = entity.QteLivre;
            ToDeliver = entity.QteALivrer;
            ToSell = entity.QteReste;
            Deposit = entity.QteDepot;
            // Both strings must not be null here. A value that is empty or only "-" counts as 0.
            // Otherwise "-" and "%" are removed before parsing, so "45%" gives 45.
            CaSecur = string.IsNullOrEmpty(entity.CaSecured.Replace("€/T", "").Replace("-", "").Trim()) ? 0 : Double.Parse(entity.CaSecured.Replace("%", "").Replace("-", "").Trim());
            // Here the unit and any dash are stripped for both the emptiness test and the parse,
            // so "- €/T" gives 0 and "180 €/T" gives 180.
            PotentialAverage = string.IsNullOrEmpty(entity.PotentialAverage.Replace("€/T", "").Replace("-", "").Trim()) ? 0 : Double.Parse(entity.PotentialAverage.Replace("€/T", "").Replace("-", "").Trim());
            // Interpolation and ToString both format with the current culture, so these text
            // values match the DTO constructor's.
            DeliveredValue = $"{entity.QteLivre}";
            ToDeliverValue = $"{entity.QteALivrer}";
            ToSellValue = $"{entity.QteReste}";
            DepositValue = $"{entity.QteDepot}";
            Color = entity.Color;
            TotalWeight = $"{entity.QteTotal}";
            CaSecurValue = entity.CaSecured;
            PotentialAverageValue = entity.PotentialAverage;
            CaSecureLabel = entity.CaSecuredLabel;
            PotentialAverageLabel = entity.PotentialAverageLabel;
            // As in the DTO constructor, the id here is the display order.
            Id = entity.Order;
            Url = "ble";
            Order = entity.Order;
            IsOpen = false;
        }

        public long Id { get; set; }

        public long CultureId { get; set; }

        public string Name { get; set; }

        public double Delivered { get; set; }

        public double ToDeliver { get; set; }

        public double ToSell { get; set; }

        public double Deposit { get; set; }

        public string Url { get; set; }

        public string DeliveredValue { get; set; }

        public string ToDeliverValue { get; set; }

        public string ToSellValue { get; set; }

        public string DepositValue { get; set; }

        public string CaSecureLabel { get; set; }

        public string PotentialAverageLabel { get; set; }

        public string CaSecurValue { get; set; }

        public string PotentialAverageValue { get; set; }

        public string Color { get; set; }

        public double CaSecur { get; set; }

        public double PotentialAverage { get; set; }

        public string TotalWeight { get; set; }

        public double DeliveredPerCent { get; set; }

        public double ToDeliverPerCent { get; set; }

        public double ToSellPerCent { get; set; }

        public double DepositPerCent { get; set; }

        public long Order { get; set; }

        /// <summary>
        /// Setting this switches the caption to "Fermer" when open and "Plus de détails" when
        /// closed. The caption is written on every assignment, not only on a change.
        /// </summary>
        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                this.RaiseAndSetIfChanged(ref _isOpen, value);
                ButtonText = _isOpen ? "Fermer" : "Plus de détails";
            }
        }

        public string ButtonText
        {
            get => _buttonText;
            set => this.RaiseAndSetIfChanged(ref _buttonText, value);
        }
    }
}
