using Calnorex.Dorvenia.Model.DTOs.Up;
using Xamarin.Forms;

using ReactiveUI;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    /// <summary>
    /// A validation checkbox whose label and box turn red while it is required and unchecked.
    /// </summary>
    public class OfferValidationCheckboxWrapper : ReactiveObject
    {
        private bool _isChecked;
        private bool _isMissing;
        private Color _name;
        private Color _checkboxColor;

        public OfferValidationCheckboxWrapper(OfferCheckboxValidationDto checkbox)
        {
            this.Checkbox = checkbox;
            this.IsChecked = checkbox.IsChecked;
            // Setting IsMissing here also sets the initial colors, which requires
            // Application.Current resources to exist.
            this.IsMissing = false;            
        }

        public OfferCheckboxValidationDto Checkbox { get; set; }

        /// <summary>
        /// Retourne ou définit si l'élement courant est coché.
        /// </summary>
        public bool IsChecked
        {
            get => this._isChecked;
            set
            {
                this.RaiseAndSetIfChanged(ref this._isChecked, value, nameof(IsChecked));
                // Checking the box clears the missing state, but unchecking it does not set it
                // again.
                if (this.IsMissing && this._isChecked)
                    this.IsMissing = false;                
            }
        }

        /// <summary>
        /// Retourne ou définit si l'élement courant n'est pas coché (obligatoire).
        /// </summary>
        public bool IsMissing
        {
            get => this._isMissing;
            set
            {
                this.RaiseAndSetIfChanged(ref this._isMissing, value, nameof(IsMissing));

                // A direct cast, so it throws if the resource key is absent or is not a Color.
                this.LabelColor = this._isMissing ? Color.Red : (Color)Application.Current.Resources["PrimaryTextColor"];
                this.CheckboxColor = this._isMissing ? Color.Red : (Color)Application.Current.Resources["PrimaryColor"];
            }
        }

        /// <summary>
        /// Retourne ou définit la couleur du libellé.
        /// </summary>
        public Color LabelColor
        {
            get => this._name;
            set => this.RaiseAndSetIfChanged(ref this._name, value, nameof(LabelColor));
        }

        /// <summary>
        /// Retourne ou définit la couleur de la checkbox.
        /// </summary>
        public Color CheckboxColor
        {
            get => this._checkboxColor;
            set => this.RaiseAndSetIfChanged(ref this._checkboxColor, value, nameof(CheckboxColor));
        }
    }
}
