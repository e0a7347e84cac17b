/*
 * Copies one delivery entity into the labels, values and color that a delivery row shows, and
 * turns its semicolon separated quality text into sized quality items. Company and IsFilterByDate
 * are not set here and keep their defaults.
 */
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.Entities;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class AgriDeliveryGroupItemEntityWrapper : ReactiveObject
    {
        public AgriDeliveryGroupItemEntityWrapper(BaseDeliveryEntity entity, bool isLastItem = false)
        {
            FirstRowFirstLabel = entity.FirstRowFirstLabel;
            FirstRowSecondLabel = entity.FirstRowSecondLabel;
            SecondRowLabel = entity.SecondRowLabel;
            ThirdRowLabel = entity.ThirdRowLabel;
            Id = entity.Id;
            Date = entity.Date;
            FormattedPrice = entity.Price;
            FormattedWeights = entity.Weight;
            CurrentQuantity = entity.Quantity;
            Recolte = entity.Recolte;
            IsLastItem = isLastItem;
            CommentObsQualite = entity.CommentObsQualite;
            FirstRowColor = entity.FirstRowColor ?? "#424242";
            // Split always yields at least one element, so this test passes for any non-null text.
            // An empty string gives one empty item, and null leaves QualityValues null.
            if (entity.LibelleObsQualite?.Split(';')?.Any() == true)
            {
                var values = entity.LibelleObsQualite.Split(';').ToList();
                // Each item gets its segment, its index, and a quarter of the main display width
                // divided by the segment count: for a width of 1080 and three segments, 270 / 3 =
                // 90. The query is deferred, so the items are rebuilt and the width is read again
                // on each enumeration.
                QualityValues = values.Select(x => new DeliveryQualityItem(
                                                       x,
                                                       values.IndexOf(x),
                                                       (DeviceDisplay.MainDisplayInfo.Width / 4) / values.Count()));
            }
        }

        public string FirstRowFirstLabel { get; set; }

        public string FirstRowSecondLabel { get; set; }

        public string FirstRowColor { get; set; }

        public string SecondRowLabel { get; set; }

        public string ThirdRowLabel { get; set; }

        public string CommentObsQualite { get; set; }

        public string Id { get; set; }

        public double CurrentQuantity { get; set; }

        public DateTime Date { get; set; }

        public string Company { get; set; }

        public int Recolte { get; set; }

        public bool IsFilterByDate { get; set; }

        public string FormattedWeights { get; set; }

        public string FormattedPrice { get; set; }

        public bool IsLastItem { get; set; }

        /// <summary>
        /// Formats only the date part, using the current culture's short date pattern.
        /// </summary>
        public string FormattedShortDate => Date.Date.ToShortDateString();

        public IEnumerable<DeliveryQualityItem> QualityValues { get; set; }
    }
}
