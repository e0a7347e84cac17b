/*
 * Adds no members or logic to BaseDeliveryEntity: its constructor passes the source entity, update
 * time and the two libelleObsQualite strings straight to the base constructor.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using System;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class DeliveryTCEntity : BaseDeliveryEntity
    {
        public DeliveryTCEntity()
        {
        }

        public DeliveryTCEntity(IBaseDeliveryEntity<long> entity, DateTime updatedAt, string libelleObsQualiteEntete, string libelleObsQualite)
            : base(entity, updatedAt, libelleObsQualiteEntete, libelleObsQualite)
        {
        }
    }
}
