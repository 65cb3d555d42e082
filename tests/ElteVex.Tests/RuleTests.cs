/*
 * Checks helper rules directly, without driving screens: walking minutes between two coordinates
 * on a CalendarViewController, and, on one shared Common, the early-hours date display, disabling
 * of schedule items, and cutting HTML and long text.
 */
using System;
using ElteVex.FringeSVC;
using Xunit;

namespace ElteVex.Tests
{
    /// <summary>The rules the schedule and nearby screens rest on.</summary>
    public class RuleTests
    {
        readonly Common common = new Common();

        [Fact]
        public void WalkingTimeScalesEachAxisByItsFactorAndIsZeroWithoutASpeedOrPlace()
        {
            // Precision 1 compares to one decimal place, so 1.08 / 0.05 = 21.6 must match.
            var screen = new CalendarViewController();
            // 0.01 degrees north and 0.01 degrees west at 3 per hour: (0.6918 + 0.3882) / 0.05 minutes.
            Assert.Equal(21.6, screen.CalculateEdinburghTimeToWalkMins(55.94, -3.18, 55.95, -3.19, 3), 1);
            // A speed of 0, or -999 start coordinates, must give 0 minutes.
            Assert.Equal(0, screen.CalculateEdinburghTimeToWalkMins(55.94, -3.18, 55.95, -3.19, 0));
            Assert.Equal(0, screen.CalculateEdinburghTimeToWalkMins(-999, -999, 55.95, -3.19, 3));
        }

        [Fact]
        public void DaysEndAtSixInTheMorning()
        {
            string note = "", example = "";
            Assert.Equal("10/08", common.GetDDMMDisplayDate(new DateTime(2020, 8, 10, 6, 0, 0), ref note, ref example));
            Assert.Equal("", note);
            // At 05:59 the date shows as the previous day with a star, a note and an example
            // naming 10/08; at 06:00 the note stays empty.
            Assert.Equal("09/08*", common.GetDDMMDisplayDate(new DateTime(2020, 8, 10, 5, 59, 0), ref note, ref example));
            Assert.NotEqual("", note);
            Assert.Contains("10/08", example);
        }

        [Fact]
        public void ScheduleItemsOfCancelledShowsOrDeletedPerformancesAreDisabled()
        {
            // Either status spelling, or a deleted performance, disables an item; an empty status
            // alone does not.
            Assert.True(common.ShouldDisableResult(new CalcScheduleItem { show_status = "Cancelled" }));
            Assert.True(common.ShouldDisableResult(new CalcScheduleItem { show_status = "DELETED" }));
            Assert.True(common.ShouldDisableResult(new CalcScheduleItem { show_status = "", is_performance_deleted = true }));
            Assert.False(common.ShouldDisableResult(new CalcScheduleItem { show_status = "" }));
        }

        [Fact]
        public void DescriptionsLoseTheirTagsAndRecommendationsAreCut()
        {
            // Entities are decoded and tags dropped; paragraph breaks and <br/> become newlines.
            Assert.Equal("Tom & Jerry live", common.RemoveHTMLTags("<p>Tom &amp; <b>Jerry</b> live</p>"));
            Assert.Equal("Boxes.\nBring one.\nOr two.", common.RemoveHTMLTags("<p>Boxes.</p><p>Bring one.<br/>Or two.</p>"));
            // Longer text keeps 3 characters plus an ellipsis; text at the limit is unchanged.
            Assert.Equal("abc...", common.RestrictToChars("abcdef", 3));
            Assert.Equal("abc", common.RestrictToChars("abc", 3));
        }
    }
}
