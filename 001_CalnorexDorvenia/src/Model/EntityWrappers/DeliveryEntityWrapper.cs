/*
 * Builds a display record for one delivery from a delivery entity and its company. It also turns
 * the entity's semicolon-separated quality labels into DeliveryQualityItem entries sized to the
 * screen. The parameterless constructor leaves every property at its default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calnorex.Dorvenia.Model.CustomObjects;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using ReactiveUI;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class DeliveryEntityWrapper: ReactiveObject
    {
        public DeliveryEntityWrapper()
        {
        }

        public DeliveryEntityWrapper(IBaseDeliveryEntity<long> entity, CompanyEntityWrapper company)
        {
            Id = entity.CalnorexId;
            Date = entity.Date;
            CurrentQuantity = entity.Quantity; 
            FirstRowFirstLabel = entity.FirstRowFirstLabel;
            FirstRowSecondLabel = entity.FirstRowSecondLabel;
            SecondRowLabel = entity.SecondRowLabel;
            ThirdRowLabel = entity.ThirdRowLabel;
            // A null company gives a null name, a null parent id and a CompanyId of 0.
            CompanyName = company?.CompanyName;
            CompanyId = company?.CompanyId ?? 0;
            ParentId = company?.ParentId;
            CommentObsQualite = entity.CommentObsQualite;

            // Split always returns at least one element, so this test passes whenever the label is
            // not null. That includes an empty label, which yields one empty value.
            if (entity.LibelleObsQualite?.Split(';')?.Any() == true)
            {
                var values = entity.LibelleObsQualite.Split(';').ToList();
                // Each item gets the index of the first equal value and a quarter of the screen
                // width shared among the values, e.g. 1080 / 4 / 3 = 90 for three values. The
                // Select is deferred, so items and widths are rebuilt on every enumeration.
                QualityValues = values.Select(x => new DeliveryQualityItem(x, values.IndexOf(x), DeviceDisplay.MainDisplayInfo.Width / 4 / values.Count()));
            }
        }

        public long Id { get; set; }

        public long? ParentId { get; set; }

        public double CurrentQuantity { get; set; }

        public DateTime Date { get; set; }

        public string FirstRowFirstLabel { get; set; }

        public string FirstRowSecondLabel { get; set; }

        public string SecondRowLabel { get; set; }

        public string ThirdRowLabel { get; set; }

        public long CompanyId { get; set; }

        public string CompanyName { get; set; }

        public string CommentObsQualite { get; set; }

        public IEnumerable<DeliveryQualityItem> QualityValues { get; set; }
    }
}
