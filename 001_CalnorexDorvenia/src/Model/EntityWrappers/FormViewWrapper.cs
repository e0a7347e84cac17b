/*
 * Represents one field of a form, built from an offer element, a Ceretrace element or a user-form
 * DTO through one private constructor, with its choices held in Items. EntryValue carries the
 * entered text, and Date writes into it when set. SelectedItems is recomputed from Items on each
 * read.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities;
using ReactiveUI;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class FormViewWrapper : ReactiveObject
    {
        private bool _isMissing;
        private string _entryValue;
        private DateTime? _date;
        private ObservableCollection<FormViewItemWrapper> _items;

        private FormViewWrapper(object id, string title, int position, bool isRequired, int? maxSize, string minValue, string maxValue, string defaultValue, string valueType, int stepNumber = 1, string referentielName = null)
        {
            Id = id;
            Title = title;
            Position = position;
            IsRequired = isRequired;
            MaxSize = maxSize;
            MinValue = minValue;
            MaxValue = maxValue;
            DefaultValue = defaultValue;
            ValueType = valueType;
            StepNumber = stepNumber;
            // Without a name, the id's text is used, so id must not be null in that case.
            ReferentielName = referentielName ?? id.ToString();
            IsMissing = false;
            // Date is assigned before EntryValue. Its setter writes the formatted date into
            // EntryValue, and the next line then replaces that with the raw default value, which
            // may be null.
            Date = !string.IsNullOrEmpty(defaultValue) && DateTime.TryParse(defaultValue, out var date) ? date : DateTime.Now;
            EntryValue = defaultValue;
        }

        public FormViewWrapper(OfferFormElementEntity element) :
            this(element.CalnorexId, element.Title, element.Position, element.IsRequired, element.MaxSize, element.ValueMini, element.ValueMaxi, element.DefaultValue, element.ValueType)
        {
        }

        /// <summary>
        /// Only this constructor passes a step number and a name; the others get step 1 and the
        /// id's text.
        /// </summary>
        public FormViewWrapper(CeretraceFormElementEntity element, string referentielName) :
            this(element.CalnorexId, element.Title, element.Position, element.IsRequired, element.MaxSize, element.ValueMini, element.ValueMaxi, element.DefaultValue, element.ValueType, element.StepNumber, referentielName)
        {
        }

        public FormViewWrapper(CeretraceUserFormElementDownDto element) :
            this(element.CalnorexId, element.Title, element.Position, element.IsRequired, element.MaxSize, element.ValueMini, element.ValueMaxi, element.DefaultValue, element.ValueType)
        {
        }

        public object Id { get; set; }

        public string Title { get; set; }

        public View CustomView { get; set; }

        public int Position { get; set; }

        public bool IsRequired { get; set; }

        public int? MaxSize { get; set; }

        public string MinValue { get; set; }

        public string MaxValue { get; set; }

        public string DefaultValue { get; set; }

        public bool IsMultiSelectionPicker { get; set; }

        public bool IsSearchablePicker { get; set; }

        public string ValueType { get; set; }

        public int StepNumber { get; set; }

        public bool IsLastItem { get; set; }

        public bool IsSearchableByApi { get; set; }

        public string ReferentielName { get; set; }

        /// <summary>
        /// Returns a new collection on every read. It returns null, not an empty collection, when
        /// Items is null or nothing is selected, and it raises no change notification of its own.
        /// </summary>
        public ObservableCollection<FormViewItemWrapper> SelectedItems => Items != null && Items.Any(x => x.IsSelected) ? new ObservableCollection<FormViewItemWrapper>(Items.Where(x => x.IsSelected)) : null;

        public bool IsMissing
        {
            get => _isMissing;
            set => this.RaiseAndSetIfChanged(ref _isMissing, value);
        }

        public string EntryValue
        {
            get => _entryValue;
            set => this.RaiseAndSetIfChanged(ref _entryValue, value);
        }

        public DateTime? Date
        {
            get => _date;
            set
            {
                this.RaiseAndSetIfChanged(ref _date, value);
                // A null date leaves EntryValue unchanged. Otherwise EntryValue becomes the date
                // in the "yyyy-MM-dd HH:mm:ss" pattern, overwriting any typed text.
                if (_date.HasValue)
                    EntryValue = _date.Value.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        public ObservableCollection<FormViewItemWrapper> Items
        {
            get => _items;
            set => this.RaiseAndSetIfChanged(ref _items, value);
        }
    }
}
