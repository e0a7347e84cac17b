using Calnorex.Dorvenia.PushNotifications;
using Prism;
using Prism.Ioc;
using DryIoc;
using Calnorex.Dorvenia.ViewModels;
using Calnorex.Dorvenia.Views;
using Calnorex.Dorvenia.Views.CustomViews;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Prism.DryIoc;

namespace Calnorex.Dorvenia
{
    public partial class App : PrismApplication
    {
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterPopupNavigationService();
            containerRegistry.RegisterPopupDialogService();
            // Registered as a singleton so every consumer shares one push state.
            containerRegistry.RegisterSingleton<IPushManager, PushManager>();

            containerRegistry
                .RegisterForNavigation<NavigationPage>(NavigationPageViewModel.NavigationPageName)
                .RegisterForNavigation<MasterDetailPage, MasterDetailPageViewModel>(MasterDetailPageViewModel.MasterDetailPageName)
                .RegisterForNavigation<TablePage, TablePageViewModel>(TablePageViewModel.TablePageName);

            containerRegistry.RegisterObsolete();
        }

        protected override void OnInitialized()
        {
            // InitializeComponent runs before navigating so that resources declared in XAML exist
            // when pages and templates resolve them.
            InitializeComponent();

            // The navigation URI builds the page stack left to right, so TablePage sits as detail
            // inside the master-detail page, which is wrapped by the navigation page. Each segment
            // must match a name registered in RegisterTypes or navigation fails.
            NavigationService.NavigateAsync($"{NavigationPageViewModel.NavigationPageName}/{MasterDetailPageViewModel.MasterDetailPageName}/{TablePageViewModel.TablePageName}");
        }


        protected override void OnStart()
        {
            // Push handling is hooked on start, after the container and first navigation are set
            // up.
            HandleCrossPush();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        private DataTemplate CreateThreeColumnRowTemplate()
        {
            return new DataTemplate(() =>
            {
                var firstLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                Grid.SetColumn(firstLabel, 0);
                firstLabel.SetBinding(Label.TextProperty, "FirstProperty");

                var secondLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(secondLabel, 1);
                secondLabel.SetBinding(Label.TextProperty, "SecondProperty");

                var thirdLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End
                };
                Grid.SetColumn(thirdLabel, 2);
                thirdLabel.SetBinding(Label.TextProperty, "ThirdProperty");

                // The first column is fixed at 60 units, the third sizes to its text, and the
                // middle takes the remaining width, truncating its tail when space runs short.
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0, 5),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                grid.Children.Add(firstLabel);
                grid.Children.Add(secondLabel);
                grid.Children.Add(thirdLabel);

                var separator = new SeparatorView();
                // The separator hides on the last row: IsLastItem true is inverted to IsVisible
                // false. The converter is read from Resources when the template is inflated, so
                // "ReverseBoolConverter" must already be defined by then or the lookup throws.
                separator.SetBinding(
                    VisualElement.IsVisibleProperty,
                    new Binding("IsLastItem", converter: (IValueConverter)Resources["ReverseBoolConverter"]));

                return new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        grid,
                        separator
                    }
                };
            });
        }
    }
}
