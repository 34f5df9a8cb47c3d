/*
 * Checks which date ranges enable the OK button of the date range selector, and which of its two
 * error flags each bad range sets. Each case is given as day offsets from a fixed base day, with
 * the allowed window running from offset 1 to offset 10.
 */
using Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels;
using Xunit;

namespace EcoConnect.Tests.CommonControls
{
    public class DateRangeSelectorViewModelTests
    {
        [Theory]
        [InlineData(2, 5, true, false, false)]   // inside the limits, in order
        [InlineData(1, 10, true, false, false)]  // the limits themselves pass
        [InlineData(5, 2, false, false, true)]   // start after end
        [InlineData(0, 5, false, true, false)]   // start before MinDate
        [InlineData(2, 11, false, true, false)]  // end after MaxDate
        [InlineData(null, 5, false, true, false)] // missing start
        public void OkIsEnabledOnlyForAValidRange(int? startDay, int endDay, bool ok, bool rangeError, bool orderError)
        {
            var day = new DateTime(2024, 1, 1);
            // For example, start 0 and end 5 puts the start a day before MinDate, so RangeError is
            // set and OK stays off. Start 5 and end 2 lies inside the limits but in reverse, so
            // only OrderError is set.
            var vm = new DateRangeSelectorViewModel
            {
                MinDate = day.AddDays(1),
                MaxDate = day.AddDays(10),
                StartDate = startDay.HasValue ? day.AddDays(startDay.Value) : null,
                EndDate = day.AddDays(endDay)
            };

            Assert.Equal(ok, vm.EnableOkButton);
            Assert.Equal(rangeError, vm.RangeError);
            Assert.Equal(orderError, vm.OrderError);
        }
    }
}
