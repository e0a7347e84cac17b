/*
 * Four result values numbered 0 to 3. An unassigned value is Action.
 */
using System;

namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum BottomSheetEnumResult
    {
        Action,
        DeleteObjectif,
        GoToDeliveries,
        ShowContract
    }
}
