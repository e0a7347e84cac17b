/*
 * Enables the view model's CanValidate flag once the reader has scrolled close to the bottom of
 * the content, or as soon as the flex layout's content fits within the page. Layout height changes
 * can make that decision only once, guarded by a flag; scroll events can keep setting the flag
 * afterwards. Both handlers cast BindingContext to CeretraceStep2ViewModel.
 */
using System;
using System.ComponentModel;
using Calnorex.Dorvenia.ViewModels;
using PageUpX.Core;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia.Ceretrace
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CeretraceStep2Page : ContentPage
    {
        /// <summary>
        /// Holds the flex layout height recorded when the one-time decision is made.
        /// </summary>
        private double _flexLayoutHeight;
        private bool _canModifyValidateButton = true;

        public CeretraceStep2Page()
        {
            InitializeComponent();
        }
        
        private void ScrollView_OnScrolled(object sender, ScrolledEventArgs e)
        {
            //Check if the position of ScrollView is on the bottom
            double heigth = ScrollView.ContentSize.Height - ScrollView.Height;
            // The 15-unit margin counts a position near the end as the bottom: with content 1000
            // high and a view 600 high, any ScrollY of 385 or more qualifies.
            if (heigth <= e.ScrollY + 15)
            {
                if (BindingContext != null)
                    ((CeretraceStep2ViewModel)BindingContext).CanValidate = true;
            }
        }

        private void FlexLayout_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Height"))
            {
                // A zero height is skipped so nothing is decided before layout.
                if (FlexLayout.Height == 0)
                    return;
                
                if (BindingContext != null)
                {
                    if (_canModifyValidateButton)
                    {
                        //If the ScrollView expand
                        if (_flexLayoutHeight != 0 && FlexLayout.Height > Height)
                        {
                            _flexLayoutHeight = FlexLayout.Height;
                            ((CeretraceStep2ViewModel)BindingContext).CanValidate = false;
                            _canModifyValidateButton = false;
                        }
                        //If the ScrollView collapse
                        else if (FlexLayout.Height <= Height)
                        {
                            _flexLayoutHeight = FlexLayout.Height;
                            ((CeretraceStep2ViewModel)BindingContext).CanValidate = true;
                            // Clearing the flag stops later resizes from changing CanValidate
                            // again.
                            _canModifyValidateButton = false;
                        }
                    }
                }
            }
        }
    }
}
