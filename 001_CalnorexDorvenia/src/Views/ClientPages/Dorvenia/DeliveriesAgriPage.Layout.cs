/*
 * Builds the deliveries screen in code: summary, year selector, crop-grouping switch, headers and
 * refreshable list, bound by property name, under a full-height loading overlay.
 */
using Calnorex.Dorvenia.Views.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveriesAgriPage : ContentPage
    {
        public DeliveriesAgriPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The grouping switch shows the inverse of FilterByDate through ReverseBoolConverter, so
        /// switching it on sets FilterByDate to false.
        /// </summary>
        private void InitializeComponent()
        {
            currentPage = this;
            NavigationPage.SetTitleView(this, new TitleView());

            var rootGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var multiFarmingSubTitle = new MultiFarmingSubTitleView();
            Grid.SetRow(multiFarmingSubTitle, 0);
            multiFarmingSubTitle.SetBinding(VisualElement.IsVisibleProperty, "IsMultiFarming");
            rootGrid.Children.Add(multiFarmingSubTitle);

            var contentStack = new StackLayout();
            Grid.SetRow(contentStack, 1);

            var contentGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                RowSpacing = 5d
            };

            // Summary of the deliveries
            var summaryFrame = new Frame
            {
                CornerRadius = 10f,
                HasShadow = false,
                Margin = new Thickness(10d, 0d),
                Padding = new Thickness(10d, 5d)
            };
            summaryFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "AgriDeliveryGroupHeaderSummary");

            var summaryGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            summaryGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "AgriDeliveryGroupHeaderSummary");

            var countLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(countLabel, 0);
            countLabel.SetBinding(Label.TextProperty, "CountOfDeliveries", stringFormat: "{0} livraisons");
            countLabel.SetDynamicResource(Label.TextColorProperty, "AgriDeliveryGroupHeaderTextSummary");
            summaryGrid.Children.Add(countLabel);

            var weightLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(weightLabel, 1);
            weightLabel.SetBinding(Label.TextProperty, "WeightOfDeliveries", stringFormat: "{0} T");
            weightLabel.SetDynamicResource(Label.TextColorProperty, "AgriDeliveryGroupHeaderTextSummary");
            summaryGrid.Children.Add(weightLabel);

            summaryFrame.Content = summaryGrid;
            contentGrid.Children.Add(summaryFrame);

            var harvestYearSelector = new HarvestYearSelectorView
            {
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(harvestYearSelector, 1);
            harvestYearSelector.SetBinding(HarvestYearSelectorView.YearProperty, "Year");
            contentGrid.Children.Add(harvestYearSelector);

            // Grouping by crop
            var groupingStack = new StackLayout
            {
                Margin = new Thickness(10d, 5d),
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumnSpan(groupingStack, 2);
            Grid.SetRow(groupingStack, 1);

            groupingStack.Children.Add(new Label
            {
                Text = "Grouper par culture :",
                VerticalOptions = LayoutOptions.Center
            });

            var groupingSwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            groupingSwitch.SetBinding(Switch.IsToggledProperty, "FilterByDate",
                converter: (IValueConverter)Application.Current.Resources["ReverseBoolConverter"]);

            var onState = new VisualState { Name = "On" };
            onState.Setters.Add(new Setter { Property = Switch.OnColorProperty, Value = new DynamicResource("PrimaryColor") });
            onState.Setters.Add(new Setter { Property = Switch.ThumbColorProperty, Value = new DynamicResource("PrimaryColorDark") });

            var offState = new VisualState { Name = "Off" };
            offState.Setters.Add(new Setter { Property = Switch.OnColorProperty, Value = new DynamicResource("PrimaryTextColorVeryLight") });
            offState.Setters.Add(new Setter { Property = Switch.ThumbColorProperty, Value = new DynamicResource("PrimaryTextColorMedium") });

            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(onState);
            commonStates.States.Add(offState);
            VisualStateManager.GetVisualStateGroups(groupingSwitch).Add(commonStates);

            groupingStack.Children.Add(groupingSwitch);
            contentGrid.Children.Add(groupingStack);

            // Headers
            var headersFrame = new Frame
            {
                BackgroundColor = (Color)Application.Current.Resources["ConcreteColor"],
                CornerRadius = 10f,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5d, 0d),
                Padding = new Thickness(0d)
            };
            Grid.SetColumnSpan(headersFrame, 2);
            Grid.SetRow(headersFrame, 2);
            headersFrame.SetBinding(VisualElement.IsVisibleProperty, "Headers",
                converter: (IValueConverter)Application.Current.Resources["EmptyValueVisibilityValueConverter"]);

            var headersStack = new StackLayout
            {
                Margin = new Thickness(0d, 10d),
                Orientation = StackOrientation.Horizontal
            };
            headersStack.SetBinding(BindableLayout.ItemsSourceProperty, "Headers");
            BindableLayout.SetItemTemplate(headersStack, new DataTemplate(LoadHeaderTemplate));
            headersFrame.Content = headersStack;
            contentGrid.Children.Add(headersFrame);

            // Deliveries
            var refreshView = new RefreshView();
            refreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");
            Grid.SetColumnSpan(refreshView, 2);
            Grid.SetRow(refreshView, 3);
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");

            var scrollView = new ScrollView();
            var scrollStack = new StackLayout();

            var deliveriesStack = new StackLayout();
            deliveriesStack.SetBinding(BindableLayout.ItemsSourceProperty, "Deliveries");
            BindableLayout.SetItemTemplate(deliveriesStack, new DataTemplate(LoadDeliveryTemplate));
            scrollStack.Children.Add(deliveriesStack);

            var lastUpdateLabel = new Label();
            lastUpdateLabel.SetDynamicResource(VisualElement.StyleProperty, "LastUpdateLabelStyle");
            lastUpdateLabel.SetBinding(Label.TextProperty, "LastUpdateDate");
            scrollStack.Children.Add(lastUpdateLabel);

            scrollView.Content = scrollStack;
            refreshView.Content = scrollView;
            contentGrid.Children.Add(refreshView);

            contentStack.Children.Add(contentGrid);
            rootGrid.Children.Add(contentStack);

            var loadingView = new LoadingView();
            Grid.SetRowSpan(loadingView, 2);
            loadingView.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            rootGrid.Children.Add(loadingView);

            Content = rootGrid;
        }
    }
}
