/*
 * Holds a header for one group of deliveries with its title, total weight, count and date. Only
 * IsCollapsed raises notifications, and it is left false, so these groups start expanded.
 */
using ReactiveUI;
using System;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class AgriDeliveryGroupEntityWrapper: ReactiveObject
    {
        private bool _isCollapsed;

        public AgriDeliveryGroupEntityWrapper(string title, double weight, int count, DateTime date)
        {
            // A null or empty title is replaced by " - ", so Title is never empty.
            Title = string.IsNullOrEmpty(title) ? " - " : title;
            Weight = weight;
            CountOfDeliveries = count;
            Date = date;
        }

        public string Title { get; set; }

        public double Weight { get; set; }

        public int CountOfDeliveries { get; set; }

        public DateTime Date { get; set; }

        public bool IsCollapsed
        {
            get => _isCollapsed;
            set => this.RaiseAndSetIfChanged(ref _isCollapsed, value);
        }
    }
}
