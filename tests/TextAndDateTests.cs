/*
 * Checks SysUtil's and SystemFunction's value tests, string and number helpers, date formatting
 * and parsing, and the month-week calendar, using only literal inputs. The expected date strings
 * depend on culture, so the date test switches the thread to the invariant culture and restores it
 * in finally.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Threading;
using BranoRen;
using Xunit;

namespace BranoRen.Tests
{
    public class TextAndDateTests
    {
        [Fact]
        public void ValueChecksTellNumbersIntegersDatesAndBooleans()
        {
            // ObjEquals gives 1 for equal values and -1 for different values of the same type. It
            // gives 0 when either side is null or the types differ, as with the string "1" and the
            // int 1.
            Assert.Equal(1, SysUtil.ObjEquals("a", "a"));
            Assert.Equal(0, SysUtil.ObjEquals(null, "a"));
            Assert.Equal(0, SysUtil.ObjEquals("1", 1));
            Assert.Equal(-1, SysUtil.ObjEquals("a", "b"));
            // Surrounding spaces are allowed and exponent notation is not; IsInt also accepts a
            // sign followed by a space.
            Assert.True(SysUtil.IsNumeric(" -1.5 "));
            Assert.False(SysUtil.IsNumeric("1e5"));
            Assert.True(SysUtil.IsInt("+ 3"));
            Assert.False(SysUtil.IsInt("3.0"));
            Assert.True(SystemFunction.IsNumeric("-12.5"));
            // SystemFunction.IsNumeric rejects a trailing decimal point, and every Is method here
            // gives false for null.
            Assert.False(SystemFunction.IsNumeric("12."));
            Assert.False(SystemFunction.IsNumeric(null));
            Assert.True(SystemFunction.IsInteger("42"));
            Assert.False(SystemFunction.IsInteger("4.2"));
            Assert.False(SystemFunction.IsInteger(null));
            Assert.True(SystemFunction.IsDate("2026-12-10"));
            Assert.False(SystemFunction.IsDate("not a date"));
            Assert.False(SystemFunction.IsDate(null));
            Assert.True(SystemFunction.IsBoolean("True"));
            Assert.False(SystemFunction.IsBoolean("yes"));
            Assert.False(SystemFunction.IsBoolean(null));
        }

        [Fact]
        public void TextHelpersSplitCutConvertAndCompress()
        {
            // The default separator is a semicolon. Entries are trimmed and empty ones dropped,
            // "." is taken literally, and null input gives null.
            Assert.Equal(new[] { "a", "b" }, SystemFunction.SplitString(" a;b; "));
            Assert.Equal(new[] { "a", "b" }, SystemFunction.SplitString("a,b", ","));
            Assert.Equal(new[] { "a", "b" }, SystemFunction.SplitString("a.b", "."));
            Assert.Equal(new[] { "ab" }, SystemFunction.SplitString("ab"));
            Assert.Null(SystemFunction.SplitString(null));
            Assert.Equal("abc", SystemFunction.Left("abcdef", 3));
            Assert.Equal("ef", SystemFunction.Right("abcdef", 2));
            // Right returns the whole string when asked for more characters than it has, and Left
            // returns an empty string for null.
            Assert.Equal("ab", SystemFunction.Right("ab", 5));
            Assert.Equal("", SystemFunction.Left(null, 2));
            Assert.Equal(255, SystemFunction.HexToDecimal("FF"));
            Assert.Equal("FF", SystemFunction.DecimalToHex(255));
            // Each octet is a base-256 digit: 1 × 16777216 + 2 × 65536 + 3 × 256 + 4 = 16909060. A
            // host name gives 0.
            Assert.Equal(16909060L, SystemFunction.ConvertIP2Int("1.2.3.4"));
            Assert.Equal(0L, SystemFunction.ConvertIP2Int("localhost"));
            // Line breaks, whitespace between tags and HTML comments are removed, leaving the tags
            // and their text.
            Assert.Equal("<p><b>x</b></p>", SystemFunction.CompressString("<p>\r\n  <b>x</b>  <!-- note --></p>"));
            SortedList coll = new SortedList();
            coll.Add("b", 2);
            coll.Add("a", 1);
            // A SortedList yields its keys and values in key order, so "a" comes first even though
            // it was added second.
            Assert.Equal(new[] { "a", "b" }, SystemFunction.GetCollectionKeys(coll));
            Assert.Equal(new object[] { 1, 2 }, SystemFunction.GetCollectionValues(coll));
        }

        [Fact]
        public void GetWordsNamesSpreadsheetColumns()
        {
            Assert.Equal("A", SystemFunction.GetWords2(1));
            // Numbers map to names like spreadsheet columns: 26 one-letter names, then 26 × 26 =
            // 676 two-letter names. So 27 is AA and 26 + 676 + 1 = 703 is AAA.
            Assert.Equal("AA", SystemFunction.GetWords2(27));
            Assert.Equal("AAA", SystemFunction.GetWords2(703));
            Assert.Equal("B", SystemFunction.GetWords3(66));
            Assert.Throws<Exception>(() => SystemFunction.GetWords(65));
        }

        [Fact]
        public void DatesAreFormattedAndParsed()
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                DateTime d = new DateTime(2026, 3, 5, 9, 5, 0);
                // SqlDateFormat leaves month and day unpadded, FormatDate pads them, and
                // DateTimeFormat pads the date but not the hour or minute.
                Assert.Equal("2026-3-5", SystemFunction.SqlDateFormat(d));
                Assert.Equal("2026/03/05", SystemFunction.FormatDate(d));
                Assert.Equal("03/05/2026 9:5", SystemFunction.DateTimeFormat(d));
                Assert.Equal(new DateTime(2026, 12, 10), SystemFunction.GetDate("2026-12-10"));
                // Under the invariant culture, GetLocalDate reads the month before the day.
                Assert.Equal(new DateTime(2026, 12, 10), SystemFunction.GetLocalDate("12/10/2026"));
                Assert.Equal(new DateTime(1980, 1, 1), SystemFunction.InitDate());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        [Fact]
        public void WeeksOfAMonthStartOnSundayAndCountFromTheFirstFullWeek()
        {
            // Weeks run Sunday to Saturday. December's partial first week holds five December days
            // and is expected to count as week 1. May's partial first week holds only two May
            // days, so the 1st is week 0 and the Monday after May's first Sunday is week 1.
            Assert.Equal(1, SystemFunction.GetDateInMonthWeek(new DateTime(2026, 12, 1)));
            Assert.Equal(2, SystemFunction.GetDateInMonthWeek(new DateTime(2026, 12, 10)));
            Assert.Equal(5, SystemFunction.GetDateInMonthWeek(new DateTime(2026, 12, 31)));
            Assert.Equal(0, SystemFunction.GetDateInMonthWeek(new DateTime(2026, 5, 1)));
            Assert.Equal(1, SystemFunction.GetDateInMonthWeek(new DateTime(2026, 5, 4)));
            // December spans five weeks, from the Sunday before the 1st to the Saturday after the
            // 31st. May has four weeks, ending on the Saturday before its last day, since the week
            // that day starts is mostly June.
            var december = SystemFunction.GetMonthWeeks(new DateTime(2026, 12, 10));
            Assert.Equal(5, december.Count);
            Assert.Equal(new DateTime(2026, 11, 29), december[0].FromDate);
            Assert.Equal(new DateTime(2027, 1, 2), december[4].ToDate);
            var may = SystemFunction.GetMonthWeeks(new DateTime(2026, 5, 20));
            Assert.Equal(4, may.Count);
            Assert.Equal(new DateTime(2026, 5, 3), may[0].FromDate);
            Assert.Equal(new DateTime(2026, 5, 30), may[3].ToDate);
        }
    }
}
