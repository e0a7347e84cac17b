/*
 * Decides visibility from a user's permission list: the result is true only when the user holds an
 * entry whose code equals the converter parameter and whose access level is not Inaccessible.
 */
using System;
using System.Globalization;
using System.Linq;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.Entities;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.ValueConverters
{
    public class PermissionVisibilityConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is null)
                return false;
            if(value is UserEntity user)
            {
                // The parameter is unboxed to PermissionCode, so a null parameter throws
                // NullReferenceException and a parameter of another type throws
                // InvalidCastException.
                var target = (PermissionCode)parameter;
                // A null permission list or no matching code gives false. With duplicate codes,
                // only the first match's access level counts.
                return user.Permissions?.Any(x => x.Code == target) == true
                   ? user.Permissions.First(x => x.Code == target).AccessLevel != PermissionAccessLevel.Inaccessible
                   : false;
            }
            return false;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }
}
