/*
 * Chooses which of four settable DataTemplates renders one offer list item, based on the item's
 * short type code. Xamarin.Forms calls OnSelectTemplate for each item and gets back whichever
 * template property matches, so those properties need to be assigned before the list renders.
 */
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    public class OfferDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OfferTemplate { get; set; }
        public DataTemplate ContractTemplate { get; set; }
        public DataTemplate OpeTermeTemplate { get; set; }
        public DataTemplate DepotTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null item or one of another type becomes null here, and the null-conditional then
            // hands null to the switch.
            var currentOfferType = item as OfferGroupItemEntityWrapper;

            switch (currentOfferType?.TypeShortName)
            {
                case "OF":
                    return OfferTemplate;
                case "C":
                    return ContractTemplate;
                case "OP":
                    return OpeTermeTemplate;
                case "MD":
                    return DepotTemplate;
                // Unrecognised codes and a null code both fall back to OfferTemplate; for example,
                // a code "X" renders as an offer.
                default:
                    return OfferTemplate;
            }
        }
    }
}
