namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    /// <summary>
    /// What the code-built page (.Layout) and the template loaders (.GroupHeaderTemplate,
    /// .OfferRowLoader) use: the page under its name and the parent values in which a loader looks
    /// up names and resources. An offer group and its rows are shown by .GroupHeaderTemplate's
    /// header and .OfferRow's row: .Layout's own offer templates bind members that no model here has
    /// (ValueText, LongDescription, Name).
    /// </summary>
    public partial class OffersByCerealsPage
    {
        private global::Xamarin.Forms.ContentPage ContentPage;

        /// <summary>
        /// One group of offers: its header (title, description, count of offers, arrow) opens or
        /// closes it through the view model.
        /// </summary>
        private object LoadGroupHeaderTemplate()
        {
            return new GroupHeaderTemplate { parentValues = new object[] { this } }.LoadDataTemplate();
        }

        private sealed partial class GroupHeaderTemplate
        {
            internal object[] parentValues;
        }

        private sealed partial class OfferRowTemplate
        {
            internal object[] parentValues;
        }
    }
}
