/*
 * Decides whether the signed-in user may use a feature identified by a permission code, looking it
 * up only among the permissions of the user's first role. Each refusal is explained to the user in
 * an alert dialog before false is returned, so callers need only branch on the result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Commons.Helpers;
using Calnorex.Dorvenia.Model.DTOs;
using Calnorex.Dorvenia.Commons.Enums;
using Xamarin.Forms;
using Calnorex.Dorvenia.TableEntity;
using Calnorex.Dorvenia.ExtensionMethods;
using Calnorex.Dorvenia.Commons.Interfaces;
using Essential.Interfaces;
using Calnorex.Dorvenia.Model.BusinessModel.Views;
using Calnorex.Dorvenia.Commons.Static;
using Newtonsoft.Json;
using Calnorex.Dorvenia.Model.Models;
using System.Collections.Concurrent;

namespace Calnorex.Dorvenia.Services
{
    public partial class SyncService : ISyncService
    {
        public async Task<bool> IsPermissionAllowed(PermissionCode code)
        {
            // A null role list, an empty role list or null permissions all leave permission null;
            // if several permissions share the code, the first one wins.
            var permission = (await App.User.SocietyAdherent.Roles)?.FirstOrDefault()?.Permissions
                        ?.Where(p => p.Code == code)
                        .FirstOrDefault();

            if (permission == null)
            {
                // The alert text includes the requested code.
                await UserDialogs.Instance.AlertAsync($"Cette fonctionnalité n'existe pas : {code}");
                return false;
            }

            if (!permission.IsActive)
            {
                // A permission's own disabled text takes precedence over the generic message.
                if (!string.IsNullOrWhiteSpace(permission.DisabledText))
                    await UserDialogs.Instance.AlertAsync(permission.DisabledText);
                else
                {
                    await UserDialogs.Instance.AlertAsync("Cette fonctionnalité n'est pas accessible. Pour avoir plus d'information, veuillez vous rapprocher de votre animateur GEMA");
                }
                return false;
            }
            return true;
        }
    }
}
