/*
 * Stores one price line of a harvest-year price list, keyed by year, group name and the two
 * labels, and exposes the variation as display text. The constructor stamps UpdatedAt with the
 * local time.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using SQLite;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class PricesEntity : BaseEntity<string>, IPricesEntity
    {
        #region Constructors

        public PricesEntity()
        {
        }

        /// <summary>
        /// PriceLabel, Variation and Position are not part of the key, so two lines that differ
        /// only in those get the same key. Empty labels still leave their underscores: with group
        /// "A", first label "B" and an empty second label, the key ends in "_A_B_".
        /// </summary>
        public PricesEntity(string alert, string groupName, int groupPosition, int harvestYear, string firstLabel, string secondLabel, string priceLabel, double variation, int position, bool isLastItem) : base($"{harvestYear}_{groupName}_{firstLabel}_{secondLabel}")
        {
            Alert = alert;
            GroupName = groupName;
            GroupPosition = groupPosition;
            HarvestYear = harvestYear;
            FirstLabel = firstLabel;
            SecondLabel = secondLabel;
            PriceLabel = priceLabel;
            Variation = variation;
            Position = position;
            IsLastItem = isLastItem;
            UpdatedAt = DateTime.Now;
        }

        #endregion Constructors

        #region Properties

        public string Alert { get; set; }

        public string GroupName { get; set; }

        public int GroupPosition { get; set; }

        public int HarvestYear { get; set; }

        public string FirstLabel { get; set; }

        public string SecondLabel { get; set; }

        public string PriceLabel { get; set; }

        public double Variation { get; set; }

        public int Position { get; set; }

        public bool IsLastItem { get; set; }

        public DateTime UpdatedAt { get; set; }
        public string FormattedVariation
        {
            get
            {
                if (Variation != 0)
                {
                    // 1.5 gives "+1.50" and -0.25 gives "-0.25"; zero reaches the "-" fallback
                    // below, and the decimal separator follows the current culture.
                    return Variation > 0 ? $"+{Variation.ToString("0.00")}" : Variation.ToString("0.00");
                }

                return "-";
            }
        }

        #endregion Properties
    }
}
