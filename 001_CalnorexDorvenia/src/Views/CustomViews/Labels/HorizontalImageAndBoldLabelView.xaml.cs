/*
 * Shows an image beside a label, each fed by a bindable property. When a bound value changes, a
 * static callback casts the bindable object back to this view and pushes the value onto its Image
 * or Label element.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Calnorex.Dorvenia.Views.CustomViews.Labels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorizontalImageAndBoldLabelView : ContentView
    {
        public HorizontalImageAndBoldLabelView()
        {
            // Builds the XAML element tree, including the Image and Label that the property
            // callbacks write to.
            InitializeComponent();
        }

        public static BindableProperty TintedImageSourceProperty = BindableProperty.Create(
            nameof(TintedImageSource),
            typeof(string),
            typeof(HorizontalImageAndBoldLabelView),
            "",
            BindingMode.TwoWay,
            propertyChanged: TintedImageSourcePropertyChanged);

        public string TintedImageSource
        {
            get { return (string)GetValue(TintedImageSourceProperty); }
            set { SetValue(TintedImageSourceProperty, value); }
        }

        private static void TintedImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (HorizontalImageAndBoldLabelView)bindable;

            // A null or empty value leaves the current image in place rather than clearing it. For
            // example, setting "icon.png" and then "" keeps icon.png on screen.
            if (!string.IsNullOrEmpty(newValue?.ToString()))
            {
                view.Image.Source
                    = ImageSource.FromFile(newValue.ToString());
            }
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(HorizontalImageAndBoldLabelView),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: TextPropertyChanged);

        public string Text { get; set; }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (HorizontalImageAndBoldLabelView)bindable;
            // A null value passes through unchanged, so it clears the label text.
            view.Label.Text = newValue?.ToString();
        }
    }
}
