/*
 * Models a collapsible header for one group of contracts, with its title, contract count and
 * position as plain properties. Only the collapsed flag raises change notifications, and the
 * constructor sets it to true, so each new group starts folded.
 */
using ReactiveUI;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class AgriContractGroupEntityWrapper : ReactiveObject
    {
        private bool _isCollapsed;

        public AgriContractGroupEntityWrapper(string entityGroupKey, int count, int position)
        {
            Title = entityGroupKey;
            CountOfContracts = count;
            IsCollapsed = true;
            Position = position;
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
