using System;
using System.Globalization;
using Calnorex.Dorvenia.Commons.Enums;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// Maps a card type to the name of its image; other values give an empty string.
    /// </summary>
    public class CardTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as CardTypeEnum?)
            {
                case CardTypeEnum.MarketInfo:
                    return "info";
                case CardTypeEnum.Contract:
                    return "contrat";
                case CardTypeEnum.Delivery:
                    return "livraison";
                case CardTypeEnum.Summary:
                    return "description";
                case CardTypeEnum.Operation:
                    return "souscription";
                case CardTypeEnum.Marging:
                    return "euro";
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
