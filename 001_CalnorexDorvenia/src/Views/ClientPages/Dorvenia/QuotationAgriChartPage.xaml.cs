/*
 * Page that positions the chart's XInsert value, starting at the middle of the main page and then
 * following the finger's X coordinate while the user presses or drags.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TouchTracking;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuotationAgriChartPage : ContentPage
    {
        public QuotationAgriChartPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Half the main page width, so a 400-wide page starts XInsert at 200.
            ChartView.XInsert = (float)(Application.Current.MainPage.Width / 2);
        }

        void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            // Released and other touch types leave XInsert where the last press or move put it.
            switch (args.Type)
            {
                case TouchActionType.Pressed: 

                    ChartView.XInsert = args.Location.X;
                break;

                case TouchActionType.Moved: 

                    ChartView.XInsert = args.Location.X;

                break;
            }
        }
    }
}
