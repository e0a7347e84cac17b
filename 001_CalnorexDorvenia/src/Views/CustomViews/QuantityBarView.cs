using Calnorex.Dorvenia.Model.EntityWrappers;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Views.CustomViews
{
    /// <summary>
    /// Bar of a delivery summary: delivered, deposit, to deliver and to sell, each as wide as its
    /// share of the total, in the theme's colours.
    /// </summary>
    public class QuantityBarView : ContentView
    {
        public static readonly BindableProperty ItemProperty
            = BindableProperty.Create(nameof(Item), typeof(DeliverySummaryEntityWrapper), typeof(QuantityBarView), null, propertyChanged: ItemPropertyChanged);

        private readonly Grid _bar = new Grid { ColumnSpacing = 0d, HeightRequest = 10d };

        public QuantityBarView()
        {
            Content = _bar;
        }

        public DeliverySummaryEntityWrapper Item
        {
            get => (DeliverySummaryEntityWrapper)GetValue(ItemProperty);
            set => SetValue(ItemProperty, value);
        }

        private static void ItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (QuantityBarView)bindable;
            var item = newValue as DeliverySummaryEntityWrapper;
            view._bar.Children.Clear();
            view._bar.ColumnDefinitions.Clear();
            if (item == null)
                return;

            view.AddSegment(item.DeliveredPerCent, "DeliveredColor");
            view.AddSegment(item.DepositPerCent, "DepositColor");
            view.AddSegment(item.ToDeliverPerCent, "ToDeliverColor");
            view.AddSegment(item.ToSellPerCent, "ToSellColor");
        }

        /// <summary>
        /// Adds one segment; an empty share adds nothing.
        /// </summary>
        private void AddSegment(double share, string colorKey)
        {
            if (share <= 0)
                return;

            _bar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(share, GridUnitType.Star) });
            var segment = new BoxView();
            segment.SetDynamicResource(BoxView.ColorProperty, colorKey);
            Grid.SetColumn(segment, _bar.ColumnDefinitions.Count - 1);
            _bar.Children.Add(segment);
        }
    }
}
