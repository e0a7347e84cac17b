/*
 * Groups PricesEntity items under a title and position, with a collapsed state that notifies
 * ReactiveUI observers when it changes.
 */
using Calnorex.Dorvenia.Model.Entities;
using ReactiveUI;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class PriceGroupWrapper : ReactiveObject
    {
        private bool _isCollapsed;

        public PriceGroupWrapper(string title, int position, bool isCollapsed, IEnumerable<PricesEntity> items)
        {
            Title = title;
            Position = position;
            IsCollapsed = isCollapsed;
            Items = items;
        }

        public string Title { get; set; }
        public int Position { get; set; }
        public IEnumerable<PricesEntity> Items { get; set; }
        public bool IsCollapsed
        {
            get => _isCollapsed;
            // Raises PropertyChanged only when the value differs; Title, Position and Items raise
            // nothing when set.
            set => this.RaiseAndSetIfChanged(ref _isCollapsed, value);
        }
    }
}
