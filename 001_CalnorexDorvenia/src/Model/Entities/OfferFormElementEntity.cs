/*
 * Ties a form element to its offer, handing the source element and a composite id to the base
 * class; Items is not mapped to a column.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Model.Entities.Base;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System.Collections.Generic;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class OfferFormElementEntity : BaseFormElementEntity<long>, IBaseFormElementEntity<long>
    {
        #region Constructors

        public OfferFormElementEntity()
        {
        }

        /// <summary>
        /// The composite id joins the offer id and the element id, so offer 12 and element 5 give
        /// "12_5", and the same element under two offers gets two distinct ids.
        /// </summary>
        public OfferFormElementEntity(long offerCalnorexId, IBaseFormElementEntity<long> entity, IEnumerable<OfferFormElementItemDownDto> items) : base(entity, $"{offerCalnorexId}_{entity.CalnorexId}")
        {
            OfferCalnorexId = offerCalnorexId;
            Items = items;
        }

        #endregion Constructors

        #region Properties

        public long OfferCalnorexId { get; set; }
        [SQLite.Ignore]
        public IEnumerable<OfferFormElementItemDownDto> Items { get; set; }
        #endregion Properties
    }
}
