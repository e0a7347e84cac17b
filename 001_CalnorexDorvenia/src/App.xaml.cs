/*
 * Bootstraps the app on Prism and Xamarin.Forms. In RegisterTypes it registers each page with its
 * view model under the navigation key that code navigates by, a set of singleton services, and
 * each repository paired with a SQLite data accessor for its entity. Prism runs RegisterTypes
 * before OnInitialized, so the container is complete by the time the first page is resolved.
 * OnInitialized then builds the application-wide resources in code: converters, culture image
 * names, icons, colors, keyed and implicit styles, and data templates. Only after that does it
 * navigate to the authentication flow.
 */
namespace Calnorex.Dorvenia
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Calnorex.Dorvenia.Commons;
    using Calnorex.Dorvenia.CustomControls;
    using Calnorex.Dorvenia.Helpers;
    using Calnorex.Dorvenia.Helpers.Interfaces;
    using Calnorex.Dorvenia.Model.Entities;
    using Calnorex.Dorvenia.Repositories;
    using Calnorex.Dorvenia.Repositories.Interfaces;
    using Calnorex.Dorvenia.Services;
    using Calnorex.Dorvenia.Services.Interfaces;
    using Calnorex.Dorvenia.ValueConverters;
    using Calnorex.Dorvenia.ViewModels;
    using Calnorex.Dorvenia.Views;
    using Calnorex.Dorvenia.Views.ClientPages.Dorvenia;
    using Calnorex.Dorvenia.Views.ClientPages.Dorvenia.Ceretrace;
    using Calnorex.Dorvenia.Views.ClientPages.Dorvenia.Operations;
    using Calnorex.Dorvenia.Views.CommonPages;
    using Microsoft.AppCenter;
    using Microsoft.AppCenter.Analytics;
    using Plugin.CrossPlatformTintedImage.Abstractions;
    using Prism;
    using Prism.Ioc;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;
    using PageUpX.Core;
    using PageUpX.Core.Entities;
    using PageUpX.Core.Log;
    using PageUpX.DataAccess.DataAccessor;
    using PageUpX.DataAccess.FileLocator;
    using PageUpX.DataAccess.SQLite;
    using PageUpX.DataAccess.SQLite.Connection;

    public partial class App : PrismApplication
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        /// <param name="platformInitializer">Platform initializer.</param>
        public App(IPlatformInitializer platformInitializer)
            : base(platformInitializer)
        {
        }

        #endregion

        #region PROTECTED METHODS


        /// <summary>
        /// Init App.
        /// </summary>
        protected override  async void OnInitialized()
        {
            // Fills Application.Resources before any navigation happens. Pages resolve their
            // StaticResource, DynamicResource and converter keys against this dictionary when they
            // are built, and the keyless implicit styles apply only to controls created after they
            // are added. Navigating first would leave the first page's lookups unresolved and its
            // default styling missing.
            InitializeComponent();

            // The server address (PreferencesHelper.ServerUrl, Settings.HttpClientBaseAddress by
            // default) and the database file (DbFileLocatoreService) are read where they are used.

            await NavigationService.NavigateAsync(NavigationKey.NavigationAuthenticationPage);
        }

        /// <summary>
        /// Registers this app's pages under the names its view models navigate to, the shared
        /// services, and every repository with its SQLite data accessor.
        /// </summary>
        /// <param name="containerRegistry">ContainerRegistry.</param>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Pages
            containerRegistry.RegisterForNavigation<NavigationPage>(NavigationKey.NavigationPage);
            // Each key is the string a NavigateAsync call must use; the page type name plays no
            // part. Registering two pages under one key makes one registration replace the other,
            // and a key with no registration fails when navigated to.
            containerRegistry.RegisterForNavigation<MyTabbedPage, MyTabbedPageViewModel>(NavigationKey.TabbedPage);
            containerRegistry.RegisterForNavigation<LoadingPage, LoadingPageViewModel>(NavigationKey.LoadingPage);
            containerRegistry.RegisterForNavigation<AuthenticationPage, AuthenticationPageViewModel>(NavigationKey.AuthenticationPage);
            containerRegistry.RegisterForNavigation<QrcodePage, QrcodePageViewModel>(NavigationKey.QrcodePage);
            containerRegistry.RegisterForNavigation<HomePage, HomePageViewModel>(NavigationKey.HomePage);
            containerRegistry.RegisterForNavigation<MenuPage, MenuPageViewModel>(NavigationKey.MenuPage);
            containerRegistry.RegisterForNavigation<FoldersPage, FoldersViewModel>(NavigationKey.FoldersPage);
            containerRegistry.RegisterForNavigation<QuotationsPage, QuotationsViewModel>(NavigationKey.Cotations);
            containerRegistry.RegisterForNavigation<QuotationAgriChartPage, QuotationAgriChartPageViewModel>(NavigationKey.AgriQuotationDetails);
            containerRegistry.RegisterForNavigation<MarketInformationPage, MarketInformationViewModel>(NavigationKey.MarketInformations);
            containerRegistry.RegisterForNavigation<PricesPage, PricesViewModel>(NavigationKey.Prices);
            containerRegistry.RegisterForNavigation<MargePage, MargePageViewModel>(NavigationKey.Margin);
            containerRegistry.RegisterForNavigation<ContractPage, ContractViewModel>(NavigationKey.Contracts);
            containerRegistry.RegisterForNavigation<ContractAgriPage, ContractAgriViewModel>(NavigationKey.AgriContractPage);
            containerRegistry.RegisterForNavigation<DeliveriesAgriPage, DeliveriesAgriPageViewModel>(NavigationKey.Deliveries);
            containerRegistry.RegisterForNavigation<DeliveriesTCPage, DeliveriesTCPageViewModel>(NavigationKey.TcDeliveries);
            containerRegistry.RegisterForNavigation<DeliveriesSummaryPage, DeliveriesSummaryViewModel>(NavigationKey.DeliveriesSummary);
            containerRegistry.RegisterForNavigation<OperationPage, OperationViewModel>(NavigationKey.OperationPage);
            containerRegistry.RegisterForNavigation<MyDataPage, MyDataPageViewModel>(NavigationKey.MyData);
            // These keys are string literals rather than NavigationKey constants. A navigation
            // call must spell them exactly, and renaming the page class does not change the key.
            containerRegistry.RegisterForNavigation<OffersPage, OffersViewModel>("OffersPage");
            containerRegistry.RegisterForNavigation<OffersByCerealsPage, OffersByCerealsViewModel>("OffersByCerealsPage");
            containerRegistry.RegisterForNavigation<OfferSubscriptionPage, OfferSubscriptionViewModel>("OfferSubscriptionPage");
            containerRegistry.RegisterForNavigation<OfferSubscriptionSummaryPage, OfferSubscriptionSummaryViewModel>("OfferSubscriptionSummaryPage");
            // The key differs from the page class name, so navigation must target
            // "BLFormStep1Page" and not "CeretraceStep1Page". The same holds for the next two
            // registrations.
            containerRegistry.RegisterForNavigation<CeretraceStep1Page, CeretraceStep1ViewModel>("BLFormStep1Page");
            containerRegistry.RegisterForNavigation<CeretraceStep2Page, CeretraceStep2ViewModel>("BLFormStep2Page");
            containerRegistry.RegisterForNavigation<CeretraceAddUserPage, CeretraceAddUserViewModel>("CeretraceFormUser");
            // PDF viewing goes through its own page and view model, reached by the
            // NavigationKey.PdfReader key.
            containerRegistry.RegisterForNavigation<PdfReaderView, PdfReaderViewModel>(NavigationKey.PdfReader);
            containerRegistry.RegisterForNavigation<ImagePage, ImageViewModel>("ImagePage");
            containerRegistry.RegisterForNavigation<SettingsPage, SettingsPageViewModel>("SettingsPage");

            // Shared services
            containerRegistry.RegisterSingleton<IPuxLogger, LogService>();
            // A singleton gives one shared instance to every consumer for the life of the
            // container. Any state these services hold, such as stored preferences, is therefore
            // shared by all view models and repositories that inject them.
            containerRegistry.RegisterSingleton<IPreferencesHelper, PreferencesHelper>();
            // The cipher key setter and the database file locator are singletons in the IPuxLogger
            // style. The PageUpX SQLite connection layer can then inject them as single shared
            // dependencies.
            containerRegistry.RegisterSingleton<ISQLiteCipherKeySetter, SqlCipherService>();
            containerRegistry.RegisterSingleton<IDbFileLocator, DbFileLocatoreService>();
            containerRegistry.RegisterSingleton<IAlertDialogService, AlertDialogService>();
            // The database, request, sync, notification and store services are also single shared
            // instances. Two consumers that inject one of them see the same object and the same
            // state.
            containerRegistry.RegisterSingleton<IDatabaseService, DatabaseService>();
            containerRegistry.RegisterSingleton<IRequestService, RequestService>();
            containerRegistry.RegisterSingleton<ISyncService, SyncService>();
            containerRegistry.RegisterSingleton<INotificationService, NotificationService>();
            containerRegistry.RegisterSingleton<IStoreService, StoreService>();

            // Repositories, each with the data accessor its constructor asks for
            RegisterRepository<ICompanyRepository, CompanyRepository, CompanyEntity>(containerRegistry);
            // RegisterRepository is for entities whose key type is string; the generic constraint
            // IPuxEntity<string> rejects any other entity at compile time. Choosing the wrong
            // helper for an entity therefore stops the build instead of failing at resolve time.
            RegisterRepository<ISiteRepository, SiteRepository, SiteEntity>(containerRegistry);
            RegisterRepository<IContactRepository, ContactRepository, ContactEntity>(containerRegistry);
            // UserEntity goes through the single-parameter IPuxEntity helper. Its repository is
            // built with IPuxSimpleDataAccessor<UserEntity>, not the string-keyed accessor form.
            RegisterLongKeyedRepository<IUserRepository, UserRepository, UserEntity>(containerRegistry);
            RegisterRepository<IPermissionRepository, PermissionRepository, PermissionEntity>(containerRegistry);
            RegisterRepository<ICardRepository, CardRepository, CardEntity>(containerRegistry);
            RegisterRepository<IHomeCardRepository, HomeCardRepository, HomeCardEntity>(containerRegistry);
            RegisterRepository<ICardItemRepository, CardItemRepository, CardItemEntity>(containerRegistry);
            RegisterRepository<IMyDatasRepository, MyDatasRepository, MyDatasEntity>(containerRegistry);
            RegisterRepository<IHomePageRepository, HomePageRepository, HomePageEntity>(containerRegistry);
            RegisterRepository<IQuotationRepository, QuotationRepository, QuotationEntity>(containerRegistry);
            RegisterRepository<IReferencesRepository, ReferencesRepository, ReferencesEntity>(containerRegistry);
            RegisterRepository<IReferenceRepository, ReferenceRepository, ReferenceEntity>(containerRegistry);
            // The implementation class is named ReferencesCotationRepository while its interface
            // is IReferencesQuotationRepository. Only the type arguments link them, and the
            // constraint requires that the class implements the interface.
            RegisterLongKeyedRepository<IReferencesQuotationRepository, ReferencesCotationRepository, ReferencesQuotationEntity>(containerRegistry);
            RegisterRepository<IReferenceQuotationRepository, ReferenceQuotationRepository, ReferenceQuotationEntity>(containerRegistry);
            RegisterLongKeyedRepository<IFileRepository, FileRepository, FileEntity>(containerRegistry);
            RegisterLongKeyedRepository<IImageRepository, ImageRepository, ImageEntity>(containerRegistry);
            // The entity here is DeliveryTCEntity, not a TcDelivery-named type. The third type
            // argument must be the entity the repository's accessor is typed on.
            RegisterRepository<ITcDeliveryRepository, TcDeliveryRepository, DeliveryTCEntity>(containerRegistry);
            RegisterRepository<IAgriDeliveryRepository, AgriDeliveryRepository, DeliveryAgriEntity>(containerRegistry);
            RegisterRepository<ISummaryCardRepository, SummaryCardRepository, SummaryCardEntity>(containerRegistry);
            RegisterRepository<IQuotationsDetailRepository, QuotationsDetailRepository, QuotationsDetailEntity>(containerRegistry);
            RegisterRepository<IQuotationDetailRepository, QuotationDetailRepository, QuotationDetailEntity>(containerRegistry);
            RegisterRepository<IQuotationDetailHistoryRepository, QuotationDetailHistoryRepository, QuotationDetailHistoryEntity>(containerRegistry);
            RegisterRepository<IOffersRepository, OffersRepository, OffersEntity>(containerRegistry);
            RegisterRepository<ICultureOfferRepository, CultureOfferRepository, CultureOfferEntity>(containerRegistry);
            RegisterRepository<ICultureOfferGroupRepository, CultureOfferGroupRepository, CultureOfferGroupEntity>(containerRegistry);
            RegisterRepository<ICultureOfferItemRepository, CultureOfferItemRepository, CultureOfferItemEntity>(containerRegistry);
            RegisterLongKeyedRepository<IMargeRepository, MargeRepository, MargeEntity>(containerRegistry);
            RegisterRepository<IPricesRepository, PricesRepository, PricesEntity>(containerRegistry);
            RegisterRepository<IOfferDetailsRepository, OfferDetailsRepository, OfferDetailsEntity>(containerRegistry);
            RegisterRepository<IOfferPriceRepository, OfferPriceRepository, OfferPriceEntity>(containerRegistry);
            RegisterRepository<IFormElementRepository, FormElementRepository, OfferFormElementEntity>(containerRegistry);
            RegisterRepository<IFormElementItemRepository, FormElementItemRepository, OfferFormElementItemEntity>(containerRegistry);
            RegisterRepository<IContractRepository, ContractRepository, ContractEntity>(containerRegistry);
            RegisterRepository<IContractDetailRepository, ContractDetailRepository, ContractDetailEntity>(containerRegistry);
            RegisterRepository<IContractPriceObjectRepository, ContractPriceObjectRepository, ContractPriceObjectEntity>(containerRegistry);
            RegisterRepository<IOfferObjectifRepository, OfferObjectifRepository, OfferObjectifEntity>(containerRegistry);
            RegisterRepository<IOperationsRepository, OperationsRepository, OperationsEntity>(containerRegistry);
            RegisterRepository<IOperationRepository, OperationRepository, OperationEntity>(containerRegistry);
            RegisterRepository<IOperationDetailRepository, OperationDetailRepository, OperationDetailEntity>(containerRegistry);
            RegisterRepository<IOperationPriceRepository, OperationPriceRepository, OperationPriceObjectiveEntity>(containerRegistry);
            // Quotations and contracts use the single-parameter accessor form. The similarly named
            // QuotationRepository and ContractRepository above use the string-keyed form, so each
            // entity's key type decides the helper, not the name.
            RegisterLongKeyedRepository<IQuotationsRepository, QuotationsRepository, QuotationsEntity>(containerRegistry);
            RegisterLongKeyedRepository<IContractsRepository, ContractsRepository, ContractsEntity>(containerRegistry);
            RegisterRepository<IReferenceAgriRepository, ReferenceAgriRepository, ReferenceAgriEntity>(containerRegistry);
            RegisterRepository<IReferenceProductRepository, ReferenceProductRepository, ReferenceProductEntity>(containerRegistry);
            RegisterRepository<IReferenceAgriParcelleRepository, ReferenceAgriParcelleRepository, ReferenceAgriParcelleEntity>(containerRegistry);
            RegisterRepository<ICeretraceRepository, CeretraceRepository, CeretraceEntity>(containerRegistry);
            RegisterRepository<ICeretraceFormElementRepository, CeretraceFormElementRepository, CeretraceFormElementEntity>(containerRegistry);
            RegisterRepository<ICeretraceFormElementItemRepository, CeretraceFormElementItemRepository, CeretraceFormElementItemEntity>(containerRegistry);
            RegisterRepository<ICeretraceFormChildAssociationRepository, CeretraceFormChildAssociationRepository, CeretraceFormChildAssociationEntity>(containerRegistry);
            RegisterLongKeyedRepository<INotificationRepository, NotificationRepository, NotificationEntity>(containerRegistry);
            RegisterRepository<ICardHomeGenericRepository, CardHomeGenericRepository, CardHomeGenericEntity>(containerRegistry);
            // A new entity needs one line here, with the helper that matches its key interface.
            // Otherwise its repository cannot obtain an accessor from the container.
            RegisterLongKeyedRepository<IDataTransferStackItemRepository, DataTransferStackItemRepository, DataTransferStackItemEntity>(containerRegistry);
        }

        /// <summary>
        /// Registers a repository of string-keyed entities with its SQLite data accessor.
        /// </summary>
        private static void RegisterRepository<TRepository, TImplementation, TEntity>(IContainerRegistry containerRegistry)
            where TImplementation : TRepository
            where TEntity : class, IPuxEntity<string>, new()
        {
            // Register, not RegisterSingleton, so each resolution of this accessor interface
            // yields a new SQLiteDataAccessor. The repository singleton resolves it once and keeps
            // that one instance. Another class injecting the same accessor interface would get a
            // separate instance.
            containerRegistry.Register<IPuxSimpleDataAccessor<TEntity, string>, SQLiteDataAccessor<TEntity, string>>();
            // The repository is a container singleton, so its constructor runs once and every
            // consumer shares it. The constraint TImplementation : TRepository guarantees that the
            // implementation can serve the interface.
            containerRegistry.RegisterSingleton<TRepository, TImplementation>();
        }

        /// <summary>
        /// Registers a repository of long-keyed entities with its SQLite data accessor.
        /// </summary>
        private static void RegisterLongKeyedRepository<TRepository, TImplementation, TEntity>(IContainerRegistry containerRegistry)
            where TImplementation : TRepository
            where TEntity : class, IPuxEntity, new()
        {
            // Same pairing as RegisterRepository, but with the single-parameter
            // IPuxSimpleDataAccessor<TEntity> and SQLiteDataAccessor<TEntity>. A repository whose
            // constructor asks for the two-parameter form would not resolve from this
            // registration.
            containerRegistry.Register<IPuxSimpleDataAccessor<TEntity>, SQLiteDataAccessor<TEntity>>();
            // A singleton here too, holding the one accessor created when the repository is first
            // resolved.
            containerRegistry.RegisterSingleton<TRepository, TImplementation>();
        }

        /// <summary>
        /// OnStart Lifecycle.
        /// </summary>
        protected override void OnStart()
        {
        }

        /// <summary>
        /// OnSleep Lifecycle.
        /// </summary>
        protected override void OnSleep()
        {
        }

        /// <summary>
        /// OnResume Lifecycle.
        /// </summary>
        protected override void OnResume()
        {

        }
        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Builds the application resources: converters, images, colors, styles and templates.
        /// </summary>
        private void InitializeComponent()
        {
            // Converters
            Resources.Add("DateToStringValueConverter", new DateToStringValueConverter());
            Resources.Add("EmptyValueVisibilityValueConverter", new EmptyValueVisibilityValueConverter());
            Resources.Add("ReverseBoolConverter", new ReverseBoolConverter());
            Resources.Add("CardTypeToImageConverter", new CardTypeToImageConverter());
            Resources.Add("TabsTextColorConverter", new TabsTextColorConverter());
            Resources.Add("TabsBackgroundColorConverter", new TabsBackgroundColorConverter());
            Resources.Add("ListItemTextColorConverter", new ListItemTextColorConverter());
            Resources.Add("CompanyTextColorConverter", new CompanyTextColorConverter());
            Resources.Add("CompanyBackgroundColorConverter", new CompanyBackgroundColorConverter());
            Resources.Add("BoolToArrowConverter", new BoolToArrowConverter());
            Resources.Add("PermissionVisibilityConverter", new PermissionVisibilityConverter());
            Resources.Add("ZeroToBoolConverter", new ZeroToBoolConverter());
            Resources.Add("QuotationCodeMarcheToImageConverter", new QuotationCodeMarcheToImageConverter());
            Resources.Add("QuotationVariationColorConverter", new QuotationVariationColorConverter());
            Resources.Add("QuotationVariationImageConverter", new QuotationVariationImageConverter());
            Resources.Add("DeliveryQualityItemColorValueConverter", new DeliveryQualityItemColorValueConverter());
            Resources.Add("CultureIdToImageConverter", new CultureIdToImageConverter());
            Resources.Add("BoolToMargeLabelStyle", new BoolToMargeLabelStyleValueConverter());
            Resources.Add("ActionToImageValueConverter", new ActionToImageValueConverter());
            Resources.Add("BoolToContractPriceColorConverter", new BoolToContractPriceColorConverter());
            Resources.Add("MissingRequiredValueBorderColorValueConverter", new MissingRequiredValueBorderColorValueConverter());
            Resources.Add("TitleViewLineBreakValueConverter", new TitleViewLineBreakValueConverter());
            Resources.Add("OperationPoColorConverter", new OperationPoColorConverter());
            Resources.Add("OperationDirectionColorConverter", new OperationDirectionColorConverter());
            Resources.Add("OperationPoFontAttributesConverter", new OperationPoFontAttributesConverter());
            Resources.Add("OperationPoNormalColorConverter", new OperationPoNormalColorConverter());
            Resources.Add("StringDateConverter", new StringDateConverter());
            Resources.Add("BoolToMarginMenuConverter", new BoolToMarginMenuConverter());
            Resources.Add("ToogleSelectedBackgroundColorValueConverter", new ToogleStatusBackgroundColorValueConverter());
            Resources.Add("CommandParameterMultiBindingValueConverter", new CommandParameterMultiBindingValueConverter());
            Resources.Add("ToogleSeeMoreVisibilityValueConverter", new ToogleSeeMoreVisibilityValueConverter());
            Resources.Add("ToogleStatusImageAlphaValueConverter", new ToogleStatusImageAlphaValueConverter());
            Resources.Add("ToogleStatusTextColorValueConverter", new ToogleStatusTextColorValueConverter());
            Resources.Add("FormValidationValueConverter", new FormValidationValueConverter());
            Resources.Add("DateToTimeSpanValueConverter", new DateToTimeSpanValueConverter());
            Resources.Add("ToogleColumnValueConverter", new ToogleColumnValueConverter());
            Resources.Add("DisabledButtonColorValueConverter", new DisabledButtonColorValueConverter());
            Resources.Add("DisabledvalidateButtonColorValueConverter", new DisabledvalidateButtonColorValueConverter());
            Resources.Add("KeyboardReturnTypeValueConverter", new KeyboardReturnTypeValueConverter());

            // Culture images
            Resources.Add("ble", "ble");
            Resources.Add("bledur", "bledur");
            Resources.Add("cameline", "cameline");
            Resources.Add("chia", "chia");
            Resources.Add("colza", "colza");
            Resources.Add("epeautre", "epeautre");
            Resources.Add("lentilles", "lentilles");
            Resources.Add("lin", "lin");
            Resources.Add("lupin", "lupin");
            Resources.Add("luzerne", "luzerne");
            Resources.Add("millet", "millet");
            Resources.Add("moutarde", "moutarde");
            Resources.Add("sarrasin", "sarrasin");
            Resources.Add("avoine", "avoine");
            Resources.Add("seigle", "seigle");
            Resources.Add("soja", "soja");
            Resources.Add("tournesol", "tournesol");
            Resources.Add("trefle", "trefle");
            Resources.Add("sorgho", "sorgho");
            Resources.Add("feverole", "feverole");
            Resources.Add("mais", "mais");
            Resources.Add("orgehiver", "orgehiver");
            Resources.Add("orgeprint", "orgeprint");
            Resources.Add("orgefourragere", "orgefourragere");
            Resources.Add("pois", "pois");
            Resources.Add("triticale", "triticale");
            Resources.Add("vesce", "vesce");

            // Icons
            Resources.Add("ImageBack", "back");
            Resources.Add("ImageBag", "bag");
            Resources.Add("ImageClose", "close");

            // Colors
            Resources.Add("BackgroundColor", Color.FromHex("#FFFFFF"));
            Resources.Add("PrimaryColorDark", Color.FromHex("#297053"));
            Resources.Add("PrimaryColor", Color.FromHex("#27845E"));
            Resources.Add("PrimaryColorLight", Color.FromHex("#8527845E"));
            Resources.Add("FoamColor", Color.FromHex("#E1F4FD"));
            Resources.Add("PictonBlueColor", Color.FromHex("#32B3EE"));
            Resources.Add("PictonOrangeColor", Color.FromHex("#DBA21E"));
            Resources.Add("ConcreteColor", Color.FromHex("#F2F2F2"));
            Resources.Add("HumColor", Color.FromHex("#107EDD"));
            Resources.Add("ImpColor", Color.FromHex("#A27A4B"));
            Resources.Add("PsColor", Color.FromHex("#19A000"));
            Resources.Add("ProtColor", Color.FromHex("#8B0FB9"));
            Resources.Add("CalColor", Color.FromHex("#930000"));
            Resources.Add("DeliveredColor", Color.FromHex("#6FBC36"));
            Resources.Add("ToDeliverColor", Color.FromHex("#F5B029"));
            Resources.Add("DepositColor", Color.FromHex("#2B8CED"));
            Resources.Add("ToSellColor", Color.FromHex("#CECECE"));
            Resources.Add("ToSellBorderColor", Color.FromHex("#000000"));
            Resources.Add("AverageBarGreenColor", Color.FromHex("#14961A"));
            Resources.Add("AverageBarYellowColor", Color.FromHex("#EFA527"));
            Resources.Add("AverageBarRedColor", Color.FromHex("#E52A38"));
            Resources.Add("AverageBarFillingGreenColor", Color.FromHex("#D1EAD2"));
            Resources.Add("AverageBarFillingYellowColor", Color.FromHex("#FCEDD5"));
            Resources.Add("AverageBarFillingRedColor", Color.FromHex("#FAD5D8"));
            Resources.Add("PrimaryTextColor", Color.FromHex("#424242"));
            Resources.Add("PrimaryTextColorMedium", Color.FromHex("#757575"));
            Resources.Add("PrimaryTextColorLight", Color.FromHex("#BDBDBD"));
            Resources.Add("PrimaryTextColorVeryLight", Color.FromHex("#F5F5F5"));
            Resources.Add("SecondaryTextColor", Color.FromHex("#FFFFFF"));
            Resources.Add("SeparatorColor", Color.FromHex("#E0E0E0"));
            Resources.Add("PictoButtonColor", Color.FromHex("#EEEEEE"));
            Resources.Add("QuotationUpColor", Color.FromHex("#14961A"));
            Resources.Add("QuotationFlatColor", Color.FromHex("#21AAE8"));
            Resources.Add("QuotationDownColor", Color.FromHex("#E10A1A"));
            Resources.Add("ContractRedColor", Color.FromHex("#E10A1A"));
            Resources.Add("ContractNotRedColor", Color.FromHex("#000000"));
            Resources.Add("ContractAccentColor", Color.FromHex("#D0E6FB"));
            Resources.Add("OpeTermeColorDark", Color.FromHex("#5F8037"));
            Resources.Add("OpeTermeColorMedium", Color.FromHex("#D0E2BB"));
            Resources.Add("OpeTermeColorLight", Color.FromHex("#E9F1DF"));
            Resources.Add("OpeTermeDirectionColorA", Color.FromHex("#5F8037"));
            Resources.Add("OpeTermeDirectionColorV", Color.FromHex("#34348F"));
            Resources.Add("OpeTermeDirectionColorE", Color.FromHex("#424242"));
            Resources.Add("OpeTermeColorRed", Color.FromHex("#E10A1A"));
            Resources.Add("OfferOpeTermeColorDark", Color.FromHex("#E96611"));
            Resources.Add("OfferOpeTermeColorMedium", Color.FromHex("#F6C383"));
            Resources.Add("OfferOpeTermeColorLight", Color.FromHex("#80FDF1D8"));
            Resources.Add("DepotColorDark", Color.FromHex("#424242"));
            Resources.Add("DepotColorMedium", Color.FromHex("#E0E0E0"));
            Resources.Add("DepotColorLight", Color.FromHex("#FAFAFA"));

            // Styles
            Resources.Add("ToolbarTitle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 20d },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation },
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("SecondaryTextColor") },
                },
            });

            Resources.Add("ToolbarSubTitle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.TailTruncation },
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("SecondaryTextColor") },
                },
            });

            Resources.Add("HomeTitle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                },
            });

            Resources.Add(new Style(typeof(CollectionView))
            {
                Setters =
                {
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                },
            });

            Resources.Add(new Style(typeof(ContentPage))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
                },
            });

            Resources.Add(new Style(typeof(RefreshView))
            {
                Setters =
                {
                    new Setter { Property = RefreshView.RefreshColorProperty, Value = new DynamicResource("PrimaryColor") },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                },
            });

            Resources.Add(new Style(typeof(NavigationPage))
            {
                Setters =
                {
                    new Setter { Property = NavigationPage.BarBackgroundColorProperty, Value = new DynamicResource("PrimaryColor") },
                    new Setter { Property = NavigationPage.BarTextColorProperty, Value = Color.White },
                },
            });

            Resources.Add(new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("PrimaryTextColor") },
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
                },
            });

            Resources.Add(new Style(typeof(TintedImage))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d },
                    new Setter { Property = TintedImage.TintColorProperty, Value = new DynamicResource("PrimaryColor") },
                },
            });

            Resources.Add(new Style(typeof(Entry))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 45d },
                },
            });

            Resources.Add(new Style(typeof(DatePicker))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 45d },
                },
            });

            Resources.Add("BoldLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontSizeProperty, Value = Xamarin.Forms.Device.GetNamedSize(NamedSize.Large, typeof(Label)) },
                },
            });

            Resources.Add("BasicEntryLabel", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontSizeProperty, Value = 18d },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start },
                },
            });

            Resources.Add("ParentMargeLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0, 10, 0, 0) },
                },
            });

            Resources.Add("ChildMargeLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 14d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(5, 0, 0, 0) },
                },
            });

            Resources.Add("LastUpdateLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0, 10) },
                    new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("PrimaryTextColorLight") },
                },
            });

            Resources.Add("BasicBorderedEntry", new Style(typeof(BorderedCustomEntry))
            {
                Setters =
                {
                    new Setter { Property = BorderedCustomEntry.BorderColorProperty, Value = new DynamicResource("PrimaryTextColorLight") },
                    new Setter { Property = BorderedCustomEntry.CornerRadiusProperty, Value = 5 },
                    new Setter { Property = BorderedCustomEntry.BorderWidthProperty, Value = 2 },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
                    new Setter { Property = Entry.TextColorProperty, Value = new DynamicResource("PrimaryTextColor") },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 45d },
                },
            });

            Resources.Add("DialogStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = Frame.HasShadowProperty, Value = false },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 4f },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(20) },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                },
            });

            Resources.Add("DialogOkButton", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("PrimaryColor") },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = Button.FontSizeProperty, Value = 16d },
                    new Setter { Property = Button.TextTransformProperty, Value = TextTransform.Uppercase },
                    new Setter
                    {
                        Property = VisualStateManager.VisualStateGroupsProperty,
                        Value = new VisualStateGroupList
                        {
                            new VisualStateGroup
                            {
                                Name = "CommonStates",
                                States =
                                {
                                    new VisualState
                                    {
                                        Name = "Normal",
                                        Setters =
                                        {
                                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("PrimaryColor") },
                                        },
                                    },
                                    new VisualState
                                    {
                                        Name = "Disabled",
                                        Setters =
                                        {
                                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Gray },
                                        },
                                    },
                                },
                            },
                        },
                    },
                },
            });

            Resources.Add("DialogCancelButton", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = Button.FontSizeProperty, Value = 16d },
                    new Setter { Property = Button.TextTransformProperty, Value = TextTransform.Uppercase },
                    new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("PrimaryTextColor") },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
                },
            });

            Resources.Add("EntryFrame", new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(3) },
                    new Setter { Property = Frame.BorderColorProperty, Value = new DynamicResource("PrimaryTextColorLight") },
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 7f },
                    new Setter { Property = Frame.HasShadowProperty, Value = false },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                },
            });

            Resources.Add("TabTitle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 20d },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                },
            });

            Resources.Add("TabItemTitle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = 12d },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End },
                },
            });

            Resources.Add("TabItemStack", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(2, 5) },
                    new Setter { Property = StackLayout.SpacingProperty, Value = 0d },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.EndAndExpand },
                },
            });

            // Templates
            DataTemplate marketTemplate = new DataTemplate();
            MarketTemplate marketTemplateLoader = new MarketTemplate
            {
                parentValues = new object[] { marketTemplate, this },
                root = this,
            };
            ((IDataTemplate)marketTemplate).LoadTemplate = marketTemplateLoader.LoadDataTemplate;
            Resources.Add("marketTemplate", marketTemplate);

            DataTemplate summaryContractDeliveryTemplate = new DataTemplate();
            SummaryContractDeliveryTemplate summaryContractDeliveryTemplateLoader = new SummaryContractDeliveryTemplate
            {
                parentValues = new object[] { summaryContractDeliveryTemplate, this },
                root = this,
            };
            ((IDataTemplate)summaryContractDeliveryTemplate).LoadTemplate = summaryContractDeliveryTemplateLoader.LoadDataTemplate;
            Resources.Add("summaryContractDeliveryTemplate", summaryContractDeliveryTemplate);

            DataTemplate quotationHomeTemplate = new DataTemplate();
            QuotationHomeTemplate quotationHomeTemplateLoader = new QuotationHomeTemplate
            {
                parentValues = new object[] { quotationHomeTemplate, this },
                root = this,
            };
            ((IDataTemplate)quotationHomeTemplate).LoadTemplate = quotationHomeTemplateLoader.LoadDataTemplate;
            Resources.Add("quotationHomeTemplate", quotationHomeTemplate);

            DataTemplate genericHomeTemplate = new DataTemplate();
            GenericHomeTemplate genericHomeTemplateLoader = new GenericHomeTemplate
            {
                parentValues = new object[] { genericHomeTemplate, this },
                root = this,
            };
            ((IDataTemplate)genericHomeTemplate).LoadTemplate = genericHomeTemplateLoader.LoadDataTemplate;
            Resources.Add("genericHomeTemplate", genericHomeTemplate);
        }

        #endregion
    }
}
