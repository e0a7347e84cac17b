/*
 * String-keyed record that pairs a user id with a PermissionCode and a PermissionAccessLevel.
 */
using Calnorex.Dorvenia.Commons.Enums;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IPermissionEntity : IPuxEntity<string>
    {
        long UserId { get; set; }
        PermissionCode Code { get; set; }
        PermissionAccessLevel AccessLevel { get; set; }
    }
}
