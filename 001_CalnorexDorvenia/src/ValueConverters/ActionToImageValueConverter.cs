using System;
using System.Globalization;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    /// <summary>
    /// Maps an action short name to the name of its image; unknown or non-string values give an
    /// empty string.
    /// </summary>
    public class ActionToImageValueConverter : IValueConverter
    {
        /// <summary>
        /// Converts a codename into its french word.
        /// </summary>
        /// <returns>The accepteded value as string, otherwise an empty string.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value as string == null)
                return "";

            switch (value as string)
            {
                case "MED":
                    return "exploitations";
                
                case "DEB":
                    return "souscription";
                
                case "OBJC":
                    return "cible";
                
                case "SUPOBJ":
                    return "delete";
                
                case "DEBOP":
                    return "souscription";
                
                case "S":
                    return "souscription";
                
                case "OBJ":
                    return "cible";
                
                case "DOC":
                    return "contrats";
                
                case "LIV":
                    return "livraison";
                
                default:
                    return "";
            }
        }

        /// <summary>
        /// Converts a codename back.
        /// </summary>
        /// <returns>The back.</returns>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
