/*
 * Wraps a form element item for storage, passing the source item and the parent element's id
 * straight to the base item class.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using Calnorex.Dorvenia.Model.Entities.Base;
using Calnorex.Dorvenia.Model.Entities.Interfaces;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class OfferFormElementItemEntity : BaseFormElementItemEntity
    {
        #region Constructors

        public OfferFormElementItemEntity()
        {
        }

        public OfferFormElementItemEntity(string parentId, IBaseFormElementItemEntity entity) : base(entity, parentId)
        {
        }

        #endregion Constructors
    }
}
