/*
 * Describes one menu entry with its title, image, navigation target and optional permission code.
 * Only the selection flag raises a ReactiveUI change notification, so bindings do not learn of
 * later edits to the other properties.
 */
using Calnorex.Dorvenia.Commons.Enums;

using ReactiveUI;

using Xamarin.Forms;

namespace Calnorex.Dorvenia.Model.CustomObjects
{
    /// <summary>
    /// Menu Item
    /// </summary>
    public class MenuItem : ReactiveObject
    {
        /// <summary>
        /// Backing field for IsSelected; write through the property so the change is raised.
        /// </summary>
        private bool _isSelected;

        public MenuItem()
        {

        }

        /// <summary>
        /// Width and IsIndented are not set here and keep 0 and false until assigned.
        /// </summary>
        public MenuItem(string title, ImageSource image, NavigationPageEnum target, PermissionCode ? code, bool isSelected = false)
        {
            Title = title;
            Image = image;
            Target = target;
            Code = code;
            IsSelected = isSelected;
        }

        /// <summary>
        /// Coche la checkbox
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            // RaiseAndSetIfChanged stores the value and raises the notification only when it
            // differs from the current one.
            set => this.RaiseAndSetIfChanged(ref _isSelected, value);
        }

        /// <summary>
        /// Titre
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Image
        /// </summary>
        public ImageSource Image { get; set; }
        public NavigationPageEnum Target { get; set; }
        public PermissionCode? Code { get; set; }
        public double Width { get; set; }

        /// <summary>
        /// Retrait
        /// </summary>
        public bool IsIndented { get; set; }
    }
}
