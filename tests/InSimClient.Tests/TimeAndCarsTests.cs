/*
 * Checks how Time parses, formats and compares, and that the car name table maps both ways,
 * including the texts returned for names it lacks.
 */
using Xunit;

namespace InSimClient.Tests
{
	public class TimeAndCarsTests
	{
		[Fact]
		public void TimeParsesSerializesAndCompares()
		{
			Time t = new Time("1.05.07");
			Assert.Equal("1.05.07", t.Serialize());
			Assert.Equal("1:05.07", t.Get());
			// 1.05.07 is 1 minute, 5 seconds and 7 hundredths: 6000 + 500 + 7 = 6507. Time(0, 65,
			// 7) gives the same total.
			Assert.Equal(6507, t.TotalHundreths);
			Assert.True(t.EqualThan(new Time(0, 65, 7)));
			Assert.True(t.HigherThan(new Time(1, 5, 6)));
			Assert.False(t.HigherThan(t));
			Assert.True(t.LowerThan(new Time(1, 6, 0)));
			Assert.False(t.LowerThan(t));
		}

		[Fact]
		public void CarNamesMapBothWays()
		{
			Assert.Equal("XFG", Cars.GetShortName("XF GTI"));
			Assert.Equal("FO8", Cars.GetShortName(Cars.GetLongName("FO8")));
			Assert.Equal("BMW SAUBER", Cars.GetLongName("BF1"));
			Assert.Equal("Unknown short car name", Cars.GetShortName("XFG"));
			Assert.Equal("Unknown long car name", Cars.GetLongName("XF GTI"));
		}
	}
}
