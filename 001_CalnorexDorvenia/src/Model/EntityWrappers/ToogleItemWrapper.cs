/*
 * Holds the id, name and flags of one selectable list entry, with isSeeMoreButton defaulting to
 * false.
 */
using ReactiveUI;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class ToogleItemWrapper : ReactiveObject
    {
        public ToogleItemWrapper(long id, string name, bool isEnabled, bool isSecondary, bool isSeeMoreButton = false)
        {
            Id = id;
            Name = name;
            IsEnabled = isEnabled;
            IsSecondary = isSecondary;
            IsSeeMoreButton = isSeeMoreButton;
        }

        public long Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// A plain auto-property, so changing it after construction raises no change notification
        /// despite the ReactiveObject base.
        /// </summary>
        public bool IsEnabled { get; set; }
        public bool IsSecondary { get; set; }
        public bool IsSeeMoreButton { get; set; }
    }
}
