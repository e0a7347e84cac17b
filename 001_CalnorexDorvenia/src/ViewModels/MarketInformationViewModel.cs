/*
 * Shows a feed of news cards. GetSource reads card entities from the database. Refresh empties a
 * keyed SourceCache and refills it with wrappers that join each card to its image path. The
 * pipeline built in InitRxCollection sorts the cache and binds it into a read-only collection.
 * Tapping a card toggles its expansion, the zoom command copies the card's image to the cache
 * directory and opens it, and the link command opens the browser. Arriving with a
 * "CardDateAndPosition" parameter expands the matching card and broadcasts it on "SelectedActu".
 * Leaving collapses all cards, reloads, and broadcasts the first card.
 */
using DynamicData;
using DynamicData.Binding;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Calnorex.Dorvenia.Services.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Calnorex.Dorvenia.ViewModels
{
    public class MarketInformationViewModel : ViewModelRefreshingCollectionBase
    {
        /// <summary>
        /// Entries are keyed by Id, so adding a wrapper with an existing Id replaces the old entry
        /// rather than duplicating it.
        /// </summary>
        private readonly SourceCache<CardEntityWrapper, string> _cache = new SourceCache<CardEntityWrapper, string>(t => t.Id);
        private ReadOnlyObservableCollection<CardEntityWrapper> _groups;
        private System.Collections.Generic.IEnumerable<Model.Entities.CardEntity> _cardEntities;
        private System.Collections.Generic.IEnumerable<Model.Entities.ImageEntity> _imageEntites;
        private string _selectedCard;

        public MarketInformationViewModel(INavigationService navigationService,
                                          IAlertDialogService alertDialogService,
                                          IDatabaseService databaseService,
                                          PageUpX.Core.Log.IPuxLogger puxLogger,
                                          ISyncService syncService,
                                          Helpers.Interfaces.IPreferencesHelper preferencesHelper)
            : base(navigationService, alertDialogService, databaseService, puxLogger, syncService, preferencesHelper)
        {
            Title = "Mon espace";

            OnZoomCommand = new DelegateCommand<CardEntityWrapper>(async (param) => await ExecuteOnZoomCommand(param));
            GoToUrlCommand = new DelegateCommand<CardEntityWrapper>(async (param) => await ExecuteGoToUrlCommand(param));
            Cards = _groups;
        }

        protected override async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            try
            {
                IsBusy = true;

                _selectedCard = parameters.GetValue<string>("CardDateAndPosition");
                // A card matches when its Date, in string form, joined by an underscore to its
                // Position equals the parameter. Only the first match is expanded.
                if (!string.IsNullOrEmpty(_selectedCard) && Cards?.Any(x => $"{x.Date}_{x.Position}" == _selectedCard) == true)
                {
                    var selectedCard = Cards.First(x => $"{x.Date}_{x.Position}" == _selectedCard);
                    selectedCard.IsExpanded = true;

                    // Subscribers to "SelectedActu" receive the selected wrapper as the argument.
                    MessagingCenter.Send("SelectedActu", "SelectedActu", selectedCard);
                }

                await base.OnNavigatedToAsync(parameters);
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
        /// The override is async void because the base method returns void. It collapses every card
        /// and reloads the source, then broadcasts the first card, or null when the collection is
        /// empty.
        /// </summary>
        public override async void OnDisappearing()
        {
            base.OnDisappearing();

            if (Cards?.Any(x => x.IsExpanded) == true)
                Cards.Where(x => x.IsExpanded).ForEach(x => x.IsExpanded = false);

            await GetSource();

            MessagingCenter.Send("SelectedActu", "SelectedActu", Cards?.FirstOrDefault());
        }

        public ReadOnlyObservableCollection<CardEntityWrapper> Cards { get; }

        public DelegateCommand<CardEntityWrapper> OnZoomCommand { get; private set; }

        private async Task ExecuteOnZoomCommand(CardEntityWrapper card)
        {
            try
            {
                if (!IsBusy && (card?.IsZoomEnabled ?? false))
                {
                    // FileMode.Create overwrites an earlier copy that has the same
                    // CacheFilenameForZoom name.
                    var destinationPath = Path.Combine(FileSystem.CacheDirectory, card.CacheFilenameForZoom);
                    var destination = new FileStream(destinationPath, FileMode.Create);

                    using (var source = File.Open(card.ImageSource, FileMode.Open))
                    {
                        source.CopyTo(destination);
                    }
                    // The copy is closed before it is opened, so the viewer reads a complete file.
                    destination.Dispose();

                    // Android opens the copy in an external viewer. Other platforms navigate to
                    // ImagePage with the keys that ImageViewModel reads.
                    if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.Android)
                        await Launcher.OpenAsync(new OpenFileRequest { File = new ReadOnlyFile(destinationPath) });
                    else
                        await NavigationService.NavigateAsync("ImagePage", new NavigationParameters
                        {
                            { "image", destinationPath },
                            { "title", card.Title },
                            { "card", card }
                        });
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public DelegateCommand<CardEntityWrapper> GoToUrlCommand { get; private set; }

        private async Task ExecuteGoToUrlCommand(CardEntityWrapper card)
        {
            try
            {
                // A null card or an empty Link does nothing. IsBusy blocks a repeated tap while
                // the browser call is pending.
                if (!IsBusy && !string.IsNullOrEmpty(card?.Link))
                {
                    IsBusy = true;

                    var url = card.Link;

                    await Browser.OpenAsync(url);
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override async Task ExecuteOnSelectedItemCommand(object obj)
        {
            if (IsBusy) return;
            try
            {
                if (!IsBusy)
                {
                    var card = obj as CardEntityWrapper;

                    IsBusy = true;

                    // Each tap toggles the card's expanded state.
                    card.IsExpanded = !card.IsExpanded;
                }
            }
            catch (Exception ex)
            {
                LoggerService.Error(null, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override void InitRxCollection()
        {
            // Cards are ordered by Date descending, then by Position ascending. For example, cards
            // (D2,1), (D1,1) and (D2,2), with D2 later than D1, display as (D2,1), (D2,2), (D1,1).
            // DisposeMany disposes items as they are removed, and Subscribe starts the pipeline.
            _cache.Connect()
                .Sort(SortExpressionComparer<CardEntityWrapper>.Descending(x => x.Date).ThenByAscending(d => d.Position))
                .Bind(out _groups)
                .DisposeMany()
                .Subscribe();
        }

        protected override async Task<bool> MustLoadData()
        {
            // Data must be loaded when the database reports that no market information is
            // available.
            return !await DatabaseService.IsMarketInfosAvailable();
        }

        protected override async Task GetLastUpdateDate()
        {
            // The date is stored in the inherited _updatedDate field before the base method runs.
            _updatedDate = await DatabaseService.GetMarketInfosLastUpdateDate();
            await base.GetLastUpdateDate();
        }

        protected override async Task GetSource()
        {
            _cardEntities = await DatabaseService.GetMarketInfosCards();

            await base.GetSource();
        }

        /// <summary>
        /// Démarre la synchronisation depuis le cache
        /// </summary>
        protected override async Task TryToUpdate()
        {
            await _syncService.LoadMarketInformations(false);

            await base.TryToUpdate();
        }

        /// <summary>
        /// Démarre la synchronisation forcée depuis le serveur
        /// </summary>
        protected override async Task TryToPullToRefresh()
        {
            await _syncService.LoadMarketInformations(true);

            // Unlike the margin page, this override also calls base.TryToPullToRefresh.
            await base.TryToPullToRefresh();
        }

        protected override async Task Refresh()
        {
            // Clearing first means cards deleted from the database do not stay on screen;
            // AddOrUpdate alone would keep them.
            _cache.Clear();

            LoggerService.Debug($"Nombre de cartes : {_cardEntities?.Count() ?? 0}");
            if (_cardEntities?.Count() > 0)
            {
                _imageEntites = await DatabaseService.GetImages();

                // Each card gets the path of the first image whose Id equals its ImageId, or null
                // if there is none. The fixed file name is passed as the wrapper's last argument.
                var cards = _cardEntities
                    .Select(x => new CardEntityWrapper(x, null,
                                                       _imageEntites?.FirstOrDefault(img => x.ImageId == img.Id)?.Path,
                                                       "default_img_marche.png"));
                _cache.AddOrUpdate(cards);
            }

            await base.Refresh();
        }
    }
}
