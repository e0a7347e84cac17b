/*
 * Xamarin.Forms content view with a bindable Quotation property, so a parent page can bind a
 * quotation history entity into this view's compiled XAML.
 */
using Calnorex.Dorvenia.Model.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderQuotationDetailView : ContentView
    {
        /// <summary>
        /// Defaults to null and registers no change callback, so new values reach the UI only
        /// through XAML bindings.
        /// </summary>
        public static BindableProperty QuotationProperty = BindableProperty.Create(nameof(Quotation), typeof(QuotationDetailHistoryEntity), typeof(HeaderQuotationDetailView), null, BindingMode.Default);

        public HeaderQuotationDetailView()
        {
            InitializeComponent();
        }

        public QuotationDetailHistoryEntity Quotation
        {
            // Returns null until a value is set or bound.
            get => (QuotationDetailHistoryEntity)GetValue(QuotationProperty);
            set => SetValue(QuotationProperty, value);
        }
    }
}
