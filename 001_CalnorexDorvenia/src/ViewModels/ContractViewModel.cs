/*
 * Shows a sorted list of contracts and lets the user open one as a folder in agri mode. Cultures
 * and a company-name index are loaded at initialization, and the refresh hooks overridden here
 * read contracts from the local database. Refresh rebuilds a keyed cache of wrappers, which
 * DynamicData sorts and binds to the read-only Contracts collection. Picking a contract asks for
 * confirmation, then stores the folder choice in preferences and navigates to the loading page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Helpers.Interfaces;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.Themes;
using PageUpX.Core.Log;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.ViewModels
{
  public class ContractViewModel : ViewModelRefreshingCollectionBase
  {
    private IEnumerable<ContractEntity> _contractEntities;
    private IEnumerable<ReferenceEntity> _cultures;
    private Dictionary<long, string> _companies;
    private ReadOnlyObservableCollection<ContractGroupItemEntityWrapper> _groups;
    private ContractGroupItemEntityWrapper _selectedItem;
    /// <summary>
    /// Keyed by wrapper Id, so a second contract with the same Id in one batch replaces the first
    /// instead of adding a row.
    /// </summary>
    private readonly SourceCache<ContractGroupItemEntityWrapper, string> _contractsModels = new SourceCache<ContractGroupItemEntityWrapper, string>(t => t.Id);

    public ContractViewModel(INavigationService navigationService, IAlertDialogService alertDialogService, IDatabaseService databaseService, IPuxLogger puxLogger, ISyncService syncService, IPreferencesHelper preferencesHelper) : base(navigationService, alertDialogService, databaseService, puxLogger, syncService, preferencesHelper)
    {
      Title = "Liste des contrats";
      Contracts = _groups;

      ManageContractCommand = new DelegateCommand<ContractGroupItemEntityWrapper>(async key => await ExecuteManageContractCommand(key));
    }

    protected override async Task InitializeAsync(INavigationParameters parameters)
    {
      // Both lookups are filled before base initialization goes on, so GetCulture and
      // GetCompanyName have data when wrappers are built.
      _cultures = await DatabaseService.GetCultures();
      _companies = await DatabaseService.GetIndexedCompanies();
      await base.InitializeAsync(parameters);
    }

    public ContractGroupItemEntityWrapper SelectedItem
    {
      get => _selectedItem;
      set => this.RaiseAndSetIfChanged(ref _selectedItem, value);
    }

    public ReadOnlyObservableCollection<ContractGroupItemEntityWrapper> Contracts { get; }

    public DelegateCommand<ContractGroupItemEntityWrapper> ManageContractCommand { get; private set; }

    /// <summary>
    /// The IsBusy guard drops repeated taps while a prompt or navigation is running. Exceptions are
    /// only logged, and the finally block always clears the busy flag.
    /// </summary>
    private async Task ExecuteManageContractCommand(ContractGroupItemEntityWrapper item)
    {
      if (IsBusy)
        return;
      try
      {
        IsBusy = true;

        if (item != null)
        {
          var choice = await AlertDialogService.ConfirmAsync("Information", "", $"Ouvrir le dossier {item.CompanyName} ?", "Non", "Oui");
          if (choice)
          {
            await NavigateToAgriContract(item.CompanyId, item.ContractId, item.CompanyName);
          }
        }
      }
      catch (Exception e)
      {
        LoggerService.Error(null, e);
      }
      finally
      {
        IsBusy = false;
      }
    }

    /// <summary>
    /// DisposeMany disposes wrappers that implement IDisposable as they leave the cache, including
    /// on each Clear in Refresh.
    /// </summary>
    protected override void InitRxCollection()
    {
      // Sorted newest contract first, with CalnorexId breaking ties. A batch of more than 100
      // changes resets the bound list instead of moving items one by one.
      _contractsModels.Connect()
                      .Sort(SortExpressionComparer<ContractGroupItemEntityWrapper>.Descending(d => d.DateContract).ThenByAscending(d => d.CalnorexId))
                      .Bind(out _groups, resetThreshold: 100)
                      .DisposeMany()
                      .Subscribe();
    }

    protected override async Task<bool> MustLoadData()
    {
      // Data must be loaded only when the database reports no contracts available.
      return !await DatabaseService.IsContractAvailable();
    }

    protected override async Task GetLastUpdateDate()
    {
      // The inherited update date is set before the base hook runs so that the hook works with the
      // contracts' date.
      _updatedDate = await DatabaseService.GetContractsLastUpdate();

      await base.GetLastUpdateDate();
    }

    protected override async Task GetSource()
    {
      _contractEntities = await DatabaseService.GetContracts();

      await base.GetSource();
    }

    protected override async Task TryToUpdate()
    {
      await _syncService.LoadContractsTC();
      await base.TryToUpdate();
    }

    protected override async Task TryToPullToRefresh()
    {
      await _syncService.LoadContractsTC(isPullToRefresh: true);
      await base.TryToPullToRefresh();
    }

    protected override async Task Refresh()
    {
      // The cache is cleared first, so contracts that were deleted at the source do not stay in
      // the list. The Select below is lazy and runs inside AddOrUpdate.
      _contractsModels.Clear();

      if (_contractEntities?.Any() == true)
      {
        var wrappers = _contractEntities.Select(item => new ContractGroupItemEntityWrapper(item, GetCulture(item.CultureId)?.Name, GetCompanyName(item.CompanyId)));
        _contractsModels.AddOrUpdate(wrappers);
      }

      await base.Refresh();
    }

    /// <summary>
    /// A missing key or a null name both give an empty string. For example, company 7 with no entry
    /// gives "".
    /// </summary>
    private string GetCompanyName(long companyId) => !_companies.ContainsKey(companyId) ? string.Empty : _companies[companyId] ?? string.Empty;

    /// <summary>
    /// Returns null when no reference matches, and Refresh's ?.Name then passes a null culture name
    /// to the wrapper.
    /// </summary>
    private ReferenceEntity GetCulture(long cultureId)
    {
      return _cultures.FirstOrDefault(x => x.ReferenceId == cultureId);
    }

    /// <summary>
    /// Does nothing unless the user has the SwitchFolder permission at Write level. The company id
    /// also serves as the folder id.
    /// </summary>
    private async Task NavigateToAgriContract(long companyId, string contractId, string companyName)
    {
      if (CurrentUser.Permissions?.Any(x => x.Code == PermissionCode.SwitchFolder) == true)
      {
        if (CurrentUser.Permissions.First(x => x.Code == PermissionCode.SwitchFolder).AccessLevel is PermissionAccessLevel.Write)
        {
          PreferencesHelper.IsModeAgri = true;
          var folderId = companyId;
          PreferencesHelper.SelectedFolderId = folderId;
          var selectedCompanies = await DatabaseService.GetCompanies(folderId);
          if (selectedCompanies?.Any() == true)
          {
            // Only a folder with exactly one company preselects it, using the name shown in the
            // list.
            if (selectedCompanies?.Count() == 1)
            {
              PreferencesHelper.SelectedCompanyId = companyId;
              PreferencesHelper.SelectedCompanyName = companyName;
            }
            // Company ids are joined with dashes, so companies 4 and 9 give "4-9".
            PreferencesHelper.UserCompanyIds = string.Join("-", selectedCompanies.Select(x=>x.CompanyId));
          }

          // Navigation is blocked only when the device is offline and the folder has no local
          // data. Having either a connection or local data is enough to proceed.
          if (Connectivity.NetworkAccess != NetworkAccess.Internet && !await DatabaseService.IsFolderAvailable())
          {
            await AlertDialogService.AlertError("Connexion à internet obligatoire",
                                                "Aucune donnée n'est disponible pour ce dossier et votre connexion au réseau internet ne vous permet pas de récupérer les données.",
                                                true);
            PreferencesHelper.SetTC();
          }
          else
          {
            ThemeManager.ApplyAgriTheme();
            // The busy flag is cleared before navigating, and the caller's finally block clears it
            // again afterward.
            IsBusy = false;
            var navigationParams = new NavigationParameters { { "AgriContracts", true }, { "ContractId", contractId } };
            // The absolute path resets the navigation stack to the loading page. The parameters
            // carry the agri flag and the chosen contract id.
            await NavigationService.NavigateAsync("/LoadingPage", navigationParams);
          }
        }
      }
    }
  }
}
