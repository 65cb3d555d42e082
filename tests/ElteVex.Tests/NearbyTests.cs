/*
 * Drives the app through scripted screen commands to check the location features: the Nearby Shows
 * list, the Fringe Trail search from a place at a given date and time, and recommendations. Each
 * test builds its own App, sends taps, typing and menu picks through Do and Pick, and asserts on
 * the screen text they return. In that text each list row ends with its row type after a bar. The
 * class is in the xUnit "app" collection, so it shares that collection's fixture and does not run
 * in parallel with the other classes in it.
 */
using System;
using System.Linq;
using Xunit;

namespace ElteVex.Tests
{
    /// <summary>Nearby shows, the Fringe Trail and recommendations.</summary>
    [Collection("app")]
    public class NearbyTests
    {
        /// <summary>
        /// The fixture parameter is unused; taking it makes xUnit create the shared "app"
        /// collection fixture before these tests run.
        /// </summary>
        public NearbyTests(AppFixture service)
        {
        }

        [Fact]
        public void NearbyShowsAskForTheLocationAndAreOnlyAvailableDuringTheFringe()
        {
            using (var app = new App())
            {
                // The location set here comes back at the end as the map marker 55.9487,-3.187.
                app.Do("location 55.9487 -3.187");
                Assert.Contains("dialog: Permissions", app.Pick("tableMenu", "Nearby Shows"));
                string screen = app.Do("dialog Yes");
                Assert.StartsWith("[CalendarViewController] Nearby Shows", screen);
                Assert.Contains("menu: home, Dist+ (9997), Time+ (9998)", screen);
                // Here the list holds just this INFO row, and widening distance and time below
                // still leaves that single row.
                Assert.Contains("[0] Nearby Shows not available | This option is only available during the Fringe. | INFO", screen);

                screen = app.Do("menu Dist+", "menu Time+");
                Assert.Contains("viewCal: 1 rows", screen);

                app.Do("back");
                Assert.Contains("marker: ", app.Pick("tableMenu", "Map"));
                Assert.Contains("55.9487,-3.187", app.Screen);
            }
        }

        [Fact]
        public void WithoutALocationTheNearbyListTakesAVenueNumberOrPostcode()
        {
            using (var app = App.SignedIn())
            {
                app.Pick("tableMenu", "Fringe Trail");
                // No txtPlace is typed, so the trail offers a NOLOCATION row, and tapping that row
                // asks for a venue number or postcode.
                string screen = app.Do("type txtDate 12/08/2020", "type txtTime 16:50", "tap cmdStart");
                Assert.Contains("[0] Cannot Detect Location | Click to enter Venue Number or Postcode | NOLOCATION", screen);
                Assert.Contains("dialog: Enter Location", app.Do("item viewCal 0"));
                // The postcode typed in lower case comes back upper case in the venue header, 0
                // minutes away.
                screen = app.Do("type dialog eh1 1jw", "dialog OK");
                Assert.Contains("[0] EH1 1JW - The Vaults Theatre | 0 mins away | VENUEHEADER", screen);
                Assert.Contains("Ghost Tours of the Old Town", screen);
            }
        }

        [Fact]
        public void FringeTrailListsShowsNearbyAndCarriesOnAfterAConfirmedOne()
        {
            using (var app = App.SignedIn())
            {
                app.Pick("tableMenu", "Fringe Trail");
                // An unknown postcode only raises a toast; venue number 25 then starts the search
                // from the same venue header as the postcode EH1 1JW.
                Assert.Contains("toast: Unknown place", app.Do("type txtDate 12/08/2020", "type txtTime 16:50", "type txtPlace ZZ9 9ZZ", "tap cmdStart"));
                string screen = app.Do("type txtPlace 25", "tap cmdStart");
                Assert.StartsWith("[CalendarViewController] Nearby Shows", screen);
                Assert.Contains("lblTotals: Shows near selected location after 12/08/2020 16:50\\n1 shows in next 20 mins within 5 mins walk", screen);
                Assert.Contains("[0] EH1 1JW - The Vaults Theatre | 0 mins away | VENUEHEADER", screen);
                // From 16:50 a 20 minute window reaches 17:10, so the 17:00 show is listed as in
                // 10 mins.
                Assert.Contains("Ghost Tours of the Old Town |      17:00 (in 10 mins) to 18:00 (60 minutes long) | NEARBY", screen);

                screen = app.Do("menu Time+");
                Assert.Contains("shows in next 40 mins within 5 mins walk", screen);
                screen = app.Pick("viewCal", "VENUEHEADER");
                Assert.StartsWith("[VenueViewController] Venue", screen);
                Assert.Contains("lblVenueName: The Vaults Theatre", screen);
                app.Do("back");

                app.Pick("viewCal", "Ghost Tours");
                // Confirming the 17:00 to 18:00 show and choosing Nearby After restarts at 18:15,
                // fifteen minutes after its end, so the 18:30 show is in 15 mins and the booked
                // show is gone.
                app.Do("tap cmdConfirm");
                screen = app.Do("dialog Nearby After");
                Assert.StartsWith("[CalendarViewController] Nearby Shows", screen);
                Assert.Contains("after 12/08/2020 18:15", screen);
                Assert.Contains("Whisky and Wit |      18:30 (in 15 mins)", screen);
                Assert.DoesNotContain("Ghost Tours", screen);
            }
        }

        [Fact]
        public void RecommendationsListScoredShowsShowMoreAndAddThemAllToTheWishList()
        {
            using (var app = App.SignedIn())
            {
                app.Pick("tableMenu", "Recommendations!");
                string screen = app.Do("type txtKeywords comedy", "tap cmdRecommendations");
                Assert.StartsWith("[CalendarViewController] List Recommendations", screen);
                Assert.Contains("Improv Against Humanity", screen);
                Assert.Contains("| RECOMMENDATION", screen);
                Assert.DoesNotContain("Bagpipes", screen);
                Assert.Contains("Show More Recommendations. |  | MORERECOMMENDATIONS", screen);
                // The screen after Show More must carry this same number of RECOMMENDATION rows,
                // and the wish list later that many SEARCH rows.
                int shown = screen.Split('\n').Count(l => l.EndsWith("| RECOMMENDATION"));

                Assert.Equal(shown, app.Pick("viewCal", "Show More").Split('\n').Count(l => l.EndsWith("| RECOMMENDATION")));
                Assert.Contains("dialog: Confirmed", app.Pick("viewCal", "Add All Recommendations"));
                Assert.Contains("toast: All Recommendations added to Wishlist successfully", app.Do("dialog Yes"));
                Assert.DoesNotContain("Improv Against Humanity", app.Screen);

                // Two backs reach the main menu so My Wishlist can be picked there.
                screen = app.Do("back", "back");
                screen = app.Pick("tableMenu", "My Wishlist");
                Assert.Contains("Improv Against Humanity", screen);
                Assert.Equal(shown, screen.Split('\n').Count(l => l.EndsWith("| SEARCH")));
            }
        }
    }
}
