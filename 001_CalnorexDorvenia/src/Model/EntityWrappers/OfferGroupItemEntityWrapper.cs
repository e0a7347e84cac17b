/*
 * Normalises three sources into one item shape used inside offer groups: a culture offer item, a
 * contract with its detail, and an operation with its detail. Each constructor maps its source
 * onto the same properties and splits the actions list the same way. The action whose short name
 * is "SUPOBJ" goes into CanDeleteObjectif and ActionDeleteObjectifId, and the remaining actions
 * become Actions, ordered by Position. Only the offer constructor sets IsLastItem and
 * OfferCompanyIds and takes a caller-supplied group id. The contract and operation constructors
 * use an empty GroupId and a fixed Position of 1. No property raises change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Model.Entities.Interfaces.Base;
using ReactiveUI;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class OfferGroupItemEntityWrapper : ReactiveObject
    {
        /// <summary>
        /// Constructeur pour les offres.
        /// </summary>
        public OfferGroupItemEntityWrapper(string groupId, bool isLastItem, ICultureOfferItemEntity entity, IEnumerable<IReferenceEntity> actions, IEnumerable<IBaseObjectifEntity<long>> objectifs, string typeShortName, IEnumerable<long> offerCompanyIds)
        {
            this.GroupId = groupId;
            this.Id = entity.CalnorexId;
            this.TypeId = entity.TypeId;
            this.Title = entity.Title;
            this.Price = entity.Price;
            this.Quantity = entity.Quantity;
            this.Alert = entity.Alert;
            this.Comments = entity.Comments;
            this.Position = entity.Position;
            this.IsLastItem = isLastItem;
            this.Objectifs = objectifs;
            // A null actions list gives false, because the null-conditional result is compared
            // with true.
            this.CanDeleteObjectif = actions?.Any(x => x.ShortName == "SUPOBJ") == true;
            // Only the first "SUPOBJ" action's ReferenceId is kept. The value is null when there
            // is no such action or actions is null.
            this.ActionDeleteObjectifId = actions?.FirstOrDefault(x => x.ShortName == "SUPOBJ")?.ReferenceId;
            // Actions is a deferred query, re-run on each enumeration, and null when actions is
            // null. OrderBy is stable, so actions with equal Position keep their input order.
            this.Actions = actions?.Where(x => x.ShortName != "SUPOBJ")?.OrderBy(x => x.Position);
            this.TypeShortName = typeShortName;
            // A missing company id on the offer item becomes 0.
            this.CompanyId = entity.CompanyId ?? 0;
            this.OfferCompanyIds = offerCompanyIds;
        }

        /// <summary>
        /// Constructeur pour les contrats en compléments.
        /// </summary>
        public OfferGroupItemEntityWrapper(ContractEntity contract, ContractDetailEntity detail, IEnumerable<IReferenceEntity> actions, IEnumerable<IBaseObjectifEntity<long>> objectifs, string typeShortName)
        {
            // Contract items belong to no offer group, hence the empty group id.
            this.GroupId = string.Empty;
            // The Id comes from the contract itself, while the display fields come from the
            // detail.
            this.Id = contract.CalnorexId;
            this.TypeId = detail.TypeId;
            this.Title = detail.Title;
            this.Price = contract.PriceLabel;
            this.Quantity = detail.Quantity;
            this.Alert = detail.Alert;
            this.Comments = detail.Comment;
            // Contract and operation items always get Position 1, so their relative order is not
            // set by this field.
            this.Position = 1;
            this.Objectifs = objectifs;
            this.CanDeleteObjectif = actions?.Any(x => x.ShortName == "SUPOBJ") == true;
            this.ActionDeleteObjectifId = actions?.FirstOrDefault(x => x.ShortName == "SUPOBJ")?.ReferenceId;
            this.Actions = actions?.Where(x => x.ShortName != "SUPOBJ")?.OrderBy(x => x.Position);
            this.TypeShortName = typeShortName;
            this.CompanyId = contract.CompanyId;
        }

        /// <summary>
        /// Constructeur pour les opérations/achats.
        /// </summary>
        public OfferGroupItemEntityWrapper(OperationEntity operation, OperationDetailEntity detail, IEnumerable<IReferenceEntity> actions, IEnumerable<IBaseObjectifEntity<long>> objectifs, string typeShortName)
        {
            this.GroupId = string.Empty;
            // Unlike the contract case, the Id here comes from the detail, not from the parent
            // operation. Only the company id is taken from the operation.
            this.Id = detail.CalnorexId;
            this.TypeId = detail.IdType;
            this.Title = detail.LibellePrincipal;
            this.Price = detail.LibellePrix;
            this.Quantity = detail.LibelleQuantite;
            this.Alert = detail.LibelleAlerte;
            this.Comments = detail.LibelleCommentaire;
            this.Position = 1;
            this.Objectifs = objectifs;
            this.CanDeleteObjectif = actions?.Any(x => x.ShortName == "SUPOBJ") == true;
            this.ActionDeleteObjectifId = actions?.FirstOrDefault(x => x.ShortName == "SUPOBJ")?.ReferenceId;
            this.Actions = actions?.Where(x => x.ShortName != "SUPOBJ")?.OrderBy(x => x.Position);
            this.TypeShortName = typeShortName;
            this.CompanyId = operation.IdSociete;
        }

        public string GroupId { get; set; }

        public long Id { get; set; }

        public long TypeId { get; set; }

        public string Title { get; set; }

        public string Price { get; set; }

        public string Quantity { get; set; }

        public string Alert { get; set; }

        public string Comments { get; set; }

        public int Position { get; set; }

        public long CompanyId { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// Surrounding whitespace in the price text is trimmed, and a null price shows as an empty
        /// string.
        /// </summary>
        public string FormattedPrice => this.Price?.Trim() ?? "";

        public string FormattedQuantity => this.Quantity ?? "";

        public bool IsLastItem { get; set; }

        public bool CanDeleteObjectif { get; set; }

        public long? ActionDeleteObjectifId { get; set; }

        public string TypeShortName { get; set; }

        public IEnumerable<IReferenceEntity> Actions { get; set; }

        public IEnumerable<IBaseObjectifEntity<long>> Objectifs { get; set; }

        public IEnumerable<long> OfferCompanyIds { get; set; }

        /// <summary>
        /// Only non-"SUPOBJ" actions count here, because they were filtered out of Actions. For
        /// example, actions holding just "SUPOBJ" with no objectifs gives false.
        /// </summary>
        public bool IsBottomSheetAvailable => (this.Actions?.Any() == true) || (this.Objectifs?.Any() == true);
    }
}
