using System;
using Curtain.Collections;
using Curtain.Helpers;
using Curtain.Systems.Serialization;
using Xunit;

namespace Curtain.Tests.Core
{
    /// <summary>DateTimeHelper week arithmetic (weeks start on Sunday, the default) and the Curtain.Collections types.</summary>
    public class DateAndCollectionTests
    {
        [Theory]
        [InlineData("WeekIndexOfYear", "2023-01-01", 1)]      // 1 January is a Sunday
        [InlineData("WeekIndexOfYear", "2023-01-07", 1)]
        [InlineData("WeekIndexOfYear", "2023-01-08", 2)]
        [InlineData("WeekIndexOfYear", "2024-01-13", 1)]      // first Sunday of 2024: 7 January
        [InlineData("WeekIndexOfYear", "2024-01-14", 2)]
        [InlineData("WeekIndexOfYear", "2024-01-03", -53)]    // still in 2023's week 53
        [InlineData("WeekIndexOfYearOne", "2023-01-07", 1)]
        [InlineData("WeekIndexOfYearOne", "2023-01-08", 2)]
        [InlineData("WeekIndexOfYearOne", "2022-01-01", 1)]   // a Saturday: week 1 is that day alone
        [InlineData("WeekIndexOfYearOne", "2022-01-02", 2)]
        [InlineData("WeekIndexOfYearOne", "2022-12-31", 53)]
        [InlineData("WeekIndexOfYearOne", "2023-12-31", -1)]  // belongs to 2024's first week
        [InlineData("WeekIndexOfMonth", "2023-01-07", 1)]
        [InlineData("WeekIndexOfMonth", "2023-02-11", 1)]
        [InlineData("WeekIndexOfMonth", "2023-01-31", 5)]
        [InlineData("WeekIndexOfMonth", "2023-02-04", -5)]
        [InlineData("WeekIndexOfMonthOne", "2023-01-28", 4)]
        [InlineData("WeekIndexOfMonthOne", "2023-01-29", -1)]
        [InlineData("WeekIndexOfMonthOne", "2023-02-04", 1)]
        public void WeekIndexes(string method, string date, int expected)
        {
            var d = DateTime.Parse(date);
            var actual = method == "WeekIndexOfYear" ? DateTimeHelper.WeekIndexOfYear(d)
                : method == "WeekIndexOfYearOne" ? DateTimeHelper.WeekIndexOfYearOne(d)
                : method == "WeekIndexOfMonth" ? DateTimeHelper.WeekIndexOfMonth(d)
                : DateTimeHelper.WeekIndexOfMonthOne(d);
            Assert.Equal(expected, actual);
        }

        [Fact]
        public void WeekCountsAndWeekdays()
        {
            Assert.Equal(53, DateTimeHelper.WeeksInYear(2023));
            Assert.Equal(52, DateTimeHelper.WeeksInYearOne(2023));
            Assert.Equal(53, DateTimeHelper.WeeksInYearOne(2022));
            Assert.Equal(5, DateTimeHelper.WeeksInMonth(2023, 1));
            Assert.Equal(4, DateTimeHelper.WeeksInMonthOne(2023, 1));
            Assert.Equal(4, DateTimeHelper.WeeksInMonthOne(2015, 2));
            Assert.Equal(5, DateTimeHelper.DayOfWeeksInMonth(2023, 1, DayOfWeek.Sunday));
            Assert.Equal(9, DateTimeHelper.DayOfWeeksInMonth(2023, 1, DayOfWeek.Monday, DayOfWeek.Saturday));
            Assert.Equal(2, DateTimeHelper.DayOfWeeksInDays(new DateTime(2023, 1, 3), new DateTime(2023, 1, 12), DayOfWeek.Thursday));
            Assert.Equal(-1, DateTimeHelper.DayOfWeeksInDays(DateTime.Today, 0));
            Assert.Equal(0, DateTimeHelper.DayOfWeeksInDays(new DateTime(2024, 1, 1), 1, DayOfWeek.Saturday)); // a Monday alone
            Assert.True(DateTimeHelper.InOneWeek(new DateTime(2023, 1, 1), new DateTime(2023, 1, 7)));
            Assert.False(DateTimeHelper.InOneWeek(new DateTime(2023, 1, 7), new DateTime(2023, 1, 8)));
            Assert.Equal(7, DateTimeHelper.DayIndexInWeek(new DateTime(2023, 1, 7)));
        }

        [Fact]
        public void KeyValuesAndAttributes()
        {
            var values = new KeyValues<string, int>();
            values["a"] = 1;
            values["a"] = 2;
            values[null] = 3;
            Assert.Single(values);
            Assert.Equal(2, values.GetValue("a"));
            Assert.Equal(0, values["missing"]);
            Assert.Equal("2", values.GetStringValue("a"));
            Assert.False(values.ContainsKey(null));
            Assert.Equal("{[{a:2}]}", values.ToString());

            var attributes = new Attributes { ["n"] = 5, ["s"] = "text" };
            Assert.Equal(5, attributes.GetValue<int>("n"));
            Assert.Null(attributes.GetValue<string>("n"));
            Assert.True(attributes.TryGetValue("s", out string s));
            Assert.Equal("text", s);
            Assert.False(attributes.TryGetValue("s", out int wrongType));
            Assert.Equal(0, wrongType);
            Assert.False(attributes.TryGetValue("none", out string _));

            attributes["null"] = null;
            Assert.Equal("{[{n:5},{s:text},{null:}]}", attributes.ToString());
        }

        [Fact]
        public void SectionKeyValuesAndSettings()
        {
            var settings = new Settings();
            settings["db", "port"] = 5432;
            settings["db", "host"] = "localhost";
            settings["app", "host"] = "a";
            Assert.Equal(2, settings.SectionCount);
            Assert.Equal(2, settings.GetKeyValueCount("db"));
            Assert.Equal(5432, settings.GetValue<int>("db", "port"));
            Assert.Equal("localhost", settings.GetStringValue("db", "host"));
            Assert.Null(settings["none", "host"]);
            Assert.Equal(new[] { "db", "app" }, settings.ContainsKey("host"));
            Assert.True(settings.ContainsKey("db", "port"));
            Assert.True(settings.TryGetValue("db", "host", out string host));
            Assert.Equal("localhost", host);
            Assert.False(settings.TryGetValue("none", "host", out object _));
            Assert.True(settings.Remove("db", "port"));
            Assert.False(settings.ContainsKey("db", "port"));
            Assert.True(settings.Remove("app"));
            Assert.False(settings.ContainsSection("app"));

            // KeyValues (and Attributes, Settings built on it) through the formatter and back
            Assert.Equal("localhost", BinaryFormatter.Deserialize<Settings>(BinaryFormatter.SerializeString(settings)).GetStringValue("db", "host"));
            Assert.Equal("text", BinaryFormatter.Deserialize<Attributes>(BinaryFormatter.SerializeString(new Attributes { ["s"] = "text" })).GetValue<string>("s"));
        }
    }
}
