/*
 * Code-behind for a compiled XAML content view, whose constructor loads its markup and logs any
 * load failure to the console before rethrowing it.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using Calnorex.Dorvenia.ViewModels.Base;

namespace Calnorex.Dorvenia.Views.CustomViews.Buttons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToogleButtonView : ContentView
    {
        public ToogleButtonView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
                // A bare throw keeps the original stack trace, so construction still fails after
                // logging.
                throw;
            }
        }
    }
}
