/*
 * Builds a display card from a card entity. It picks an image with fallbacks, derives a cached
 * zoom file name, and wraps the card's items sorted by position with the last one flagged. Only
 * IsExpanded raises change notifications, and it starts false.
 */
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class CardEntityWrapper : ReactiveObject
    {
        private bool _isExpanded;

        public CardEntityWrapper(ICardEntity entity, IEnumerable<ICardItemEntity> items = default, string imagePath = null, string defaultImagePath = "default_img")
        {
            Id = entity.Id;
            // A null imagePath falls back to defaultImagePath, then to "default_img". An empty
            // imagePath is kept as the source but leaves zoom disabled.
            ImageSource = imagePath ?? defaultImagePath ?? "default_img";
            IsZoomEnabled = !string.IsNullOrEmpty(imagePath);
            // Takes the text after the last slash and swaps ".pdf" for ".png", so
            // "docs/card/report.pdf" becomes "report.png".
            CacheFilenameForZoom = IsZoomEnabled ? imagePath.Split('/').Last().Replace(".pdf", ".png") : string.Empty;
            Type = entity.Type;
            Title = entity.Title;
            Description = entity.Description;
            Date = entity.Date;
            // Each item is compared with the last entry of a fresh ordering by Position. So only
            // the highest-positioned item, or among ties the last one given, gets IsLastItem true.
            // Null or empty items give an empty list.
            Labels = items?.Any() == true ? new List<CardItemsEntityWrapper>(items
                                                                                    .OrderBy(x => x.Position)
                                                                                    .Select(x => new CardItemsEntityWrapper(x, items.OrderBy(item => item.Position).Last() == x))) : new List<CardItemsEntityWrapper>();
            Link = entity.Link;
            Position = entity.Position;
            HarvestYear = entity.HarvestYear;
        }

        public string Id { get; set; }

        public string ImageSource { get; set; }

        public string CacheFilenameForZoom { get; set; }

        public string Title { get; set; }

        public CardTypeEnum Type { get; set; }

        public string Description { get; set; }

        public int Position { get; set; }

        public DateTime Date { get; set; }

        public IEnumerable<CardItemsEntityWrapper> Labels { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => this.RaiseAndSetIfChanged(ref _isExpanded, value);
        }

        public string Link { get; set; }

        public int? HarvestYear { get; set; }

        public bool IsZoomEnabled { get; set; }
    }
}
