/*
 * Stores a company copied from an ICompanyEntity, with its parent id, client number, flags and
 * update time. It does not derive from BaseEntity, so its key covers only the current user and the
 * company's remote id, not the selected companies.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using PageUpX.Core.Entities;
using SQLite;
using System;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class CompanyEntity : ICompanyEntity, IPuxEntity<string>
    {
        #region CTOR

        /// <summary>
        /// Leaves Id null and UserId 0 until the properties are set.
        /// </summary>
        public CompanyEntity()
        {
        }

        private CompanyEntity(long id, long? parentId, string name, string clientNumber, bool isActive, bool toDelete, DateTime updatedAt)
        {
            CalnorexId = id;
            ParentId = parentId;
            Name = name;
            ClientNumber = clientNumber;
            IsActive = isActive;
            ToDelete = toDelete;
            UpdatedAt = updatedAt;
            UserId = Preferences.Get("UserId", 0L);
            // User 12 and company 3 give "12_3"; with no stored user the key starts with "0_".
            Id = $"{UserId}_{id}";
        }

        public CompanyEntity(ICompanyEntity entity) : this(entity.CalnorexId, entity.ParentId, entity.Name, entity.ClientNumber, entity.IsActive, entity.ToDelete, entity.UpdatedAt)
        {
        }

        [PrimaryKey]
        public string Id { get; set; }
        public long CalnorexId { get; set; }
        public long? ParentId { get; set; }
        public string Name { get; set; }
        public string ClientNumber { get; set; }
        public bool IsActive { get; set; }
        public DateTime UpdatedAt { get; set; }
        public long UserId { get; set; }
        public bool ToDelete { get; set; }
        #endregion

        /// <summary>
        /// Shows the composite key, not CalnorexId. For example: "12_3 - Name".
        /// </summary>
        public string CompanyIdName => Id + " - " + Name;



        /// <summary>
        /// Same text as CompanyIdName but joined by a single space, for example "12_3 Name".
        /// </summary>
        public override string ToString()
        {
            return Id + " " + Name;
        }
    }
}
