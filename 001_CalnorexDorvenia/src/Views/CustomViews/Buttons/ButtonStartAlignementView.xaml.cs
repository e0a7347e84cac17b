/*
 * A button-like view whose bindable properties each forward their new value to a named child
 * created by the compiled XAML: a frame's background, an image's tint and source, and a label's
 * text and color. No state is kept besides the bindable properties themselves. The change
 * callbacks do all the work, so they depend on InitializeComponent having created FrameContainer,
 * TintedImage and Label.
 */
using Plugin.CrossPlatformTintedImage.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews.Buttons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonStartAlignementView : ContentView
    {
        public ButtonStartAlignementView()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create("BackgroundColor", typeof(Color), typeof(ButtonStartAlignementView), propertyChanged: BackgroundColorPropertyChanged);

        private static void BackgroundColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var buttonStartAlignementView = (ButtonStartAlignementView)bindable;
            // The color goes to the inner frame, not to this view; this property is registered on
            // this class, so the view's own background is left as it is.
            buttonStartAlignementView.FrameContainer.BackgroundColor = (Color)newValue;
        }

        public static readonly BindableProperty ImageAndTextColorProperty =
            BindableProperty.Create("ImageAndTextColor", typeof(Color), typeof(ButtonStartAlignementView), propertyChanged: ImageAndTextColorPropertyChanged);

        /// <summary>
        /// CLR accessor of ImageAndTextColorProperty (the compiled XAML needs it).
        /// </summary>
        public Color ImageAndTextColor
        {
            get => (Color)GetValue(ImageAndTextColorProperty);
            // Writing through SetValue is what triggers ImageAndTextColorPropertyChanged; a plain
            // field would update nothing.
            set => SetValue(ImageAndTextColorProperty, value);
        }

        private static void ImageAndTextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var buttonStartAlignementView = (ButtonStartAlignementView)bindable;
            // One color drives both the image tint and the label text, keeping them matched.
            buttonStartAlignementView.TintedImage.TintColor = (Color)newValue;
            buttonStartAlignementView.Label.TextColor = (Color)newValue;
        }

        public static BindableProperty TintedImageSourceProperty =
         BindableProperty.Create("TintedImageSource", typeof(string), typeof(ButtonStartAlignementView), "", propertyChanged: TintedImageSourcePropertyChanged);

        public string TintedImageSource
        {
            get { return (string)GetValue(TintedImageSourceProperty); }
            set { SetValue(TintedImageSourceProperty, value); }
        }

        private static void TintedImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var buttonStartAlignementView = (ButtonStartAlignementView)bindable;
            // Null and empty both hide the image. For example, setting "" after "icon.png" hides
            // it but leaves the previous Source assigned.
            if (!string.IsNullOrEmpty(newValue?.ToString()))
            {
                buttonStartAlignementView.TintedImage.Source = ImageSource.FromFile(newValue.ToString());
                buttonStartAlignementView.TintedImage.IsVisible = true;
            }
            else
                buttonStartAlignementView.TintedImage.IsVisible = false;
        }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(ButtonStartAlignementView), propertyChanged: TextPropertyChanged);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var buttonStartAlignementView = (ButtonStartAlignementView)bindable;
            // A null Text is passed through as null, clearing the label.
            buttonStartAlignementView.Label.Text = newValue?.ToString();
        }
    }
}
