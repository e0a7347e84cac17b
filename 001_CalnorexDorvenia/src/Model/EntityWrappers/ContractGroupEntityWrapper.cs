/*
 * Models a collapsible header for a contract group with a title, count and position. The
 * constructor sets IsCollapsed to true last, and only that flag raises change notifications.
 */
using ReactiveUI;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class ContractGroupEntityWrapper : ReactiveObject
    {
        private bool _isCollapsed;

        public ContractGroupEntityWrapper(string entityGroupKey, int count, int position)
        {
            Title = entityGroupKey;
            CountOfContracts = count;
            Position = position;
            IsCollapsed = true;
        }

        public string Title { get; set; }

        public int CountOfContracts { get; set; }

        public int Position { get; set; }

        public bool IsCollapsed
        {
            get => _isCollapsed;
            set => this.RaiseAndSetIfChanged(ref _isCollapsed, value);
        }
    }
}
