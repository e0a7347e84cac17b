using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json.Nodes;
using Calnorex.ApiServer;
using Calnorex.Dorvenia.Commons.Enums;
using Calnorex.Dorvenia.Markup.AverageBar;
using Calnorex.Dorvenia.Markup.CerealRateChart;
using Calnorex.Dorvenia.ViewModels;
using Calnorex.Dorvenia.Views.ClientPages.Dorvenia;
using Calnorex.Stubs.FormsPlatform;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TouchTracking;
using TouchTracking.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// Home, market news, quotations and history chart, my data, charts drawn.
    /// </summary>
    [Collection("App")]
    public class HomeMarketQuotationsAndMyDataTests
    {
        [Fact]
        public void HomeShowsCarouselQuotationsAndGenericsAndItsCardsOpenTheirPages()
        {
            var state = ApiServerHost.StateOf(AppSession.Server);
            var extra = JsonNode.Parse("{\"id\": 4, \"zone\": \"carrousel\", \"typeCarte\": \"infoMarche\", \"type\": 0, \"idImage\": null, \"titre\": \"Nouvelle carte\", \"ordreCarte\": 3, \"dateCarte\": \"2026-12-12T08:00:00\", \"libelles\": [], \"datePeremption\": \"2027-12-31T00:00:00\", \"supprimer\": false, \"dateMaj\": \"2026-12-12T08:00:00\"}");
            AppSession.Run(async () =>
            {
                try
                {
                    var app = await AppSession.LogIn();
                    var tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
                    var home = (HomePageViewModel)tabs.Children[0].BindingContext;
                    await AppSession.Until(() => home.CardList.Count == 2 && home.QuotationList.Count == 6 && home.GenericList.Count == 3);

                    // Carousel by card order, the expired card hidden; its image came through /api/Documents.
                    Assert.Equal(new[] { "Moisson 2026 : bilan", "Assemblée générale" }, home.CardList.Select(x => x.Title));
                    Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(home.CardList[0].ImageSource).Take(4));
                    Assert.Equal(new[] { "Blé Mars 27", "Colza Févr. 27", "Maïs Mars 27", "Blé Mai 27" }, home.QuotationList.Take(4).Select(x => x.ShortLabel));
                    Assert.Equal("Ma campagne 2026", home.GenericTitle);

                    // The strip colours and arrows follow the sign of the variation.
                    var colour = (IValueConverter)Application.Current.Resources["QuotationVariationColorConverter"];
                    var image = (IValueConverter)Application.Current.Resources["QuotationVariationImageConverter"];
                    Assert.Equal(new object[] { Color.FromHex("#E10A1A"), Color.FromHex("#14961A"), Color.FromHex("#21AAE8") },
                        new[] { "Blé Mars 27", "Colza Févr. 27", "Blé Mai 27" }.Select(x => colour.Convert(home.QuotationList.First(q => q.ShortLabel == x).Variation, typeof(Color), null, null)));
                    Assert.Equal(new object[] { "trending_down", "trending_up", "trending_flat" }, new[] { -1.75, 3.25, 0d }.Select(x => image.Convert(x, typeof(string), null, null)));
                    var strip = tabs.Children[0].FindByName<FlexLayout>("CollectionCotation").Children;
                    Assert.Equal(new[] { "ble", "colza", "Defaut", "ble" }, strip.Take(4).Select(x => ((FileImageSource)AppSession.Descendants(x).OfType<Image>().First().Source).File));

                    // Pull to refresh reloads from the server.
                    state.List("cartes").Add(extra);
                    home.IsRefreshing = true;
                    home.RefreshCommand.Execute();
                    await AppSession.Until(() => home.CardList.Count == 3 && !home.IsRefreshing);
                    Assert.Equal("Nouvelle carte", home.CardList[2].Title);

                    // Each kind of card opens its page.
                    home.OnSelectedCardCommand.Execute(home.QuotationList[0]);
                    await AppSession.Until(() => AppSession.CurrentPage.BindingContext is QuotationsViewModel);
                    await AppSession.CurrentPage.Navigation.PopAsync();
                    home.OnSelectedCardCommand.Execute(home.GenericList.First(x => x.Title == "Contrats colza"));
                    await AppSession.Until(() => AppSession.CurrentPage.BindingContext is ContractAgriViewModel contracts && contracts.Year == 2026);
                    await AppSession.CurrentPage.Navigation.PopAsync();
                    home.CarouselPosition = 1;
                    home.GoToMarketInformationPageCommand.Execute();
                    await AppSession.Until(() => tabs.CurrentPage == tabs.Children[1]);
                    var market = (MarketInformationViewModel)tabs.Children[1].BindingContext;
                    await AppSession.Until(() => market.Cards.Any(x => x.IsExpanded));
                    Assert.Equal("Assemblée générale", market.Cards.Single(x => x.IsExpanded).Title);
                }
                finally
                {
                    state.List("cartes").Remove(extra);
                }
            }, 120);
        }

        [Fact]
        public void MarketNewsListsExpandsZoomsAndOpensLinks()
        {
            AppSession.Run(async () =>
            {
                var app = await AppSession.LogIn();
                var tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
                tabs.CurrentPage = tabs.Children[1];
                var market = (MarketInformationViewModel)tabs.Children[1].BindingContext;
                await AppSession.Until(() => market.Cards?.Count == 5);

                // Newest first, the carousel's news among them, the expired ones hidden.
                Assert.Equal(new[] { "Blé : marché ferme", "Colza : hausse", "Orge : rapport mensuel", "Assemblée générale", "Moisson 2026 : bilan" }, market.Cards.Select(x => x.Title));
                market.OnSelectedItemCommand.Execute(market.Cards[0]);
                Assert.True(market.Cards[0].IsExpanded);

                DeviceRecorder.Clear();
                market.OnZoomCommand.Execute(market.Cards[0]);
                market.GoToUrlCommand.Execute(market.Cards[2]);
                await AppSession.Until(() => DeviceRecorder.Requests.Count == 2);
                var zoom = DeviceRecorder.Requests.First(x => x.Kind == "Launcher");
                Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(Path.Combine(FileSystem.CacheDirectory, "Image501.png")).Take(4));
                Assert.EndsWith("cache/Image501.png", zoom.Details);
                Assert.Contains(DeviceRecorder.Requests, x => x.Kind == "Browser" && x.Details.EndsWith("https://calnorex.example/actus/orge"));

                // Off Android the picture opens in the app's image page.
                try
                {
                    DeviceInfo.Platform = DevicePlatform.iOS;
                    market.OnZoomCommand.Execute(market.Cards[0]);
                    await AppSession.Until(() => AppSession.CurrentPage is ImagePage { BindingContext: ImageViewModel { Image: not null } });
                    Assert.EndsWith("Image501.png", ((ImageViewModel)AppSession.CurrentPage.BindingContext).Image);
                }
                finally
                {
                    DeviceInfo.Platform = DevicePlatform.Android;
                }
            }, 120);
        }

        [Fact]
        public void QuotationsByMarketAndOneHistoryChartFollowTheTouch()
        {
            AppSession.Run(async () =>
            {
                var app = await AppSession.LogIn();
                var tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
                var home = (HomePageViewModel)tabs.Children[0].BindingContext;
                await AppSession.Until(() => home.QuotationList.Count == 6);
                home.OnSelectedCardCommand.Execute(home.QuotationList[0]);
                await AppSession.Until(() => (AppSession.CurrentPage.BindingContext as QuotationsViewModel)?.Quotations?.Count == 2);
                var quotations = (QuotationsViewModel)AppSession.CurrentPage.BindingContext;

                // Four per market until the list is expanded.
                await AppSession.Until(() => !quotations.IsBusy);
                Assert.Equal(new[] { "Euronext Paris:4", "Chicago (CBOT):1" }, quotations.Quotations.Select(x => $"{x.Key}:{x.Count()}"));
                quotations.IsQuotationsExpanded = true;
                await AppSession.Until(() => quotations.Quotations.First().Count() == 5);

                quotations.OnSelectedItemCommand.Execute(quotations.Quotations[0].First());
                await AppSession.Until(() => (AppSession.CurrentPage.BindingContext as QuotationAgriChartPageViewModel)?.QuotationDetails?.Count == 3);
                var page = AppSession.CurrentPage;
                var chart = (QuotationAgriChartPageViewModel)page.BindingContext;
                Assert.Equal(new[] { 228.25, 229.5, 227.75 }, chart.QuotationDetails.Select(x => x.Value));
                Assert.Equal(227.75, chart.Quotation.Value);

                var view = page.FindByName<ChartView>("ChartView");
                Assert.Equal(1, TouchEffect.Raise((Element)view.Parent, new TouchActionEventArgs(1, TouchActionType.Pressed, new TouchTrackingPoint(100, 50), true)));
                Assert.Equal(100f, view.XInsert);
                TouchEffect.Raise((Element)view.Parent, new TouchActionEventArgs(1, TouchActionType.Moved, new TouchTrackingPoint(200, 50), true));
                Assert.Equal(200f, view.XInsert);

                // The history is painted across the page: the series line, the area under it.
                var line = (SKCanvasView)((Layout<View>)view.Content).Children[0];
                HeadlessPlatform.ApplyLayout(page);
                await AppSession.Until(() => line.LastSnapshot?.Width >= page.Width);
                var drawn = Snapshot(line, "chart.png");
                var column = Enumerable.Range(0, drawn.Height).Select(y => drawn.GetPixel(drawn.Width / 2, y)).ToList();
                Assert.Equal(0, column[0].Alpha);
                Assert.Contains(column, x => Near(((Color)Application.Current.Resources["PrimaryColor"]).ToSKColor(), x));
                Assert.Contains(column, x => x.Alpha > 0 && x.Alpha < 255);
            }, 120);
        }

        [Fact]
        public void MyDataCardsOpenTheirPagesWithTheirHarvestYear()
        {
            AppSession.Run(async () =>
            {
                var myData = await OpenMyData();
                // Margins are the traders': no margin card for a farmer.
                Assert.Equal(new[] { "Mes contrats 2026", "Mes livraisons 2026", "Synthèse 2026", "Opérations à terme 2026" }, myData.Cards.Select(x => x.Title));
                var year = Preferences.Get("SelectedDefaultHarvestYear", 0);
                try
                {
                    // Another year chosen elsewhere: the cards still open on their own year.
                    Preferences.Set("SelectedDefaultHarvestYear", 2024);
                    var opened = new System.Collections.Generic.List<string>();
                    foreach (var card in myData.Cards.ToList())
                    {
                        myData.OnSelectedCardCommand.Execute(card);
                        await AppSession.Until(() => AppSession.CurrentPage.BindingContext is ViewModelRefreshingCollectionBase page && page != myData && page.Year == card.HarvestYear && !page.IsBusy);
                        opened.Add(AppSession.CurrentPage.GetType().Name);
                        await AppSession.CurrentPage.Navigation.PopAsync();
                    }
                    Assert.Equal(new[] { "ContractAgriPage", "DeliveriesAgriPage", "DeliveriesSummaryPage", "OperationPage" }, opened);
                }
                finally
                {
                    Preferences.Set("SelectedDefaultHarvestYear", year);
                }
            }, 120);
        }

        [Fact]
        public void AverageBarsPaintTheirSeries()
        {
            AppSession.Run(async () =>
            {
                var myData = await OpenMyData();
                myData.OnSelectedCardCommand.Execute(myData.Cards.First(x => x.Type == CardTypeEnum.Summary));
                await AppSession.Until(() => AppSession.CurrentPage.BindingContext is DeliveriesSummaryViewModel vm && vm.Deliveries?.Count > 0 && !vm.IsBusy);
                var summary = (DeliveriesSummaryViewModel)AppSession.CurrentPage.BindingContext;
                summary.OnSelectedItemCommand.Execute(summary.Deliveries[0]);
                var list = AppSession.CurrentPage.FindByName<CollectionView>("CollectionView");
                var cell = (View)list.ItemTemplate.CreateContent();
                cell.BindingContext = summary.Deliveries[0];
                list.AddLogicalChild(cell);
                HeadlessPlatform.ApplyLayout(cell, list.Width, 2000);
                var gauge = (SKCanvasView)((Layout<View>)AppSession.Descendants(cell).OfType<BarView>().Single().Content).Children[0];
                await AppSession.Until(() => gauge.LastSnapshot != null);
                var bars = Snapshot(gauge, "bars.png");
                SKColor At(double degrees)
                {
                    var a = degrees * Math.PI / 180;
                    return bars.GetPixel((int)(bars.Width / 2 + (bars.Width - 50) / 2 * Math.Cos(a)), (int)(bars.Height + 12.5 + (bars.Height - 12.5) * Math.Sin(a)));
                }
                Assert.True(Near(((Color)Application.Current.Resources["AverageBarGreenColor"]).ToSKColor(), At(180 + 90 * 0.71)));
                Assert.True(Near(((Color)Application.Current.Resources["AverageBarFillingGreenColor"]).ToSKColor(), At(180 + 180 * 0.71 + 90 * 0.29)));
            }, 120);
        }

        /// <summary>
        /// Logs in and shows the "Mes données" tab once its four cards are loaded.
        /// </summary>
        private static async Task<MyDataPageViewModel> OpenMyData()
        {
            var app = await AppSession.LogIn();
            var tabs = (TabbedPage)((NavigationPage)app.MainPage).RootPage;
            tabs.CurrentPage = tabs.Children[2];
            var myData = (MyDataPageViewModel)tabs.Children[2].BindingContext;
            await AppSession.Until(() => myData.Cards?.Count == 4 && !myData.IsBusy);
            return myData;
        }

        private static bool Near(SKColor expected, SKColor actual)
            => Math.Abs(expected.Alpha - actual.Alpha) + Math.Abs(expected.Red - actual.Red) + Math.Abs(expected.Green - actual.Green) + Math.Abs(expected.Blue - actual.Blue) < 8;

        /// <summary>
        /// Saves the last picture of <paramref name="canvas"/> as a PNG in the temp folder and decodes it back.
        /// </summary>
        private static SKBitmap Snapshot(SKCanvasView canvas, string name)
        {
            var path = Path.Combine(Path.GetTempPath(), "dorvenia-" + name);
            File.WriteAllBytes(path, canvas.SnapshotPng());
            return SKBitmap.Decode(path);
        }
    }
}
