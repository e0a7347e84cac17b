/*
 * Chooses a data template for each card from its CardTypeEnum value, with one settable template
 * property per type.
 */
using System;
using Xamarin.Forms;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Model.EntityWrappers;

namespace Calnorex.Dorvenia.DataTemplateSelectors
{
    public class CardDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MarketInfoTemplate { get; set; }
        public DataTemplate ContractTemplate { get; set; }
        public DataTemplate DeliveryTemplate { get; set; }
        public DataTemplate SummaryTemplate { get; set; }
        public DataTemplate OperationTemplate { get; set; }
        public DataTemplate MargingTemplate { get; set; }


        /// <summary>
        /// Casts item to CardEntityWrapper without a check. Any other item type throws
        /// InvalidCastException, and a null item throws when Type is read.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var wrapper = (CardEntityWrapper)item;
            switch (wrapper.Type)
            {
                case CardTypeEnum.MarketInfo:
                    return MarketInfoTemplate;
                case CardTypeEnum.Contract:
                    return ContractTemplate;
                case CardTypeEnum.Delivery:
                    return DeliveryTemplate;
                case CardTypeEnum.Summary:
                    return SummaryTemplate;
                case CardTypeEnum.Operation:
                    return OperationTemplate;
                case CardTypeEnum.Marging:
                    return MargingTemplate;
                // Reached for a number outside the six named members, such as (CardTypeEnum)6, and
                // the method then returns null. A template property that was never set also yields
                // null.
                default :
                    break;
                    
            }

            return null;
        }
    }
}
