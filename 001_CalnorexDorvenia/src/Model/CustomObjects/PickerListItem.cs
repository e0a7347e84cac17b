/*
 * Builds selectable picker rows from several sources: form wrappers, agri and product entities,
 * companies, reference DTOs and files. Each public constructor maps its source onto the private
 * one, which turns a null subtitle into an empty string. IsSelected raises a ReactiveUI change
 * notification when it changes. searchString gives lowercase text and subtitle for filtering.
 */
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.EntityWrappers;

using ReactiveUI;

using System.IO;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Model.CustomObjects
{
    /// <summary>
    /// Élément de liste du picker
    /// </summary>
    public class PickerListItem : ReactiveObject
    {
        private bool _isSelected;

        /// <summary>
        /// After this constructor SubTitle is never null, and Position is 0 unless a source
        /// supplies one.
        /// </summary>
        private PickerListItem(long? id, string text, string subTitle = null, string value = null, bool isSelected = false, bool isSecondary = false, int position = 0)
        {
            Id = id;
            Text = text;
            SubTitle = subTitle ?? string.Empty;
            Value = value;
            IsSelected = isSelected;
            IsSecondary = isSecondary;
            Position = position;
        }

        /// <summary>
        /// Copies id, title, subtitle, value label, selection and position from the wrapper; only
        /// the secondary flag comes from the caller.
        /// </summary>
        public PickerListItem(FormViewItemWrapper item, bool isSecondary) : this(item.Id, item.Title, item.SubTitle, item.ValueLabel, item.IsSelected, isSecondary, item.Position)
        {
        }

        /// <summary>
        /// Selection comes from the isSelected argument, not from the entity.
        /// </summary>
        public PickerListItem(Entities.ReferenceAgriEntity item, bool isSelected) : this(item.CalnorexId, item.Name, null, null, isSelected, false, item.Position)
        {
        }

        /// <summary>
        /// Passes false to the shared constructor, then replaces SubTitle with the dose range and
        /// sets IsSelected last. Missing bounds show as 0, so a null minimum and a maximum of 3
        /// give "Min : 0 - Max : 3", while QuantityMini and QuantityMax keep the raw values, nulls
        /// included.
        /// </summary>
        public PickerListItem(Entities.ReferenceProductEntity item, bool isSelected) : this(item.CalnorexId, item.Name, null, null, false, false, item.Position)
        {
            SubTitle = $"Min : {item.QuantityMini ?? 0} - Max : {item.QuantityMax ?? 0}";
            QuantityMini = item.QuantityMini;
            QuantityMax = item.QuantityMax;
            Type = item.Type;
            IsSelected = isSelected;
        }

        /// <summary>
        /// This constructor and the three reference ones below set IsSecondary to true after the
        /// shared constructor runs; company rows keep Position 0.
        /// </summary>
        public PickerListItem(CompanyEntityWrapper item) : this(item.CompanyId, item.CompanyName, null, null)
        {
            IsSecondary = true;
        }

        public PickerListItem(ReferenceDownDto item) : this(item.ReferenceId, item.Name, null, null, false, false, item.Position)
        {
            IsSecondary = true;
        }

        public PickerListItem(ReferenceAgriDownDto item) : this(item.CalnorexId, item.Name, null, null, false, false, item.Position)
        {
            IsSecondary = true;
        }

        public PickerListItem(ReferenceAgriParcelleDownDto item) : this(item.CalnorexId, item.FirstLabel, item.SecondLabel, null, false, false, item.Position)
        {
            IsSecondary = true;
        }

        /// <summary>
        /// File rows use the index as Id, the creation date formatted dd/MM/yy as text and the full
        /// path as subtitle.
        /// </summary>
        public PickerListItem(int index, FileInfo item) : this(index, item.CreationTime.ToString("dd/MM/yy"), item.FullName, null)
        {

        }
        public long? Id { get; set; }

        /// <summary>
        /// Titre
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Sous titre
        /// </summary>
        public string SubTitle { get; set; }

        /// <summary>
        /// Valeur
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Mettre en gras
        /// </summary>
        public bool IsSecondary { get; set; }
        public int Position { get; set; }

        /// <summary>
        /// Coche la checkbox
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => this.RaiseAndSetIfChanged(ref _isSelected, value);
        }
        public string Type { get; set; }
        public double? QuantityMini { get; set; }
        public double? QuantityMax { get; set; }
        /// <summary>
        /// Joins lowercase Text and SubTitle with a space, so "Ble" and "Nord" give "ble nord".
        /// </summary>
        public string searchString { get => Text?.ToLower() + " " + SubTitle?.ToLower(); }
    }
}
