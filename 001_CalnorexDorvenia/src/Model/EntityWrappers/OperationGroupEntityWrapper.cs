/*
 * Holds the header of a group of operations: its title, operation count, position and a date.
 * IsCollapsed is the only property that raises change notifications.
 */
using System;
using ReactiveUI;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class OperationGroupEntityWrapper : ReactiveObject
    {
        private bool _isCollapsed;

        public OperationGroupEntityWrapper(string title, int countOfOperation, int position)
        {
            this.Title = title;
            this.CountOfOperation = countOfOperation;
            this.Position = position;
            // The date is the local clock at construction, not a value taken from the operations.
            this.Date = DateTime.Now;
            // Groups start collapsed, and the notifying setter is used so bindings see the initial
            // state.
            this.IsCollapsed = true;
        }

        public string Title { get; set; }

        public int CountOfOperation { get; set; }

        public int Position { get; set; }

        public DateTime Date { get; set; }

        public bool IsCollapsed
        {
            get => this._isCollapsed;
            set => this.RaiseAndSetIfChanged(ref this._isCollapsed, value);
        }
    }
}
