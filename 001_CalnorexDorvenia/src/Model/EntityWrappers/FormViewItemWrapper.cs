/*
 * Represents one selectable choice of a form element. Its many constructors map offer, Ceretrace,
 * reference and parcel entities onto the same fields through one private constructor. Two further
 * forms build a "Voir +" see-more entry and a preselected free entry that carries a raw value. The
 * selection rules live in the setters: selecting an item clears its secondary flag unless that
 * flag is locked, and disabling an item deselects it. IsDefaultValue decides the initial selection
 * from the element's default value.
 */
using System;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using ReactiveUI;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class FormViewItemWrapper : ReactiveObject
    {
        private string _dose;
        private DateTime? _date;
        private string _product;
        private bool _isSelected;
        private bool _isDisabled;
        private bool _isVisible;

        /// <summary>
        /// Sets _canChangeSecondaryStatus before IsSelected, so an item selected by default also
        /// loses its secondary flag. Date starts at the current time.
        /// </summary>
        private FormViewItemWrapper(object parentId, long? id, string title, string subTitle, string valueLabel, double? value, int position, bool isSecondary = false, bool isSelected = false)
        {
            ParentId = parentId;
            Id = id;
            Title = title;
            SubTitle = subTitle;
            ValueLabel = valueLabel;
            Value = value;
            Position = position;
            IsSecondary = isSecondary;
            _canChangeSecondaryStatus = true;
            IsSelected = isSelected;
            IsVisible = true;
            Date = DateTime.Now;
        }

        /// <summary>
        /// A choice of a form element as the server sent it, selected when it is the default.
        /// </summary>
        public FormViewItemWrapper(object parentId, IBaseFormElementItemEntity item) :
            this(parentId, item.CalnorexId, item.Title, item.Description, item.ValueLabel, item.Value, item.Position, false, item.IsDefaultValue)
        {
        }

        public FormViewItemWrapper(OfferFormElementEntity element, OfferFormElementItemEntity item) :
            this(element.CalnorexId, item.CalnorexId, item.Title, item.Description, item.ValueLabel, item.Value, item.Position, false, item.IsDefaultValue)
        {
        }

        /// <summary>
        /// When the element's default value is a number, it overrides the item's own default flag.
        /// </summary>
        public FormViewItemWrapper(CeretraceFormElementEntity element, CeretraceFormElementItemEntity item) :
            this(element.CalnorexId, item.CalnorexId, item.Title, item.Description, item.ValueLabel, item.Value, item.Position, item.IsSecondary, IsDefaultValue(element.DefaultValue, item.CalnorexId, item.IsDefaultValue))
        {
        }

        public FormViewItemWrapper(CeretraceFormElementEntity element, ReferenceEntity item, ReferenceType referenceType) :
            this(element.CalnorexId, item.ReferenceId, item.NameWithoutFiliereName, string.Empty, string.Empty, null, item.Position, item.IsSecondary)
        {
            FiliereId = item.FiliereId;
            // IsDisabled is set first because it forces IsSelected to false. The default-value
            // selection below then survives, leaving the item disabled but possibly selected.
            IsDisabled = true;
            IsSelected = IsDefaultValue(element.DefaultValue, item.ReferenceId, false);
            IsCulture = referenceType == ReferenceType.Culture;
            // Non-culture references get a CultureId of 0, not null.
            CultureId = referenceType == ReferenceType.Culture ? item.ReferenceId : (long?)0;
        }

        /// <summary>
        /// Builds the "Voir +" entry. Id, Date and Position keep their defaults, and the entry is
        /// not selected.
        /// </summary>
        public FormViewItemWrapper(object parentId)
        {
            IsSecondary = false;
            ParentId = parentId;
            Title = "Voir +";
            IsSeeMoreButton = true;
            IsVisible = true;
        }

        public FormViewItemWrapper(CeretraceFormElementEntity element, ReferenceAgriEntity item) :
            this(element.CalnorexId, item.CalnorexId, item.Name, string.Empty, string.Empty, null, item.Position, item.IsSecondary, IsDefaultValue(element.DefaultValue, item.CalnorexId, false))
        {
        }

        public FormViewItemWrapper(object parentId, IReferenceEntity item) :
            this(parentId, item.ReferenceId, item.Name, string.Empty, string.Empty, null, item.Position, item.IsSecondary)
        {
        }

        public FormViewItemWrapper(object parentId, IReferenceAgriEntity item) :
            this(parentId, item.CalnorexId, item.Name, string.Empty, string.Empty, null, item.Position, item.IsSecondary)
        {
        }

        public FormViewItemWrapper(object parentId, IReferenceAgriParcelleEntity item) :
            this(parentId, item.CalnorexId, item.FirstLabel, item.SecondLabel, string.Empty, null, item.Position)
        {
        }

        public FormViewItemWrapper(CeretraceFormElementEntity element, ReferenceAgriParcelleEntity item, bool isSelected) :
            this(element.CalnorexId, item.CalnorexId, item.FirstLabel, item.SecondLabel, string.Empty, null, item.Position, true, IsDefaultValue(element.DefaultValue, item.CalnorexId, false))
        {
            // Locks the secondary flag and restores it, because the private constructor's default
            // selection may have cleared it. IsSelected then takes the caller's value without
            // touching IsSecondary.
            _canChangeSecondaryStatus = false;
            IsSecondary = true;
            CultureId = item.CultureId;
            IsSelected = isSelected;
        }


        /// <summary>
        /// A selected entry with no id, whose value goes out in DtoUpValue. Here
        /// _canChangeSecondaryStatus is false, so selecting it leaves IsSecondary alone.
        /// </summary>
        public FormViewItemWrapper(object parentId, string title, string dtoUpValue)
        {
            Id = null;
            ParentId = parentId;
            Title = title;
            IsSelected = true;
            DtoUpValue = dtoUpValue;
        }

        public object ParentId { get; set; }

        public long? Id { get; set; }

        public string Title { get; set; }

        public string SubTitle { get; set; }

        public string ValueLabel { get; set; }

        public double? Value { get; set; }

        public int Position { get; set; }

        public bool IsSecondary { get; set; }

        public bool IsSeeMoreButton { get; set; }

        public bool IsCulture { get; set; }

        public long? FiliereId { get; set; }

        public long? CultureId { get; set; }

        public string DtoUpValue { get; set; }

        public string Dose
        {
            get => _dose;
            set => this.RaiseAndSetIfChanged(ref _dose, value);
        }

        public DateTime? Date
        {
            get => _date;
            set => this.RaiseAndSetIfChanged(ref _date, value);
        }

        public string Product
        {
            get => _product;
            set => this.RaiseAndSetIfChanged(ref _product, value);
        }


        public long? ProductId { get; set; }

        /// <summary>
        /// The private constructor sets this to true, and only parcel items set it back to false.
        /// Constructors that skip the private one leave it false.
        /// </summary>
        private bool _canChangeSecondaryStatus { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                this.RaiseAndSetIfChanged(ref _isSelected, value);
                // Only selecting clears IsSecondary; deselecting never sets it back.
                if (_isSelected && _canChangeSecondaryStatus)
                    IsSecondary = false;
            }
        }

        public bool IsDisabled
        {
            get => _isDisabled;
            set
            {

                this.RaiseAndSetIfChanged(ref _isDisabled, value);
                // Enabling the item again does not restore its previous selection.
                if (_isDisabled)
                    IsSelected = false;
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => this.RaiseAndSetIfChanged(ref _isVisible, value);
        }

        /// <summary>
        /// Gives Title followed by ValueLabel unless that label is empty or "-". So "Dose" and "2
        /// L" give "Dose 2 L", while "Dose" with "-" gives "Dose " with a trailing space. It raises
        /// no change notification.
        /// </summary>
        public string FormattedTitle => $"{Title} {(!string.IsNullOrEmpty(ValueLabel) && ValueLabel != "-" ? ValueLabel : string.Empty)}";

        /// <summary>
        /// A default value that parses as a long selects only the item with that id, e.g. "42"
        /// selects item 42 and no other, even over items flagged as default. An empty or
        /// non-numeric default falls back to the item's own flag.
        /// </summary>
        private static bool IsDefaultValue(string elementDefaultValue, long itemCalnorexId, bool isItemDefaultValue)
        {
            if(!string.IsNullOrEmpty(elementDefaultValue) && long.TryParse(elementDefaultValue, out var defaultValue))
                    return defaultValue == itemCalnorexId;
            return isItemDefaultValue;
        }
    }
}
