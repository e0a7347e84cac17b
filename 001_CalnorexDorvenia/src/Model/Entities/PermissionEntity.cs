/*
 * Stores one access level that a user holds for a permission code, under a string key made from
 * the user, the code and the company ids.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Calnorex.Dorvenia.Commons.Enums;
using SQLite;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class PermissionEntity : IPermissionEntity
    {
        #region Constructors

        public PermissionEntity()
        {
        }

        public PermissionEntity(long userId, PermissionCode code, PermissionAccessLevel accessLevel, string companyIds)
        {
            UserId = userId;
            Code = code;
            AccessLevel = accessLevel;
            CompanyIds = !string.IsNullOrEmpty(companyIds) ? companyIds : string.Empty;
            // The key is built from the raw companyIds, so null and "" both give a key ending in
            // "_". User 12 with companies "3;4" gives "12_", then the code's enum name, then
            // "_3;4".
            Id = $"{userId}_{code}_{companyIds}";
        }

        #endregion Constructors

        #region Properties

        [PrimaryKey]
        public string Id { get; set; }

        public string CompanyIds { get; set; }
        public long UserId { get; set; }
        public PermissionCode Code { get; set; }
        public PermissionAccessLevel AccessLevel { get; set; }
        #endregion Properties
    }
}
