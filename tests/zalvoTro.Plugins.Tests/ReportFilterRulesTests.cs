using Xunit;
using zalvoTro.Report.Models;
using ReportPage = zalvoTro.Report.Pages.Report;

namespace zalvoTro.Plugins.Tests;

/// <summary>The six filter operators of the report page's column filters.</summary>
public class ReportFilterRulesTests
{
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
        => Assert.Equal(match, ReportPage.IsMatchFilter(cell, new ColumnFilter { ColumnId = "1", Operator = op, Value = value }, "N"));

    [Fact]
    public void DatesCompareAsDatesInADateColumn()
        => Assert.True(ReportPage.IsMatchFilter("2026-02-15", new ColumnFilter { Operator = 5, Value = "2026-01-31" }, "D"));
}
