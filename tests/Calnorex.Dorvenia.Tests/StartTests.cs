using System.Linq;
using Calnorex.Dorvenia.Model.DTOs.Down;
using Calnorex.Dorvenia.Services.Interfaces;
using Calnorex.Dorvenia.ViewModels;
using Calnorex.Dorvenia.Views.CommonPages;
using Newtonsoft.Json;
using Prism.Ioc;
using Xamarin.Essentials;
using Xunit;

namespace Calnorex.Dorvenia.Tests
{
    /// <summary>
    /// J1, and the data layer as the app's container joins it.
    /// </summary>
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public void AppOpensOnTheLoginPage()
        {
            AppSession.Run(async () =>
            {
                AppSession.Start();
                await AppSession.Until(() => AppSession.CurrentPage is AuthenticationPage);

                Assert.IsType<AuthenticationPageViewModel>(AppSession.CurrentPage.BindingContext);
                Assert.Contains("[page] /NavigationPage/AuthenticationPage", AppSession.Printed);
            });
        }

        private const string Contracts = @"{""truncate"": true, ""afficherSens"": true, ""liste"": [
            {""item"": {""id"": 1, ""libelleCommentaire"": ""ferme"", ""idSociete"": 101}, ""idCulture"": 1, ""idSociete"": 101, ""recolte"": 2026, ""qteContrat"": 300, ""libelle"": ""Contrat 1"", ""datePeremption"": ""2099-01-01T00:00:00""},
            {""item"": {""id"": 2, ""libelleCommentaire"": ""prix"", ""idSociete"": 101}, ""idCulture"": 3, ""idSociete"": 101, ""recolte"": 2026, ""qteContrat"": 120, ""libelle"": ""Contrat 2"", ""datePeremption"": ""2099-01-01T00:00:00""},
            {""item"": {""id"": 3, ""libelleCommentaire"": ""ancien"", ""idSociete"": 101}, ""idCulture"": 1, ""idSociete"": 101, ""recolte"": 2025, ""qteContrat"": 80, ""libelle"": ""Contrat 3"", ""datePeremption"": ""2099-01-01T00:00:00""},
            {""item"": {""id"": 4, ""libelleCommentaire"": ""échu"", ""idSociete"": 101}, ""idCulture"": 1, ""idSociete"": 101, ""recolte"": 2026, ""qteContrat"": 10, ""libelle"": ""Contrat 4"", ""datePeremption"": ""2020-01-01T00:00:00""}]}";

        [Fact]
        public void ServerContractsAreStoredAndReadBackForTheirYearWithTheirDetails()
        {
            AppSession.Run(async () =>
            {
                var database = AppSession.Start().Container.Resolve<IDatabaseService>();
                Preferences.Set("SelectedFarmId", 0L);
                Preferences.Set("SelectedCompanyIds", "101");

                Assert.True(await database.SetContracts(JsonConvert.DeserializeObject<ContractsDownDto>(Contracts)));
                var contracts = (await database.GetContracts(2026)).ToList();

                Assert.Equal(new[] { "Contrat 1", "Contrat 2" }, contracts.Select(x => x.Label).OrderBy(x => x));
                Assert.Equal("ferme", contracts.Single(x => x.Label == "Contrat 1").DetailComments);
                Assert.True(await database.GetContractsDisplayDirection());
            });
        }
    }
}
