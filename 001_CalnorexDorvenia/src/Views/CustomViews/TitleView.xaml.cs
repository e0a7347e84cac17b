/*
 * Defines a content view whose layout comes from compiled XAML, loaded once when the view is
 * constructed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.CustomViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TitleView : ContentView
    {
        public TitleView()
        {
            // Any exception thrown while loading the XAML is discarded, so construction still
            // completes.
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
            }
        }
    }
}
