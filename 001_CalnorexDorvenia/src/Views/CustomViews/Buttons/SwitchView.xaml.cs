namespace Calnorex.Dorvenia.Views.CustomViews.Buttons
{
    using PageUpX.Core.Configurations;
    using PageUpX.Core.Configurations.Attributes;
    using PageUpX.Core.DataTransferObjects;
    using PageUpX.Core.Enumerations;
    using PageUpX.Core.HelperSingleton;
    using PageUpX.Core.Services;
    using PageUpX.Core.Services.Interfaces;
    using PageUpX.Core.Tools;
    using PageUpX.Core.Tools.Extensions;
    using PageUpX.Core.Tools.Operators;
    using PageUpX.Core.ViewInterfaces;
    using PageUpX.Core.Views;
    using Rg.Plugins.Popup.Contracts;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using ReactiveUI;
    using System.Reactive.Linq;
    using Sharpnado.TaskMonitor;
    using DynamicData;
    using Calnorex.Dorvenia.Model.Entities;
    using Calnorex.Dorvenia.Services;
    using Calnorex.Dorvenia.Commons.Extensions;
    using Calnorex.Dorvenia.Services.Interfaces;



    /// <summary>
    /// Buy/sell filter; the explicit values keep stored or bound integers stable, so do not
    /// renumber.
    /// </summary>
    public enum ExtandedSwitchViewEnum
    {
        /// <summary>
        /// Zero is the default and means no filter.
        /// </summary>
        Tout=0,
        Achat=1,
        Vendre=2
    }

}
