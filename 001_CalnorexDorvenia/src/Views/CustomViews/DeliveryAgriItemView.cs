using System;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Views.CustomViews
{
    /// <summary>
    /// Row of an agri delivery: its number, planned shipping date and route; the default delivery
    /// is shown in bold.
    /// </summary>
    public class DeliveryAgriItemView : ContentView
    {
        public static readonly BindableProperty ReadOnlyModeProperty
            = BindableProperty.Create(nameof(ReadOnlyMode), typeof(bool), typeof(DeliveryAgriItemView), false);

        public static readonly BindableProperty IDProperty
            = BindableProperty.Create(nameof(ID), typeof(string), typeof(DeliveryAgriItemView), null);

        public static readonly BindableProperty IsDefaultDeliveryProperty
            = BindableProperty.Create(nameof(IsDefaultDelivery), typeof(bool), typeof(DeliveryAgriItemView), false);

        public static readonly BindableProperty PlannedshippingdateProperty
            = BindableProperty.Create(nameof(Plannedshippingdate), typeof(DateTime?), typeof(DeliveryAgriItemView), null);

        public static readonly BindableProperty RouteIDProperty
            = BindableProperty.Create(nameof(RouteID), typeof(string), typeof(DeliveryAgriItemView), null);

        public DeliveryAgriItemView()
        {
            var id = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
            id.SetBinding(Label.TextProperty, new Binding(nameof(ID), source: this));
            id.SetBinding(Label.FontAttributesProperty, new Binding(nameof(IsDefaultDelivery), source: this, converter: new BoldConverter()));

            var date = new Label { FontAttributes = FontAttributes.Italic };
            date.SetBinding(Label.TextProperty, new Binding(nameof(Plannedshippingdate), source: this, stringFormat: "{0:dd/MM/yyyy}"));

            var route = new Label();
            route.SetBinding(Label.TextProperty, new Binding(nameof(RouteID), source: this));

            Content = new StackLayout
            {
                Spacing = 0d,
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 8), Children = { id, date, route } },
                    new SeparatorView(),
                },
            };
        }

        public bool ReadOnlyMode
        {
            get => (bool)GetValue(ReadOnlyModeProperty);
            set => SetValue(ReadOnlyModeProperty, value);
        }

        public string ID
        {
            get => (string)GetValue(IDProperty);
            set => SetValue(IDProperty, value);
        }

        public bool IsDefaultDelivery
        {
            get => (bool)GetValue(IsDefaultDeliveryProperty);
            set => SetValue(IsDefaultDeliveryProperty, value);
        }

        public DateTime? Plannedshippingdate
        {
            get => (DateTime?)GetValue(PlannedshippingdateProperty);
            set => SetValue(PlannedshippingdateProperty, value);
        }

        public string RouteID
        {
            get => (string)GetValue(RouteIDProperty);
            set => SetValue(RouteIDProperty, value);
        }

        /// <summary>
        /// True gives bold text.
        /// </summary>
        private sealed class BoldConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => value is true ? FontAttributes.Bold : FontAttributes.None;

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => throw new NotImplementedException();
        }
    }
}
