/*
 * Xamarin.Forms page whose code only builds the layout declared in its XAML.
 */
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    public partial class DeliveriesAgriPage : ContentPage
    {
        public DeliveriesAgriPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
