/*
 * Applies the same code-to-template mapping as the item selector, but to group headers. Here the
 * item is a Grouping whose Key carries the type code, so each header's template follows its
 * group's type.
 */
using Calnorex.Dorvenia.Model;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Xamarin.Forms;

namespace Calnorex.Dorvenia.Views.ClientPages.Dorvenia
{
    public class OfferGroupHeaderDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OfferTemplate { get; set; }
        public DataTemplate ContractTemplate { get; set; }
        public DataTemplate OpeTermeTemplate { get; set; }
        public DataTemplate DepotTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A non-Grouping item gives null here, and a group with a null Key gives null at the
            // switch; both cases reach the default branch.
            var currentOfferGroupType = item as Grouping<OfferGroupEntityWrapper, OfferGroupItemEntityWrapper>;

            switch (currentOfferGroupType?.Key?.TypeShortName)
            {
                case "OF":
                    return OfferTemplate;
                case "C":
                    return ContractTemplate;
                case "OP":
                    return OpeTermeTemplate;
                case "MD":
                    return DepotTemplate;
                // This fallback mirrors the item selector, so the headers of unknown or missing
                // types still use OfferTemplate.
                default:
                    return OfferTemplate;
            }
        }
    }
}
