/*
 * These tests check the catalogue screens on the console phone against the data the service
 * replacement returns: search, browse, a random show, show details, venue, stats, about, help and
 * map. Each test starts a fresh App and matches lines of the printed screen. List rows print as
 * "[n] text | detail | kind". The search test also stops the shared service to see how the app
 * reports a failed call. It restarts the service in a finally block so that later tests in the
 * collection still have one.
 */
using System.Linq;
using Xunit;

namespace ElteVex.Tests
{
    /// <summary>Finding shows and the screens about them.</summary>
    [Collection("app")]
    public class CatalogueTests
    {
        /// <summary>
        /// Only the search test uses the fixture, to stop the service and start it again.
        /// </summary>
        readonly AppFixture service;

        public CatalogueTests(AppFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void SearchListsMatchingShowsFromSubmitAndEnterAndSaysWhenNoneMatch()
        {
            using (var app = new App())
            {
                // The submit command sends the search at once, and the results open in
                // SearchViewController under the title Search.
                string screen = app.Do("submit barSearch hamlet");
                Assert.StartsWith("[SearchViewController] Search", screen);
                Assert.Contains("Hamlet in Half an Hour | Old Lecture Rooms | SEARCH", screen);
                Assert.DoesNotContain("Bagpipes", screen);

                // Typing and then pressing enter is a second way to start a search. A search with
                // no match gives one INFO row with an empty middle field.
                screen = app.Do("back", "type barSearch zzqx", "enter barSearch");
                Assert.StartsWith("[SearchViewController]", screen);
                Assert.Contains("No Shows Found |  | INFO", screen);

                // Dispose kills the service process, so the next search cannot connect.
                service.Dispose();
                try
                {
                    screen = app.Do("back", "submit barSearch hamlet");
                    Assert.StartsWith("[SearchViewController]", screen);
                    Assert.Contains("dialog: Error", screen);
                    // The error dialog must be shown and progressBar1 must be gone, so the app has
                    // cleared its busy indicator after the failed call.
                    Assert.DoesNotContain("progressBar1", screen);
                }
                finally
                {
                    // This runs in finally so that a failed assertion still leaves a service
                    // running for the rest of the collection. StartService waits up to 30 seconds
                    // for the "listening" line.
                    service.StartService();
                }
            }
        }

        [Fact]
        public void BrowseListsTheShowsOfALetterAndOfAGenre()
        {
            using (var app = new App())
            {
                string screen = app.Pick("tableMenu", "Browse");
                Assert.Contains("[0] A |  | BROWSE", screen);
                Assert.Contains("Dance |  | BROWSE", screen);

                // Index 7 counts from the "[0] A" row. The assertions expect that row to list
                // Hamlet in Half an Hour but not Ghost Tours.
                screen = app.Do("item lstBrowse 7");
                Assert.StartsWith("[SearchViewController] Browse", screen);
                Assert.Contains("Hamlet in Half an Hour", screen);
                Assert.DoesNotContain("Ghost Tours", screen);

                screen = app.Do("back");
                screen = app.Pick("lstBrowse", "Dance");
                Assert.Contains("Dancing on the Ceiling", screen);
                Assert.Contains("Midnight Ballet", screen);
                Assert.Contains("Tap Dogs of Leith", screen);
                // Counting the SEARCH rows proves the Dance genre lists exactly these three shows,
                // which agrees with "Dance | 3 shows" in the stats test.
                Assert.Equal(3, screen.Split('\n').Count(l => l.EndsWith("| SEARCH")));
            }
        }

        [Fact]
        public void RandomShowOpensSomeShowsDetails()
        {
            using (var app = new App())
            {
                string screen = app.Pick("tableMenu", "Random Show");
                Assert.StartsWith("[ShowViewController] Show Details", screen);
                // The show is chosen at random, so the test only checks that its name starts with
                // a word character.
                Assert.Matches("txtName: \\w", screen);
                Assert.Contains("lblPerformanceSummary: ", screen);
            }
        }

        [Fact]
        public void ShowDetailsGiveTheShowWithoutHtmlAndOpenItsWebSite()
        {
            using (var app = new App())
            {
                // OpenShow submits the title as a search and taps the first result row that holds
                // it.
                string screen = app.OpenShow("Absolutely Nobody's Business");
                Assert.Contains("txtName: Absolutely Nobody's Business", screen);
                Assert.Contains("lblGenre: Comedy", screen);
                // The description must appear as plain text straight after the label, with no
                // markup in front of it.
                Assert.Contains("lblDescription: A stand-up hour about privacy, neighbours", screen);
                Assert.Contains("lblVenue: 25 - Cellar, The Vaults Theatre, 3 Cowgate, EH1 1JW", screen);
                Assert.Contains("lblPerformanceSummary: 25 performances, Thu 06/08 to Sun 30/08, at 20:00", screen);
                Assert.Contains("imgImage: image 1x1", screen);
                // A show opened by an App that never signed in shows no wish-list checkbox.
                Assert.DoesNotContain("chkWishList", screen);

                // Tapping the website label opens the Help screen titled Web-Site on the show's
                // address.
                screen = app.Do("tap lblWebsite");
                Assert.StartsWith("[Help] Web-Site", screen);
                Assert.Contains("webHelp: url https://www.tinroofcomedy.example", screen);
            }
        }

        [Fact]
        public void HelpOpensItsPageUnderItsTitle()
        {
            using (var app = new App())
            {
                string screen = app.Pick("tableMenu", "Fringe FAQ");
                Assert.StartsWith("[Help] Fringe FAQ", screen);
                Assert.Contains("webHelp: url https://www.festivalguide.example/FringeFAQ.aspx", screen);
            }
        }

        [Fact]
        public void VenueShowsTheShowsVenue()
        {
            using (var app = new App())
            {
                app.OpenShow("Dancing on the Ceiling");
                string screen = app.Do("tap cmdVenue");
                Assert.StartsWith("[VenueViewController] Venue", screen);
                foreach (string text in new[] { "60", "New Town Assembly", "Ballroom", "40 George Street", "EH2 2LR" })
                    Assert.Contains(text, screen);
                // The pattern allows any text between the label and Y, so it only needs a Y
                // somewhere later on the same line.
                Assert.Matches("lblWheelchair: .*Y", screen);
                Assert.Matches("lblAirConditioned: .*Y", screen);
            }
        }

        [Fact]
        public void FringeStatsCountTheCatalogue()
        {
            using (var app = new App())
            {
                string screen = app.Pick("tableMenu", "Fringe Stats");
                Assert.StartsWith("[StatsViewController] Fringe Stats", screen);
                // These totals follow from the service's catalogue, so any change to its shows,
                // performances or venues changes them.
                Assert.Contains("Shows | 24", screen);
                Assert.Contains("Performances | 568", screen);
                Assert.Contains("Venues | 8", screen);
                Assert.Contains("Dance | 3 shows", screen);
            }
        }

        [Fact]
        public void AboutGivesTheNameAndVersion()
        {
            using (var app = new App())
            {
                string screen = app.Pick("tableMenu", "About");
                Assert.Contains("lblAppName: SyvaTec", screen);
                // Only "1.0" is looked for, anywhere on the screen.
                Assert.Contains("1.0", screen);
            }
        }

        [Fact]
        public void MapMarksEdinburghOrThePhoneThenAShowsVenue()
        {
            using (var app = new App())
            {
                string screen = app.Pick("tableMenu", "Map");
                Assert.StartsWith("[MapViewController] Map", screen);
                Assert.Contains("55.9533,-3.1883", screen);

                app.Do("back");
                app.OpenShow("Dancing on the Ceiling");
                screen = app.Do("tap cmdViewMap");
                // A marker line holds the venue name, the show title and then the latitude and
                // longitude.
                Assert.Contains("marker: New Town Assembly | Dancing on the Ceiling | 55.9535,-3.199", screen);
            }
        }
    }
}
