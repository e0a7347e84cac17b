/*
 * Defines three switch choices with explicit values 0, 1 and 2, so each member's number stays
 * fixed if members are reordered.
 */
namespace Calnorex.Dorvenia.Views.CustomViews.Buttons
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using ReactiveUI;
    using System.Reactive.Linq;
    using DynamicData;
    using Calnorex.Dorvenia.Model.Entities;
    using Calnorex.Dorvenia.Services;
    using Calnorex.Dorvenia.Services.Interfaces;



    public enum ExtandedSwitchViewEnum
    {
        Tout=0,
        Achat=1,
        Vendre=2
    }

}
