/*
 * Checks the arrival section end to end. Turning on a student's location switch must make the
 * guardian's position show on the school gate's page. Tapping a row must load the gate's location
 * behind the map button, which then hands that location to the external maps plugin. After a
 * second click on the switch, the map button shows a hint instead. The test borrows sign-in, menu
 * and list helpers from FinanceiroTests and reads the gate's page straight from the API over HTTP.
 */
using System;
using System.Linq;
using System.Net.Http;
using Headless;
using JaldeRia.Views;
using Plugin.ExternalMaps;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace JaldeRia.Tests
{
    public class EstouChegandoTests : AppTest
    {
        [Fact]
        public void SwitchingOnSendsThePositionAndTheMapButtonLeadsToTheGate()
        {
            var page = FinanceiroTests.OpenFromBottomMenu<EstouChegando>(FinanceiroTests.SignedInAsMaria(), "gridTransito");
            Until(() => FinanceiroTests.RowTexts(Students(page)).Count == 2, "the two students");
            // A student's name is the last text in each row.
            Assert.Equal(new[] { "Ana Souza", "Pedro Souza" }, FinanceiroTests.RowTexts(Students(page)).Select(r => r.Last()));

            On(() => Click(GpsButton(page, 0)));
            // The button's image file changes to gpsativo once the switch is on.
            Until(() => GpsButton(page, 0).Image.File == "gpsativo", "the switch on");
            Until(() => Gate().Contains("Maria Souza a caminho para Ana Souza (HAB) em -23.55, -46.63"), "the position at the school");

            FinanceiroTests.TapRow(Students(page), 0);
            Until(() => On(() => page.FindByName<StackLayout>("stkMapa").IsVisible), "the map button");
            On(() => Click(page.FindByName<Button>("btnMapa")));
            var maps = (ExternalMapsImplementation)CrossExternalMaps.Current;
            Until(() => maps.LastRequest?.Name == "Portaria Principal - Rua das Acácias, 120", "the gate in the maps app");
            Assert.Equal((-23.5614, -46.6559), (maps.LastRequest.Latitude, maps.LastRequest.Longitude));

            // The map button used up the gate's location: it hides until a student's tap loads it again.
            Until(() => On(() => !page.FindByName<StackLayout>("stkMapa").IsVisible), "the map button hidden");
            FinanceiroTests.TapRow(Students(page), 0);
            Until(() => On(() => page.FindByName<StackLayout>("stkMapa").IsVisible), "the map button again");

            On(() => Click(GpsButton(page, 0)));
            On(() => Click(page.FindByName<Button>("btnMapa")));
            Until(() => PageAlerted("Para ver as rotas até a instituição de ensino ative o Estou Chegando, clicando sobre o botao do mapa!"), "the hint");
        }

        static ListView Students(EstouChegando page) =>
            On(() => page.FindByName<StackLayout>("stkAlunos").Children.OfType<ListView>().SingleOrDefault());

        /// <summary>
        /// The row's GPS button must be the only button in that cell, since Single throws
        /// otherwise.
        /// </summary>
        static Button GpsButton(EstouChegando page, int row) =>
            On(() => Descendants(((ITemplatedItemsView<Cell>)Students(page)).TemplatedItems[row]).OfType<Button>().Single());

        /// <summary>The school gate's page of guardians on their way.</summary>
        static string Gate()
        {
            // Takes the API base address from the JALDERIA_API environment variable and blocks on
            // Result, and each call creates and disposes its own client.
            using (var client = new HttpClient())
                return client.GetStringAsync(Environment.GetEnvironmentVariable("JALDERIA_API") + "/portaria").Result;
        }
    }
}
