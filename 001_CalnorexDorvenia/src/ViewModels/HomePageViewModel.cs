/*
 * Drives the home screen: it keeps three sorted, bindable lists (carousel cards, quotations and
 * generic cards) that are always filled from the local database through DynamicData caches. Remote
 * home data reaches the lists only indirectly: TryToUpdate or TryToPullToRefresh fetches it,
 * writes it to the database, downloads the carousel images, then reloads every list from the
 * database. Loads are started by page initialization, the refresh command, and the "HomeRefresh"
 * and "HomeResume" MessagingCenter messages. A five-second timer cycles CarouselPosition, which
 * the market command uses as an index into CardList. The shared IsBusy flag makes commands return
 * early while a load is running.
 */
using Calnorex.Dorvenia.Model.BusinessModel;
using Calnorex.Dorvenia.Model.Entities;
using Calnorex.Dorvenia.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism;
using Prism.Navigation;
using PageUpX.Core.Log;
using Xamarin.Forms;
using DynamicData.Binding;
using DynamicData;
using ReactiveUI;
using Calnorex.Dorvenia.Model.EntityWrappers;
using Prism.Commands;
using Calnorex.Dorvenia.Helpers.Interfaces;
using System.Reactive.Linq;


namespace Calnorex.Dorvenia.ViewModels
{
    public class HomePageViewModel : ViewModelBase, IActiveAware
    {
        #region Members
        readonly Services.Interfaces.IDataTransferStackService _dataTransferStackService;
        readonly IRequestService _requestService;
        int _carouselPosition;
        private string _diffTime;
        private bool _isCotationPermission;
        private bool _isCarouselPermission;
        /// <summary>
        /// Carousel cards keyed by Id, so a second card with the same Id replaces the first instead
        /// of being added.
        /// </summary>
        readonly SourceCache<CardEntityWrapper, string> _cardsModels;
        readonly ReadOnlyObservableCollection<CardEntityWrapper> _cardList;
        /// <summary>
        /// Raw quotation entities are cached here and wrapped only inside the pipeline, so loaders
        /// add entities and the view sees wrappers.
        /// </summary>
        readonly SourceCache<QuotationEntity, string> _quotationModels;
        readonly ReadOnlyObservableCollection<QuotationEntityWrapper> _quotationList;
        /// <summary>
        /// Keyed by Position, so two generic entities with the same Position collapse into one
        /// entry and the later one wins.
        /// </summary>
        readonly SourceCache<CardHomeGenericEntity, long> _genericModels;
        readonly ReadOnlyObservableCollection<CardHomeGenericEntity> _genericList;
        bool _isRefreshing;
        private string _genericTitle;
        #endregion
        #region Constructor
        public HomePageViewModel(INavigationService navigationService, IAlertDialogService alertDialogService, IDatabaseService databaseService, IPuxLogger puxLogger, IRequestService requestService, IDataTransferStackService dataTransferStackService, IStatusBarStyleManager statusBarStyleManager, IPreferencesHelper preferencesHelper) : base(navigationService, alertDialogService, databaseService, puxLogger, preferencesHelper)
        {
            _cardsModels = new SourceCache<CardEntityWrapper, string>(t => t.Id);
            _quotationModels = new SourceCache<QuotationEntity, string>(t => t.Id);
            _genericModels = new SourceCache<CardHomeGenericEntity, long>(t => t.Position);

            Title = "Mon espace";
            _requestService = requestService;
            _dataTransferStackService = dataTransferStackService;
            RefreshCommand = new DelegateCommand(async () => await ExecuteRefreshCommand());
            GoToMarketInformationPageCommand = new DelegateCommand(async () => await ExecuteGoToMarketInformationPageCommand());
            SetTheme();
            // Each pipeline must be subscribed for Bind to fill its read-only collection. Without
            // Subscribe the bound list would stay empty. DisposeMany disposes items that leave the
            // cache if they are IDisposable.
            _genericModels.Connect()
                .Sort(SortExpressionComparer<CardHomeGenericEntity>.Ascending(d => d.Position))
                .Bind(out _genericList)
                .DisposeMany()
                .Subscribe()
                ;

            // Transform wraps each QuotationEntity in a QuotationEntityWrapper before sorting, so
            // the sort key Order is read from the wrapper.
            _quotationModels.Connect()
               .Transform(x => new QuotationEntityWrapper(x))
               .Sort(SortExpressionComparer<QuotationEntityWrapper>.Ascending(d => d.Order))
               .Bind(out _quotationList)
               .DisposeMany()
               .Subscribe()
               ;
            _cardsModels.Connect()
               .Sort(SortExpressionComparer<CardEntityWrapper>.Ascending(d => d.Position))
               .Bind(out _cardList)
               .DisposeMany()
              .Subscribe()
              ;

            // Returning true keeps the timer running every five seconds for as long as the app
            // runs. The position change is sent to the main thread because CarouselPosition is a
            // bound property.
            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Wraps around at the end. With 3 cards the position goes 0, 1, 2, 0. With no
                    // cards, 0 + 1 >= 0 holds, so it stays at 0.
                    if (CarouselPosition + 1 >= _cardList.Count())
                        CarouselPosition = 0;
                    else
                        CarouselPosition++;
                });
                return true;
            });

            // Removing any handler registered under the same subscriber and message first means a
            // newly built view model replaces an earlier handler instead of adding a second one.
            MessagingCenter.Unsubscribe<string, bool>("HomeRefresh", "Load");

            // The bool payload chooses whether, after reloading from the database, a remote update
            // also runs, half a second later.
            MessagingCenter.Subscribe<string, bool>("HomeRefresh", "Load", async (sender, tryToUpdate) => {
                try
                {
                    if (sender == "HomeRefresh")
                    {
                        IsBusy = true;
                        // The reloads run on the main thread and are awaited, so IsBusy stays set
                        // until they finish and exceptions thrown in here reach the catch.
                        await Device.InvokeOnMainThreadAsync(async () => {
                            await this.GetCarouselCards();                            
                            await GetQuotations();
                            await GetGenerics();
                            if (tryToUpdate)
                            {
                                await Task.Delay(500);
                                await this.TryToUpdate();
                            }
                        });
                    }
                }
                catch (Exception e)
                {
                    // Failures are logged with an empty message. The finally clears IsBusy whether
                    // the reload succeeded or not.
                    this.LoggerService.Error("", e);
                }
                finally { this.IsBusy = false; }

            });

            MessagingCenter.Unsubscribe<string>("HomeResume", "Load");

            // Resume only runs the remote update. TryToUpdate reloads the three lists itself when
            // it finishes.
            MessagingCenter.Subscribe<string>("HomeResume", "Load", async (sender) => {
                try
                {
                    if (sender == "HomeResume")
                    {
                        IsBusy = true;
                        // As for the refresh message, the update is awaited, so IsBusy stays
                        // set until it finishes and exceptions thrown in it reach the catch.
                        await Device.InvokeOnMainThreadAsync(async () => {
                            await TryToUpdate();
                        });
                    }
                }
                catch (Exception e)
                {
                    this.LoggerService.Error("", e);
                }
                finally { this.IsBusy = false; }

            });

            MessagingCenter.Unsubscribe<string>("Home", "Back");
            // A "Home" "Back" message sent by the string "Home" switches the tab bar to the home
            // tab.
            MessagingCenter.Subscribe<string>("Home", "Back", async sender =>
            {
                if(sender == "Home")
                {  
                    await NavigationService.SelectTabAsync($"HomePage");
                }
            });
        }
        #endregion


        #region override
        /// <summary>
        /// Database content is loaded before the network call, so cached cards and quotations can
        /// show while TryToUpdate fetches fresh data. TryToUpdate then reloads all three lists.
        /// </summary>
        protected override async Task InitializeAsync(INavigationParameters parameters)
        {
            await GetCarouselCards();
            await GetQuotations();
            await TryToUpdate();

            await base.InitializeAsync(parameters);
        }

        #endregion

        #region Proprietes


        /// <summary>
        /// Index of the card currently shown. It is set by the timer and read by
        /// ExecuteGoToMarketInformationPageCommand.
        /// </summary>
        public int CarouselPosition
        {
            get { return _carouselPosition; }
            set
            {
                this.RaiseAndSetIfChanged(ref _carouselPosition, value);
            }
        }
        /// <summary>
        /// Set from the response's Quotations.DateCloture, or from the database when quotations are
        /// loaded.
        /// </summary>
        public string DiffTime
        {
            get { return _diffTime; }
            set
            {
                this.RaiseAndSetIfChanged(ref _diffTime, value);
            }
        }
        /// <summary>
        /// True only when the last GetQuotations call found at least one quotation in the database.
        /// </summary>
        public bool IsCotationPermission
        {
            get { return _isCotationPermission; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isCotationPermission, value);
            }
        }
        /// <summary>
        /// True only when the last GetCarouselCards call produced at least one card.
        /// </summary>
        public bool IsCarouselPermission
        {
            get { return _isCarouselPermission; }
            set
            {
                this.RaiseAndSetIfChanged(ref _isCarouselPermission, value);
            }
        }

        public ReadOnlyObservableCollection<CardEntityWrapper> CardList => _cardList;

        public ReadOnlyObservableCollection<QuotationEntityWrapper> QuotationList => _quotationList;

        public ReadOnlyObservableCollection<CardHomeGenericEntity> GenericList => _genericList;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => this.RaiseAndSetIfChanged(ref _isRefreshing, value);
        }
        /// <summary>
        /// Taken from the ListTitle of the first generic entity the database returns.
        /// </summary>
        public string GenericTitle
        {
            get => _genericTitle;
            set => this.RaiseAndSetIfChanged(ref _genericTitle, value);
        }
        #endregion

        #region Commands
        public DelegateCommand GoToMarketInformationPageCommand { get; private set; }
        /// <summary>
        /// The card under the current carousel position is sent to the market tab as the string
        /// Date, underscore, Position. For example, a card at Position 2 gives "&lt;Date&gt;_2".
        /// With an empty CardList the indexer throws, and the exception is logged.
        /// </summary>
        async Task ExecuteGoToMarketInformationPageCommand()
        {
            if (IsBusy)
                return;
            try
            {
                var selectedCard = CardList[CarouselPosition];

               await NavigationService.SelectTabAsync($"MarketInformations", new NavigationParameters { { "CardDateAndPosition", $"{selectedCard.Date}_{selectedCard.Position}"} });
            }
            catch (Exception ex)
            {
                LoggerService.Error("", ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        public DelegateCommand RefreshCommand { get; private set; }
        /// <summary>
        /// The finally also runs on the early return when busy, and it clears both IsBusy and
        /// IsRefreshing, so the pull-to-refresh indicator always stops.
        /// </summary>
        async Task ExecuteRefreshCommand()
        {
            try
            {
                if (IsBusy)
                    return;


                await TryToPullToRefresh();

            }
            catch (Exception e)
            {
                this.LoggerService.Error("", e);

            }
            finally { this.IsBusy = this.IsRefreshing = false; }
        }
        /// <summary>
        /// Incremental update: the stored last update date is sent so the service can limit what it
        /// returns. A response is used only when CheckForApiResult accepts it and it carries a
        /// Result. The database write happens before the image download.
        /// </summary>
        async Task TryToUpdate()
        {
            try
            {
                var lastUpdateDate = await DatabaseService.GetHomePageLastUpdateDate();
                var result = await _requestService.GetHomePage(lastUpdateDate);
                if(await this.CheckForApiResult(result, "Une erreur est survenue lors de la récupération des données de l'accueil"))
                {
                    if (result?.Result != null)
                    {
                       
                        // DiffTime is taken from the response only when it carries a quotation
                        // section.
                        if (result.Result.Quotations != null)
                            DiffTime = result.Result.Quotations.DateCloture;
                        await DatabaseService.SetHomePage(result.Result);
                        var carousel = result.Result.Carousel;
                        // Only images of cards not flagged ToDelete are fetched, each id once. For
                        // example, cards with ImageId 4, 4 and 7, plus a ToDelete card with 9,
                        // give downloads for 4 and 7.
                        if (carousel?.Cards?.Any(x => x.ImageId.HasValue) == true)
                        {
                            var ids = carousel.Cards
                                .Where(x => x.ImageId.HasValue && !x.ToDelete)
                                .Select(x => x.ImageId.Value).Distinct();
                            if (ids?.Any() == true)
                            {
                                await DownloadAndRegisterImage(ids);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LoggerService.Error("", ex);
            }
            // These reloads sit outside the try, so they run even when the request failed and the
            // lists still reflect the database. Exceptions thrown by them reach the caller.
            await GetCarouselCards();
            await GetQuotations();
            await GetGenerics();
        }
        /// <summary>
        /// Same steps as TryToUpdate, except it sends null where TryToUpdate sends the stored last
        /// update date.
        /// </summary>
        async Task TryToPullToRefresh()
        {

            try
            {
                var result = await _requestService.GetHomePage(null);
                if (await this.CheckForApiResult(result, "Une erreur est survenue lors de la récupération des données de l'accueil"))
                {
                    if (result?.Result != null)
                    {
                        if (result.Result.Quotations != null)
                            DiffTime = result.Result.Quotations.DateCloture;
                        await DatabaseService.SetHomePage(result.Result);
                        var carousel = result.Result.Carousel;
                        if (carousel?.Cards?.Any(x => x.ImageId.HasValue) == true)
                        {
                            var ids = carousel.Cards
                                .Where(x => x.ImageId.HasValue && !x.ToDelete)
                                .Select(x => x.ImageId.Value).Distinct();
                            if (ids?.Any() == true)
                            {
                                await DownloadAndRegisterImage(ids);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LoggerService.Error("", ex);
            }
            await GetCarouselCards();
            await GetQuotations();
            await GetGenerics();
        }
        #endregion

        #region Methods







        /// <summary>
        /// Images are downloaded one id at a time, in sequence. A null response, a non-success
        /// ApiResult or a null Result skips that id without stopping the others. The successful
        /// images are stored in a single InsertImages call, and nothing is written when none
        /// succeeded.
        /// </summary>
        async Task DownloadAndRegisterImage(IEnumerable<long> ids)
        {
            if (ids == null || !ids.Any())
                return;
            var idsToDownload = ids?.Distinct();
            if (idsToDownload == null || !idsToDownload.Any())
                return;

            var images = new List<Model.DTOs.Down.ImageFileDownDto>();
            foreach (var id in idsToDownload)
            {
                var image = await _requestService.DownloadFile(id, Commons.Enums.DocumentTypeEnum.Image);
                if (image == null)
                    continue;

                if (image.ApiResult != Commons.Enums.ApiResult.Success)
                    continue;

                if (image.Result == null)
                    continue;

                images.Add(image.Result);
            }

            if (!images.Any())
                return;
            var success = await DatabaseService.InsertImages(images);
        }
        async Task<IEnumerable<long>> CheckWhichImageDownload(IEnumerable<long> ids)
        {
            if (ids == null || !ids.Any())
                return null;

            var images = await DatabaseService.GetImages();
            if (images == null)
                return null;

            if (!images.Any())
                return ids;

            var imageIds = images.Select(x => x.Id).Distinct();
            if (!imageIds.Any())
                return ids;

            return ids.Except(imageIds);
        }
        /// <summary>
        /// The database content replaces the list. When the database has no quotations the cache is
        /// cleared, so quotations removed from the database also leave the view.
        /// </summary>
        async Task GetQuotations()
        {
            var quotationEntities = await DatabaseService.GetQuotations();
            // The list is replaced with the database content, so entries removed from the
            // database leave the list.
            if (quotationEntities?.Any() == true)
            {
                DiffTime = await DatabaseService.GetQuotationsDiffTime(); 
                if (quotationEntities?.Any() == true)
                    _quotationModels.Edit(inner => { inner.Clear(); inner.AddOrUpdate(quotationEntities); });
            }
            else
                _quotationModels.Clear();

            IsCotationPermission = quotationEntities?.Any() == true;
        }
        /// <summary>
        /// Replaces the generic list with the database content, or empties it when there is none.
        /// GenericTitle is updated only when entities exist, so it keeps its old value after the
        /// list empties.
        /// </summary>
        async Task GetGenerics()
        {
            var entities = await DatabaseService.GetGenerics();
            if (entities?.Any() == true)
            {
                // The title comes from the first entity in database order, which is taken before
                // the pipeline sorts by Position.
                GenericTitle = entities.First().ListTitle;
                _genericModels.Edit(inner => { inner.Clear(); inner.AddOrUpdate(entities); });
            }
            else
                _genericModels.Clear();
        }
        /// <summary>
        /// Builds a wrapper for each stored card with its items and image path. A card with no
        /// ImageId gets an empty path. A card whose ImageId matches no stored image gets null.
        /// "default_img" is passed through unchanged.
        /// </summary>
        async Task GetCarouselCards()
        {
            var cardEntities = await DatabaseService.GetHomeCards();
            var imageEntites = await DatabaseService.GetImages();
            var cards = cardEntities?.Select(x => new CardEntityWrapper(x, x.Items, x.ImageId.HasValue ? imageEntites?.FirstOrDefault(img => x.ImageId == img.Id)?.Path : string.Empty, "default_img"));
            // The cache is always cleared, even when no cards come back, so an empty database
            // empties the carousel.
            _cardsModels.Edit(inner =>
            {
                inner.Clear();
                if (cards?.Any() == true)
                    inner.AddOrUpdate(cards);
            });

            // The carousel is shown only when at least one card exists. Like the other lists,
            // cards removed from the database are removed here too.
            IsCarouselPermission = cards?.Any() == true;
        }
        #endregion
    }
}
