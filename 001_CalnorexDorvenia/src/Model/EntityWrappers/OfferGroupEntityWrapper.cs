/*
 * Wraps an ICultureOfferGroupEntity together with its item wrappers for a collapsible group. Only
 * IsCollapsed raises change notifications, so it is the one property a view can toggle and
 * observe. Everything else is set once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using ReactiveUI;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class OfferGroupEntityWrapper : ReactiveObject
    {
        private bool _isCollapsed;

        public OfferGroupEntityWrapper(ICultureOfferGroupEntity entity, string referenceTypeShortName, IEnumerable<OfferGroupItemEntityWrapper> items)
        {
            this.Id = entity.Id;
            this.Title = entity.Title;
            this.Description = entity.Description;
            this.Position = entity.Position;
            this.Items = items;
            // ReferenceTypeShortName and TypeShortName both receive the same argument.
            this.ReferenceTypeShortName = referenceTypeShortName;
            // This goes through the notifying setter, so the initial collapsed state comes from
            // the entity.
            this.IsCollapsed = entity.IsCollapsed;
            this.TypeShortName = referenceTypeShortName;
        }

        public string Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public int Position { get; set; }

        public string ReferenceTypeShortName { get; set; }

        public string TypeShortName { get; set; }

        public IEnumerable<OfferGroupItemEntityWrapper> Items { get; set; }

        public bool IsCollapsed
        {
            get => this._isCollapsed;
            set => this.RaiseAndSetIfChanged(ref this._isCollapsed, value);
        }

        /// <summary>
        /// Items is enumerated again on every read, and a null Items gives 0. No notification is
        /// raised when Items changes.
        /// </summary>
        public int ItemsCount => this.Items?.Count() ?? 0;
    }
}
