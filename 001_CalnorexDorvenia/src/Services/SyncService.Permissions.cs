/*
 * Answers whether the stored user holds a given permission, reading the user through
 * DatabaseService.
 */
namespace Calnorex.Dorvenia.Services
{
    using Calnorex.Dorvenia.Commons.Enums;
    using Calnorex.Dorvenia.Model.Entities;
    using Calnorex.Dorvenia.Model.Entities.Interfaces;
    using Calnorex.Dorvenia.Services.Interfaces;
    using Microsoft.AppCenter.Analytics;
    using Newtonsoft.Json;
    using PageUpX.DataAccess;
    using PageUpX.DataAccess.Repository;
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Xamarin.Essentials;

    public partial class SyncService : ISyncService
    {
        public async Task<bool> IsPermissionAllowed(PermissionCode code)
        {
            // Only an explicit Inaccessible level denies. A missing user, a missing permission
            // list or no matching code gives null, which counts as allowed.
            return
                (await DatabaseService.GetUser())?.Permissions?.FirstOrDefault(x => x.Code == code)?.AccessLevel != PermissionAccessLevel.Inaccessible;
        }
    }
}
