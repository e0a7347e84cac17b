/*
 * A reusable button-like view made of a frame, a tinted image and a label, with bindable
 * properties whose change callbacks push each new value straight onto those child elements. The
 * callbacks run only when a value differs from the previous one, so the initial defaults never
 * reach the children, and the constructor hides the image itself after InitializeComponent builds
 * them. Values are pushed and never read back, so a child changed directly is overwritten by the
 * next change of the matching property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonView : ContentView
    {
        public static readonly BindableProperty BackgroundColorProperty
            = BindableProperty.Create(nameof(BackgroundColor),
                                      typeof(Color),
                                      typeof(ButtonView),
                                      default(Color),
                                      propertyChanged: BackgroundColorPropertyChanged);

        /// <summary>
        /// Forwards the new color to the inner frame; the cast assumes this property is only ever
        /// set on a ButtonView.
        /// </summary>
        static void BackgroundColorPropertyChanged(BindableObject bindable,
            object oldValue,
            object newValue)
        {
            var button = (ButtonView)bindable;

            button.FrameContainer.BackgroundColor = (Color)newValue;
        }

        public static readonly BindableProperty ImageAndTextColorProperty
            = BindableProperty.Create("ImageAndTextColor",
                                      typeof(Color),
                                      typeof(ButtonView),
                                      default(Color),
                                      propertyChanged: ImageAndTextColorPropertyChanged);

        /// <summary>
        /// CLR accessor of ImageAndTextColorProperty (the compiled XAML needs it).
        /// </summary>
        public Color ImageAndTextColor
        {
            get => (Color)GetValue(ImageAndTextColorProperty);
            set => SetValue(ImageAndTextColorProperty, value);
        }

        /// <summary>
        /// One color drives both the image tint and the label text, so the two cannot be set
        /// separately through this view.
        /// </summary>
        static void ImageAndTextColorPropertyChanged(BindableObject bindable,
            object oldValue,
            object newValue)
        {
            var button = (ButtonView)bindable;

            button.TintedImage.TintColor = (Color)newValue;
            button.Label.TextColor = (Color)newValue;
        }

        public static BindableProperty TintedImageSourceProperty = BindableProperty.Create("TintedImageSource",
                                                               typeof(string),
                                                               typeof(ButtonView),
                                                               string.Empty,
                                                               propertyChanged: TintedImageSourcePropertyChanged);

        public  string TintedImageSource
        {
            get { return (string)GetValue(TintedImageSourceProperty); }
            set { SetValue(TintedImageSourceProperty, value); }
        }

        /// <summary>
        /// Example: setting "icon.png" loads that file and shows the image, while setting null or
        /// an empty string hides it but leaves the previous Source assigned.
        /// </summary>
        static void TintedImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (ButtonView)bindable;

            // The null-conditional call sends a null value down the hide branch instead of
            // throwing.
            if (!string.IsNullOrEmpty(newValue?.ToString() ))
            {
                button.TintedImage.Source = ImageSource.FromFile(newValue?.ToString());
                button.TintedImage.IsVisible = true;
            }
            else
                button.TintedImage.IsVisible = false;
        }

        public static readonly BindableProperty TextProperty
            = BindableProperty.Create(nameof(Text),
                                      typeof(string),
                                      typeof(ButtonView),
                                      default(string),
                                      propertyChanged: TextPropertyChanged);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        static void TextPropertyChanged(BindableObject bindable,
            object oldValue,
            object newValue)
        {
            var button = (ButtonView)bindable;

            // A null text is passed to the label as null.
            button.Label.Text = newValue?.ToString();
        }

        public ButtonView()
        {
            InitializeComponent();
            // Needed because the string.Empty default never raises
            // TintedImageSourcePropertyChanged, so the image would otherwise stay visible with no
            // source until a path is set.
            TintedImage.IsVisible = false;
        }
    }
}
