/*
 * Runs private members of the report page through reflection and checks their results: the filter
 * match for each operator code, the parsing of amounts for totals, and the turning of week values
 * into dates. Each call gets a new page, so no state passes from one case to the next.
 */
using System.Globalization;
using System.Reflection;
using Xunit;
using zalvoTro.Report.Models;
using ReportPage = zalvoTro.Report.Pages.Report;

namespace zalvoTro.Plugins.Tests;

/// <summary>The report page's rules from its WebSocket/REST fragment: the six filter operators of the column filters,
/// amounts summed into totals, and the week dates (yyMM-N) of filter values.</summary>
public class ReportFilterRulesTests
{
    /// <summary>
    /// Looks the method up by name among non-public instance methods; a wrong name makes GetMethod
    /// return null and the Invoke call throw.
    /// </summary>
    private static object? Call(string method, params object[] args)
        => typeof(ReportPage).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(new ReportPage(), args);

    private static bool Matches(string cell, int op, string value, string format)
        => (bool)Call("IsMatchFilter", cell, new ColumnFilter { ColumnId = "1", Operator = op, Value = value }, new ColumnOption { Format = format })!;

    /// <summary>
    /// The cases pin down the operator codes: 1 is contains and 4 is starts with, both ignoring
    /// case; 2 is equals and 3 is differs; 5 and 6 are greater and less than by numeric value, as
    /// "9" &lt; "10" and 12500 not &gt; 120000 show, which a text comparison would get wrong.
    /// </summary>
    [Theory]
    [InlineData("Sales January", 1, "JANUARY", true)]
    [InlineData("Sales January", 1, "March", false)]
    [InlineData("3010", 2, "3010", true)]
    [InlineData("3010", 2, "301", false)]
    [InlineData("3010", 3, "3010", false)]
    [InlineData("3010", 3, "4010", true)]
    [InlineData("Sales January", 4, "sales", true)]
    [InlineData("Sales January", 4, "January", false)]
    [InlineData("-8000.00", 5, "-9000", true)]
    [InlineData("12500.00", 5, "120000", false)]
    [InlineData("-8000.00", 6, "100", true)]
    [InlineData("9", 6, "10", true)]
    [InlineData("12500.00", 6, "-8000", false)]
    public void EachOperatorComparesTheCellWithTheValue(string cell, int op, string value, bool match)
        => Assert.Equal(match, Matches(cell, op, value, "N"));

    [Fact]
    public void DatesCompareAsDatesInADateColumn()
        => Assert.True(Matches("260215", 5, "260131", "D"));

    /// <summary>
    /// The expected amounts are doubles because attributes can't hold decimals; a comma separator
    /// is dropped and empty or unreadable text gives 0.
    /// </summary>
    [Theory]
    [InlineData("-8000.00", -8000.00)]
    [InlineData("-62,000.50", -62000.50)]
    [InlineData("120000.00", 120000.00)]
    [InlineData("", 0)]
    [InlineData("n/a", 0)]
    public void AmountsKeepTheirSignInTotals(string cell, double amount)
        => Assert.Equal((decimal)amount, (decimal)Call("GetDecimal", cell)!);

    /// <summary>
    /// Week 1 is the Monday-to-Sunday week holding the month's first day: 1 January 2026 is a
    /// Thursday, so 2601-1 is 29 December 2025, and March 2026 starts on a Sunday, so 2603-2 is 2
    /// March.
    /// </summary>
    [Theory]
    [InlineData("2603-2", "2026-03-02")]
    [InlineData("2605-3", "2026-05-11")]
    [InlineData("2601-1", "2025-12-29")]
    [InlineData("20260315", "2026-03-15")]
    public void AWeekOfAMonthIsItsMonday(string value, string monday)
    {
        Assert.Equal(monday, Call("ConvertFilterValue", value));
        Assert.Equal(DateTime.ParseExact(monday, "yyyy-MM-dd", CultureInfo.InvariantCulture), Call("GetDateTimeValue", value));
    }
}
