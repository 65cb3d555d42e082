/*
 * Drives a signed-in session through screen commands to check the wish list, a show's
 * performances, booking and unbooking, the calculated schedule, added calendar items, syncing to
 * the phone calendar, cancelled shows at log on and the My Details form. Three static helpers
 * chain common steps: AddToWishList and Book open a show and back out afterwards so the next step
 * can pick from the main menu, and Schedule opens My Schedule with finished shows displayed. Each
 * test builds its own App and asserts on the screen text that Do and Pick return.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace ElteVex.Tests
{
    /// <summary>A signed-in user's wish list, performances, schedule and details.</summary>
    [Collection("app")]
    public class ScheduleTests
    {
        /// <summary>
        /// The fixture parameter is unused; taking it makes xUnit create the shared "app"
        /// collection fixture first.
        /// </summary>
        public ScheduleTests(AppFixture service)
        {
        }

        /// <summary>
        /// Ticks the wish list box and types the rating, then backs out twice and returns the
        /// screen left.
        /// </summary>
        static string AddToWishList(App app, string title, string rating)
        {
            app.OpenShow(title);
            app.Do("tap chkWishList", "type txtRating " + rating);
            return app.Do("back", "back");
        }

        /// <summary>Books the show's first performance in the stay from its Performances list.</summary>
        static void Book(App app, string title, string day)
        {
            app.OpenShow(title);
            app.Do("tap cmdCalendar");
            app.Pick("viewCal", day);
            Assert.Contains("dialog: Confirmed", app.Do("tap cmdConfirm"));
            app.Do("dialog OK", "back", "back", "back");
        }

        static string Schedule(App app)
        {
            app.Pick("tableMenu", "My Schedule");
            // Finished shows stay hidden until this row is picked, so earlier-dated bookings only
            // appear after it.
            return app.Pick("viewCal", "Display Finished Shows");
        }

        [Fact]
        public void WishListRatingAndLongShowPartAreStoredAndComeBack()
        {
            using (var app = App.SignedIn())
            {
                app.OpenShow("The Long Night");
                // Item 4 of lstWhichPart is the one shown as <Specified Part>, with a 60 minute
                // length starting at 18:00.
                app.Do("tap chkWishList", "type txtRating 80", "tap chkPartShow", "item lstWhichPart 4", "type txtLengthMins 60", "type txtStartingAt 18:00");
                // A non-number rating raises a toast, so 80 is typed again before going home, and
                // reopening the show from lstSearch must show every field kept.
                Assert.Contains("toast: Please enter a valid number.", app.Do("type txtRating abc"));
                app.Do("type txtRating 80", "menu home");

                string screen = app.Pick("lstSearch", "The Long Night");
                Assert.Contains("chkWishList: [x] On my Wishlist", screen);
                Assert.Contains("txtRating: \"80\"", screen);
                Assert.Contains("chkPartShow: [x]", screen);
                Assert.Contains("lstWhichPart: <Specified Part>", screen);
                Assert.Contains("txtLengthMins: \"60\"", screen);
                Assert.Contains("txtStartingAt: \"18:00\"", screen);
            }
        }

        [Fact]
        public void MyWishListListsItsShowsAndTheOnesNotScheduled()
        {
            using (var app = App.SignedIn())
            {
                AddToWishList(app, "Hamlet in Half an Hour", "90");
                AddToWishList(app, "Jazz on the Mile", "50");
                // Booking Hamlet keeps it on My Wishlist but takes it off Wishlist not on
                // Schedule, while the unbooked Jazz stays on both.
                Book(app, "Hamlet in Half an Hour", "Sat 08/08");

                string screen = app.Pick("tableMenu", "My Wishlist");
                Assert.StartsWith("[SearchViewController] Wishlist", screen);
                Assert.Contains("Hamlet in Half an Hour", screen);
                Assert.Contains("Jazz on the Mile", screen);

                screen = app.Do("back");
                screen = app.Pick("tableMenu", "Wishlist not on Schedule");
                Assert.Contains("Jazz on the Mile", screen);
                Assert.DoesNotContain("Hamlet", screen);
            }
        }

        [Fact]
        public void PerformancesFollowTheStayAndConfirmBooksThenUnbooks()
        {
            using (var app = new App())
            {
                app.OpenShow("Hamlet in Half an Hour");
                // Without sign-in all 25 performances are listed; the signed-in user's stay drops
                // Thu 06/08 and leaves 24.
                Assert.Contains("lblTotals: 25 performances", app.Do("tap cmdCalendar"));
            }
            using (var app = App.SignedIn())
            {
                app.OpenShow("Hamlet in Half an Hour");
                string screen = app.Do("tap cmdCalendar");
                Assert.Contains("lblTotals: 24 performances", screen);
                Assert.DoesNotContain("Thu 06/08", screen);

                app.Pick("viewCal", "Mon 10/08");
                // After leaving and reopening the list the row reads CONFIRMED with its £7.50
                // price; tapping Confirm again on a booked performance unbooks it back to
                // PERFORMANCE.
                app.Do("tap cmdConfirm", "dialog OK", "back", "tap cmdCalendar");
                Assert.Contains("Mon 10/08 13:00 to 13:30 (0:30) | CONFIRMED - £7.50 Hamlet in Half an Hour | CONFIRMED", app.Screen);

                screen = app.Pick("viewCal", "Mon 10/08");
                Assert.Contains("lblCurrentSituation: Confirmed Booked for Mon 10/08 13:00", screen);
                Assert.Contains("toast: This show is no longer booked.", app.Do("tap cmdConfirm"));
                Assert.Contains("Mon 10/08 13:00 to 13:30 (0:30) | £7.50 Hamlet in Half an Hour | PERFORMANCE", app.Do("back", "tap cmdCalendar"));
            }
        }

        [Fact]
        public void CalculateFillsTheScheduleFromTheWishListAndIgnoreTakesAPerformanceOut()
        {
            using (var app = App.SignedIn())
            {
                AddToWishList(app, "Hamlet in Half an Hour", "90");
                AddToWishList(app, "Jazz on the Mile", "50");
                string screen = app.Pick("tableMenu", "My Schedule");
                // Wish-listed shows are not on the schedule until btnRecalc runs.
                Assert.Contains("lblRecalc: Please Calculate", screen);
                Assert.Contains("No Shows Found", screen);

                screen = app.Do("tap btnRecalc");
                // After the calculation the Display Finished Shows row hides Hamlet until that row
                // is picked.
                Assert.Contains("Display Finished Shows |  | FINISHEDSHOWS", screen);
                Assert.DoesNotContain("Hamlet", screen);
                screen = app.Pick("viewCal", "Display Finished Shows");
                // Both shows are placed as PROVISIONAL; the £19.50 total is Hamlet's £7.50 plus
                // £12.00 for Jazz, and the Please Calculate label is gone.
                Assert.Contains("lblTotals: Shows: 2    Total: £19.50", screen);
                // The date header uses a three-letter day and a fixed run of spaces before Google
                // Maps Plan.
                Assert.Matches(@"\[1\] \w{3} \d\d/08       Google Maps Plan \|  \| DATEHEADER", screen);
                Assert.Contains("13:00-13:30 - Hamlet in Half an Hour | Old Lecture Rooms | PROVISIONAL", screen);
                Assert.Contains("18:00-19:00 - Jazz on the Mile | St Giles Studio | PROVISIONAL", screen);
                Assert.DoesNotContain("lblRecalc", screen);

                screen = app.Pick("viewCal", "Jazz on the Mile");
                Assert.Contains("cmdIgnore: [Ignore]", screen);
                // Ignore toggles: the row becomes IGNORED and the button reads Remove Ignored, and
                // a second tap restores PROVISIONAL.
                Assert.Contains("toast: Performance marked as Ignored.", app.Do("tap cmdIgnore"));
                Assert.Contains("Jazz on the Mile | St Giles Studio | IGNORED", app.Screen);

                Assert.Contains("cmdIgnore: [Remove Ignored]", app.Pick("viewCal", "Jazz on the Mile"));
                Assert.Contains("toast: Performance no longer marked as Ignored.", app.Do("tap cmdIgnore"));
                Assert.Contains("Jazz on the Mile | St Giles Studio | PROVISIONAL", app.Screen);
            }
        }

        [Fact]
        public void OverlappingBookingsAreMarkedOnTheSchedule()
        {
            using (var app = App.SignedIn())
            {
                Book(app, "The Long Night", "Sat 08/08");
                // The 16:30 to 17:35 booking falls inside the 16:00 to 22:00 one; it is the row
                // tagged OVERLAP and CONFIRMEDOVERLAP, and the label warns of overlaps.
                Book(app, "Robots Don't Cry", "Sat 08/08");
                string screen = Schedule(app);
                Assert.Contains("16:30-17:35 - OVERLAP - Robots Don't Cry | New Town Assembly | CONFIRMEDOVERLAP", screen);
                Assert.Contains("16:00-22:00 - The Long Night | Meadows Big Top | CONFIRMED", screen);
                Assert.Contains("lblRecalc: There are also shows that overlap", screen);
            }
        }

        [Fact]
        public void AnEarlyHoursPerformanceIsListedUnderThePreviousDay()
        {
            using (var app = App.SignedIn())
            {
                app.OpenShow("Midnight Ballet");
                string screen = app.Do("tap cmdCalendar");
                // The 00:15 performance is listed as Fri 07/08 with a star and an explanation
                // line; on the schedule it sits under a Fri 07/08 header without a star, as the
                // row right after it.
                Assert.Contains("[0] Fri 07/08* 00:15 to 01:15 (1:00)", screen);
                Assert.Contains("* takes place in the early hours of the next morning | e.g. ", screen);

                // Three backs leave the performances list and the show before Book opens it again.
                app.Do("back", "back", "back");
                Book(app, "Midnight Ballet", "Fri 07/08*");
                screen = Schedule(app);
                Assert.Contains("[1] Fri 07/08       Google Maps Plan", screen);
                Assert.Contains("[2] 00:15-01:15 - Midnight Ballet", screen);
            }
        }

        [Fact]
        public void ACalendarItemIsAddedEditedShownOnTheDayMapAndDeleted()
        {
            using (var app = App.SignedIn())
            {
                Book(app, "Hamlet in Half an Hour", "Mon 10/08");
                Schedule(app);
                app.Do("menu +", "type txtDate 10/08/2020", "type txtFrom 19:00", "type txtTo 20:30", "type txtPostcode EH1 1JW");
                // Saving without text only raises a toast.
                Assert.Contains("toast: Please enter the text for this item.", app.Do("tap cmdSave"));
                string screen = app.Do("type txtText Dinner with Sam", "tap cmdSave");
                Assert.Contains("19:00-20:30 - Dinner with Sam", screen);
                // Shows: 1 counts the booked show, not the calendar item.
                Assert.Contains("lblTotals: Shows: 1", screen);

                screen = app.Pick("viewCal", "Google Maps Plan");
                Assert.StartsWith("[MapViewController] Google Maps Plan", screen);
                // The day map numbers its markers in time order, 13:00 before 19:00.
                Assert.Contains("marker: 1. 13:00 Hamlet in Half an Hour", screen);
                Assert.Contains("marker: 2. 19:00 Dinner with Sam", screen);

                app.Do("back");
                screen = app.Pick("viewCal", "Dinner with Sam");
                Assert.StartsWith("[AddCalendarItemViewController] Edit Calendar Item", screen);
                Assert.Contains("txtText: \"Dinner with Sam\"", screen);
                // Editing reuses the form with the text filled in; the saved row moves to its new
                // times, and Delete returns to the Schedule without it.
                Assert.Contains("21:00-23:00 - Supper", app.Do("type txtText Supper", "type txtFrom 21:00", "type txtTo 23:00", "tap cmdSave"));

                app.Pick("viewCal", "Supper");
                screen = app.Do("tap cmdDelete");
                Assert.StartsWith("[CalendarViewController] Schedule", screen);
                Assert.DoesNotContain("Supper", screen);
            }
        }

        [Fact]
        public void SyncPutsTheScheduleInASyvaTecPhoneCalendarWithoutDuplicates()
        {
            using (var app = App.SignedIn())
            {
                Book(app, "Hamlet in Half an Hour", "Mon 10/08");
                Book(app, "Jazz on the Mile", "Mon 10/08");
                app.Pick("tableMenu", "My Schedule");
                // Row 0 of the schedule is the sync entry; after Yes the phone holds one calendar
                // named SyvaTec with one event for each of the two bookings.
                Assert.Contains("dialog: Sync To Calendar", app.Do("item viewCal 0"));
                Assert.Contains("toast: The Sync to Calendar has been completed successfully.", app.Do("dialog Yes"));
                string calendar = app.Phone.Do("calendar");
                Assert.Contains("calendars: 1", calendar);
                Assert.Contains("calendar_displayName=SyvaTec", calendar);
                Assert.Contains("events: 2", calendar);
                Assert.Contains("title=Hamlet in Half an Hour", calendar);
                Assert.Contains("eventLocation=St Giles Studio, EH1 1SR", calendar);

                // The user adds an event without a description in the phone's calendar app; a
                // second sync keeps it and leaves the unchanged events as they were.
                var own = new Android.Content.ContentValues();
                own.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.CalendarId, 1);
                own.Put(Android.Provider.CalendarContract.Events.InterfaceConsts.Title, "Dentist");
                new Android.Content.ContentResolver().Insert(Android.Provider.CalendarContract.Events.ContentUri, own);
                // The event lines come from the first sync's listing, so each must reappear
                // unchanged after the second sync, beside the added event, with still one
                // calendar.
                string[] events = calendar.Split('\n').Where(l => l.Contains("title=")).ToArray();
                Assert.Contains("toast: The Sync to Calendar has been completed successfully.", app.Do("item viewCal 0", "dialog Yes"));
                calendar = app.Phone.Do("calendar");
                Assert.Contains("calendars: 1", calendar);
                Assert.Contains("events: 3", calendar);
                Assert.Contains("title=Dentist", calendar);
                foreach (string e in events)
                    Assert.Contains(e, calendar);
            }
        }

        [Fact]
        public void LogOnListsCancelledShowsOnTheWishListAndRemoveAllClearsThem()
        {
            // A fresh email registers a new user whose wish list gets the cancelled show and one
            // running show.
            string email = App.NewEmail();
            using (var app = new App())
            {
                app.Register(email);
                app.Do("tap cmdSave");
                AddToWishList(app, "No Strings Attached", "70");
                AddToWishList(app, "Hamlet in Half an Hour", "60");
                app.Pick("tableMenu", "Log Out");

                // Logging on opens the Cancelled screen, listing only the cancelled wish-list
                // show.
                string screen = app.Logon(email, "secret1");
                Assert.StartsWith("[CalendarViewController] Cancelled", screen);
                Assert.Contains("No Strings Attached | On Wishlist | WISHLIST", screen);
                Assert.DoesNotContain("Hamlet", screen);

                // Remove All takes the cancelled show off the wish list and leaves the other one.
                screen = app.Do("tap btnRemoveAll");
                Assert.Contains("lblTotals: All Cancelled Shows have now been removed.", screen);
                screen = app.Do("back");
                Assert.Contains("Welcome", screen);
                screen = app.Pick("tableMenu", "My Wishlist");
                Assert.DoesNotContain("No Strings Attached", screen);
                Assert.Contains("Hamlet in Half an Hour", screen);

                app.Do("back");
                // The cancelled show can still be booked; the next log on lists the booking as
                // CANCELLED, and after Remove All My Schedule lacks the Display Finished Shows
                // row.
                Book(app, "No Strings Attached", "Mon 10/08");
                app.Pick("tableMenu", "Log Out");
                screen = app.Logon(email, "secret1");
                Assert.Contains("No Strings Attached | 10/08 to 12:00 | CANCELLED", screen);
                app.Do("tap btnRemoveAll", "back");
                Assert.DoesNotContain("FINISHEDSHOWS", app.Pick("tableMenu", "My Schedule"));
            }
        }

        [Fact]
        public void MyDetailsRefuseBadValuesAndSaveGoodOnes()
        {
            using (var app = App.SignedIn())
            {
                string screen = app.Pick("tableMenu", "My Details");
                Assert.Contains("txtFrom: \"07/08/2020\"", screen);
                // Each bad value is fixed before the next save, so each toast checks one rule:
                // whole-number gap, dd/mm/yyyy date, then To not before From; a good save returns
                // to the main activity.
                Assert.Contains("toast: Please enter the Min Gap as a whole number of minutes.", app.Do("type txtMinGap abc", "tap cmdSave"));
                Assert.Contains("toast: Please enter the Stay From date as dd/mm/yyyy.", app.Do("type txtMinGap 25", "type txtFrom 32/08/2020", "tap cmdSave"));
                Assert.Contains("toast: The Stay To date cannot be before the Stay From date.", app.Do("type txtFrom 20/08/2020", "type txtTo 10/08/2020", "tap cmdSave"));
                Assert.StartsWith("[MainActivity]", app.Do("type txtTo 25/08/2020", "tap cmdSave"));

                // Reopening My Details shows the saved values, and a new name appears in the
                // welcome text once saved.
                screen = app.Pick("tableMenu", "My Details");
                Assert.Contains("txtMinGap: \"25\"", screen);
                Assert.Contains("txtFrom: \"20/08/2020\"", screen);
                Assert.Contains("txtTo: \"25/08/2020\"", screen);
                Assert.Contains("Welcome Robin Roe", app.Do("type txtName Robin Roe", "tap cmdSave"));
            }
        }
    }
}
