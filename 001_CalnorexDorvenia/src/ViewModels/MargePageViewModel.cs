/*
 * Shows the margin list. GetSource reads margins from the database into _entities, and Refresh
 * publishes them, ordered by Position, to the bound Marges property. TryToUpdate loads margins
 * through the sync service, and pull-to-refresh reuses that same path. Each override does its own
 * step and then calls the base implementation.
 */
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using Prism.Navigation;
using ReactiveUI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Calnorex.Dorvenia.ViewModels
{
    public class MargePageViewModel : ViewModelRefreshingCollectionBase
    {
        private IEnumerable<MargeEntity> _entities;
        private IEnumerable<MargeEntity> _marges;

        public MargePageViewModel(INavigationService navigationService,
                                  IAlertDialogService alertDialogService,
                                  IDatabaseService databaseService,
                                  PageUpX.Core.Log.IPuxLogger puxLogger,
                                  ISyncService syncService,
                                  Helpers.Interfaces.IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, syncService, preferencesHelper)
        {
            Title = "Ma marge";
        }

        public IEnumerable<MargeEntity> Marges { get => _marges; set => this.RaiseAndSetIfChanged(ref _marges, value); }

        protected override async Task GetSource()
        {
            _entities = await DatabaseService.GetMarges();

            await base.GetSource();
        }

        // chargement depuis le serveur
        protected override async Task TryToUpdate()
        {
            await _syncService.LoadMarges();

            await base.TryToUpdate();
        }

        protected override async Task TryToPullToRefresh()
        {
            // Pull-to-refresh runs the same load as TryToUpdate, and base.TryToPullToRefresh is
            // not called here.
            await TryToUpdate();
        }

        protected override async Task Refresh()
        {
            // If _entities is null or empty, an empty collection is assigned rather than null.
            // Otherwise the items are sorted by Position, so positions 3, 1, 2 display as 1, 2, 3.
            if (_entities?.Any() == true)
                Marges = _entities.OrderBy(x => x.Position);
            else
                Marges = new ObservableCollection<MargeEntity>();

            await base.Refresh();
        }
    }
}
