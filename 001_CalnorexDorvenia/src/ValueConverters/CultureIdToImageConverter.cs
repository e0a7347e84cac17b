/*
 * Maps a numeric identifier to a string held in the application resources, returned for use as an
 * image. Identifiers are mostly grouped in threes, where a base number, that number plus 200 and
 * that number plus 300 share one resource; for example, 22, 222 and 322 all resolve to
 * orgefourragere. Unknown identifiers give the literal "Defaut", and null or non-long input gives
 * null. The conversion only runs one way.
 */
using Calnorex.Dorvenia.Model.Entities;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class CultureIdToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            long cultureId = default;
            try
            {
                // value as long? is non-null only for a boxed long, so a boxed int such as 22
                // returns null here and never reaches the switch, even though the number matches a
                // case.
                if (value is null || value as long? == null)
                    return null;

                // Unboxing cannot fail at this point because the check above already proved that
                // value is a boxed long.
                cultureId = (long)value;
                switch (cultureId)
                {
                    // Each group lists base, base + 200 and base + 300. A new image needs all
                    // three cases, or any variant left out falls to the default branch.
                    case 1:
                    case 201:
                    case 301:
                        // Each resource is cast to string, so these keys must be stored as strings
                        // in the application dictionary; a non-string entry throws
                        // InvalidCastException.
                        return (string)Application.Current.Resources["ble"];
                    case 2:
                    case 202:
                    case 302:
                        return (string)Application.Current.Resources["colza"];
                    case 22:
                    case 222:
                    case 322:
                        return (string)Application.Current.Resources["orgefourragere"];
                    case 33:
                    case 233:
                    case 333:
                        return (string)Application.Current.Resources["orgehiver"];
                    case 25:
                    case 225:
                    case 325:
                        return (string)Application.Current.Resources["orgeprint"];
                    case 24:
                    case 224:
                    case 324:
                        return (string)Application.Current.Resources["mais"];
                    case 26:
                    case 226:
                    case 326:
                        return (string)Application.Current.Resources["avoine"];
                    case 27:
                    case 227:
                    case 327:
                        return (string)Application.Current.Resources["bledur"];
                    case 12:
                    case 212:
                    case 312:
                        return (string)Application.Current.Resources["cameline"];
                    case 13:
                    case 213:
                    case 313:
                        return (string)Application.Current.Resources["chia"];
                    case 21:
                    case 221:
                    case 321:
                        return (string)Application.Current.Resources["epeautre"];
                    case 28:
                    case 228:
                    case 328:
                        return (string)Application.Current.Resources["feverole"];
                    case 29:
                    case 229:
                    case 329:
                        return (string)Application.Current.Resources["lentilles"];
                    case 30:
                    case 230:
                    case 330:
                        return (string)Application.Current.Resources["lin"];
                    case 31:
                    case 231:
                    case 331:
                        return (string)Application.Current.Resources["lupin"];
                    case 10:
                    case 210:
                    case 310:
                        return (string)Application.Current.Resources["luzerne"];
                    // Unlike the other groups, only 20 is listed here, so 220 and 320 reach the
                    // default branch and yield "Defaut".
                    case 20:
                        return (string)Application.Current.Resources["millet"];
                    case 32:
                    case 232:
                    case 332:
                        return (string)Application.Current.Resources["moutarde"];
                    case 34:
                    case 234:
                    case 334:
                        return (string)Application.Current.Resources["pois"];
                    case 35:
                    case 235:
                    case 335:
                        return (string)Application.Current.Resources["sarrasin"];
                    case 36:
                    case 236:
                    case 336:
                        return (string)Application.Current.Resources["seigle"];
                    case 37:
                    case 237:
                    case 337:
                        return (string)Application.Current.Resources["soja"];
                    case 38:
                    case 238:
                    case 338:
                        return (string)Application.Current.Resources["sorgho"];
                    case 39:
                    case 239:
                    case 339:
                        return (string)Application.Current.Resources["tournesol"];
                    case 11:
                    case 211:
                    case 311:
                        return (string)Application.Current.Resources["trefle"];
                    case 40:
                    case 240:
                    case 340:
                        return (string)Application.Current.Resources["triticale"];
                    case 41:
                    case 241:
                    case 341:
                        return (string)Application.Current.Resources["vesce"];
                    // "Defaut" is returned as a literal and is not looked up in resources, so the
                    // binding receives that string directly.
                    default:
                        return "Defaut";
                }


            }
            catch (Exception ex)
            {
                // A failure such as a missing resource key or a non-string resource is written to
                // the console and then rethrown unchanged, so the binding still sees the
                // exception.
                Console.WriteLine(ex);
                throw;
            }

        }

        /// <summary>
        /// Only the forward direction is implemented, so a two-way binding through this converter
        /// throws here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
