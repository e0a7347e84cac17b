/*
 * Builds the main menu entries from the user's permissions and the agricultural-mode preference,
 * then publishes them for binding once the page is first opened. The constructor fills _menuItems
 * in display order: mode-specific entries first, then the news entry, settings and logout.
 * OnNavigatedToAsync acts only on a New navigation. It removes from that same list every entry
 * whose code the current user holds as inaccessible, then copies the rest into Items. Back
 * navigations leave Items untouched. Settings is always added but can still be removed by that
 * filter. Logout has no code, so the filter never removes it.
 */
using System;
using Prism.Navigation;
using Calnorex.Dorvenia.Model.CustomObjects;
using MenuItem = Calnorex.Dorvenia.Model.CustomObjects.MenuItem;
using Calnorex.Dorvenia.Commons;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Services.Interfaces;
using PageUpX.Core.Log;
using System.Collections.ObjectModel;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;

namespace Calnorex.Dorvenia.ViewModels
{
	public class MenuPageViewModel : ViewModelBase
	{
        #region -- Private fields --

        /// <summary>
        /// Working list built in the constructor and filtered in place by RemoveAll, so removals
        /// last for the life of the view model; Items is a copy of it.
        /// </summary>
        private List<MenuItem> _menuItems;

        /// <summary>
        /// Backing field for Items; it stays null until the first New navigation succeeds.
        /// </summary>
        private ObservableCollection<MenuItem> _items;
        
        #endregion

        #region -- Constructor --

        public MenuPageViewModel(INavigationService navigationService, IAlertDialogService alertDialogService, IPuxLogger puxLogger, IDatabaseService databaseService, IPreferencesHelper preferencesHelper) :
            base(navigationService, alertDialogService, databaseService, puxLogger, preferencesHelper)
        {
            Title = "Menu général";
            _menuItems = new List<MenuItem>();

            // The two branches give disjoint menus. Indented entries in the agri branch sit under
            // the last non-indented entry added before them.
            if (PreferencesHelper.IsModeAgri)
            {
                // The check uses CotationDetail but the item stores QuotationList, so the later
                // inaccessible-permission filter matches it by QuotationList.
                if (IsPermissionAllowed(PermissionCode.CotationDetail))
                {
                    _menuItems.Add(new MenuItem("Cotations", "trending_up", NavigationPageEnum.Cotations, PermissionCode.QuotationList));
                }
                if (IsPermissionAllowed(PermissionCode.Ceretrace))
                {
                    _menuItems.Add(new MenuItem("Saisir un cérétrace", "addetrace", NavigationPageEnum.Ceretrace, PermissionCode.Ceretrace));
                }
                if (IsPermissionAllowed(PermissionCode.CeretraceUser))
                {
                    // IsIndented draws it as a child of the entry above.
                    _menuItems.Add(new MenuItem("Ajouter un utilisateur cérétrace", "adduser", NavigationPageEnum.CeretraceUser, PermissionCode.CeretraceUser)
                    {
                        IsIndented = true,
                    });
                }
                if (IsPermissionAllowed(PermissionCode.MyData))
                {
                    _menuItems.Add(new MenuItem("Mes données", "folder_shared", NavigationPageEnum.MyData, PermissionCode.MyData));
                }
                if (IsPermissionAllowed(PermissionCode.ContractList))
                {
                    _menuItems.Add(new MenuItem("Contrats", "contrats", NavigationPageEnum.AgriContract, PermissionCode.ContractList)
                    {
                        IsIndented = true,
                    });
                }
                if (IsPermissionAllowed(PermissionCode.DeliveryList))
                {
                    _menuItems.Add(new MenuItem("Livraisons", "livraison", NavigationPageEnum.Deliveries, PermissionCode.DeliveryList)
                    {
                        IsIndented = true,
                    });
                }
                if (IsPermissionAllowed(PermissionCode.OperationList))
                {
                    _menuItems.Add(new MenuItem("Opérations à terme", "calculator", NavigationPageEnum.Operation, PermissionCode.OperationList)
                    {
                        IsIndented = true,
                    });
                }
                // Added in agri mode without a permission check. Its DeliveryList code means it is
                // dropped later only if the user holds DeliveryList as inaccessible.
                _menuItems.Add(new MenuItem("Synthèse", "synthese", NavigationPageEnum.DeliveriesSummary, PermissionCode.DeliveryList)
                {
                    IsIndented = true,
                });
                if (IsPermissionAllowed(PermissionCode.OfferList))
                {
                    _menuItems.Add(new MenuItem("Les offres", "contrat", NavigationPageEnum.Offers, PermissionCode.OfferList)
                    {
                    });
                }
            }
            else
            {
                if (IsPermissionAllowed(PermissionCode.SwitchFolder))
                {
                    _menuItems.Add(new MenuItem("Dossiers", "client", NavigationPageEnum.Folders, PermissionCode.SwitchFolder));
                }
                if (IsPermissionAllowed(PermissionCode.CotationDetail))
                {
                    _menuItems.Add(new MenuItem("Cotations", "trending_up", NavigationPageEnum.Cotations, PermissionCode.QuotationList));
                }
                if (IsPermissionAllowed(PermissionCode.ContractList))
                {
                    _menuItems.Add(new MenuItem("Contrats", "contrats", NavigationPageEnum.Contracts, PermissionCode.ContractList));
                }
                if (IsPermissionAllowed(PermissionCode.DeliveryList))
                {
                    _menuItems.Add(new MenuItem("Livraisons", "livraison", NavigationPageEnum.TcDeliveries, PermissionCode.DeliveryList));
                }
                if (IsPermissionAllowed(PermissionCode.Marging))
                {
                    _menuItems.Add(new MenuItem("Marges", "percent", NavigationPageEnum.Margin, PermissionCode.Marging));
                }
                if (IsPermissionAllowed(PermissionCode.Prices))
                {
                    _menuItems.Add(new MenuItem("Feuille de prix", "euro", NavigationPageEnum.Prices, PermissionCode.Prices));
                }

            }
            // Shared by both modes and placed after the mode-specific entries.
            if (IsPermissionAllowed(PermissionCode.Market))
            {
                _menuItems.Add(new MenuItem("Actus", "marche_tc", NavigationPageEnum.Market, PermissionCode.Market));
            }
            _menuItems.Add(new MenuItem("Paramètres", "settings", NavigationPageEnum.Settings, PermissionCode.Settings));
            // A null code makes Code.HasValue false in the removal filter, so logout is always
            // kept.
            _menuItems.Add(new MenuItem("Déconnexion", "deconnexion", NavigationPageEnum.Logout, null));
        }

        #endregion

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            try
            {
                // A null parameters object makes this comparison false, so nothing is built and
                // Items stays null.
                if (parameters?.GetNavigationMode() == NavigationMode.New)
                {
                    IsBusy = true;
                    await base.OnNavigatedToAsync(parameters);
                    // The chain yields null when the user or permission list is missing, which
                    // skips filtering. The query is lazy and is re-evaluated for each Contains
                    // call. Example: Market Inaccessible and Prices allowed gives {Market}, so
                    // only "Actus" is removed.
                    var unavailablePermissions = this.CurrentUser?.Permissions?.Where(x => x.AccessLevel == PermissionAccessLevel.Inaccessible)?.Select(x => x.Code);

                    if (unavailablePermissions?.Any() == true)
                    {
                        _menuItems.RemoveAll(x => x.Code.HasValue && unavailablePermissions.Contains(x.Code.Value));
                    }

                    // Assigning a new collection, rather than mutating the old one, makes
                    // RaiseAndSetIfChanged raise a change for the new reference.
                    this.Items = new ObservableCollection<MenuItem>(_menuItems);
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so Items may be left unset.
                this.LoggerService.Error(null, ex);
            }
            finally
            {
                // Runs on every path, including when the mode was not New and IsBusy was never set
                // here.
                IsBusy = false;
            }
        }

        public ObservableCollection<MenuItem> Items
        {
            get => _items;
            set => this.RaiseAndSetIfChanged(ref _items, value);
        }
    }
}
