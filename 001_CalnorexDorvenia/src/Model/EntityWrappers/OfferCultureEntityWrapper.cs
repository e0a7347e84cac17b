/*
 * Wraps an ICultureOfferEntity for display, copying its fields into plain properties when it is
 * built. Both constructors share the same core mapping. The first also attaches ready-made
 * OfferGroupEntityWrapper groups. The second attaches an offer id and an offer message, and leaves
 * Groups null. No property raises change notifications, so later assignments are not seen by
 * bindings.
 */
using System;
using System.Collections.Generic;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using ReactiveUI;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class OfferCultureEntityWrapper : ReactiveObject
    {
        /// <summary>
        /// Constructeur.
        /// </summary>
        public OfferCultureEntityWrapper(bool? isOfferDirectionVisible, string title, ICultureOfferEntity entity, IEnumerable<OfferGroupEntityWrapper> groups)
        {
            this.CultureId = entity.CalnorexId;
            // The displayed Title comes from the caller, while the entity's own Title becomes
            // Description.
            this.Title = title;
            // The C# literal is space, backslash, n, space. A title like "Wheat \n soft" therefore
            // becomes two lines, while a bare "\n" with no surrounding spaces stays as typed.
            this.Description = entity.Title.Replace(" \\n ", Environment.NewLine);
            this.SubDescription = entity.Description;
            this.Position = entity.Position;
            this.HarvestYear = entity.HarvestYear;
            // Only "A" maps to Buy; any other value, including null, becomes Sell.
            this.OfferDirection = entity.Direction == "A" ? OfferDirection.Buy : OfferDirection.Sell;
            // The sequence is stored as passed. If it is a lazy query, every later enumeration of
            // Groups runs it again.
            this.Groups = groups;
            // A null visibility flag is treated as hidden.
            this.IsOfferDirectionVisible = isOfferDirectionVisible ?? false;
        }

        /// <summary>
        /// Constructeur utilisé uniquement pour les offres US.
        /// </summary>
        public OfferCultureEntityWrapper(string offerId, bool? isOfferDirectionVisible, string title, ICultureOfferEntity entity)
        {
            this.CultureId = entity.CalnorexId;
            this.Title = title;
            this.Description = entity.Title.Replace(" \\n ", Environment.NewLine);
            this.SubDescription = entity.Description;
            this.Position = entity.Position;
            this.HarvestYear = entity.HarvestYear;
            this.OfferDirection = entity.Direction == "A" ? OfferDirection.Buy : OfferDirection.Sell;
            this.IsOfferDirectionVisible = isOfferDirectionVisible ?? false;
            // OfferId and OfferMessage are set only by this constructor. The first constructor
            // leaves them null, and this one leaves Groups null.
            this.OfferId = offerId;
            this.OfferMessage = entity.OfferMessage;
        }

        public string OfferId { get; set; }

        public long CultureId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string SubDescription { get; set; }

        public int Position { get; set; }

        public int HarvestYear { get; set; }

        public bool IsOfferDirectionVisible { get; set; }

        public OfferDirection OfferDirection { get; set; }

        public IEnumerable<OfferGroupEntityWrapper> Groups { get; set; }

        public string OfferMessage { get; set; }
    }
}
