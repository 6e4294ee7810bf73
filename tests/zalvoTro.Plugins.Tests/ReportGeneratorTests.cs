using System.Text;
using AlriTec;
using Xunit;

namespace zalvoTro.Plugins.Tests;

/// <summary>The report packets of AlriTec.ReportGenerator against the ERP stand-in.</summary>
[Collection(nameof(HostCollection))]
public class ReportGeneratorTests(HostFixture host)
{
    private ReportGenerator Generator() => new(new GarpSocket(host.CreateClient(), Guid.NewGuid().ToString("N"), "001"));

    [Fact]
    public async Task DefinitionIsWrittenReadBackAndDeleted()
    {
        var generator = Generator();
        var original = await generator.readTheReportDefinitionAsync('D', "RA01KTL", "", [], 'E');
        var changed = (byte[])original.Clone();
        Encoding.ASCII.GetBytes("Changed title").CopyTo(changed, 7);

        var temp = await generator.tempfileTheReportExecutionAsync();
        Assert.False(string.IsNullOrWhiteSpace(temp));
        Assert.True(await generator.memorizeTheReportDefinitionAsync('D', temp, changed, 'E'));
        Assert.True(await generator.writeTheReportDefinitionAsync('F', "RA01KTL", temp, 'E'));
        // memorize ends the data with a NUL
        Assert.Equal(changed[..^1], (await generator.readTheReportDefinitionAsync('D', "RA01KTL", "", [], 'E'))[..^1]);

        Assert.True(await generator.deleteTheReportDefinitionAsync(' ', "RA01KTL", temp));
        Assert.Equal(original, await generator.readTheReportDefinitionAsync('D', "RA01KTL", "", [], 'E'));
    }

    [Fact]
    public async Task ReportRunAsksItsDialogAndReturnsTheRowsOfTheAnswer()
    {
        var generator = Generator();
        var questions = await generator.GetReportDialogAsync("RA01KTL");
        Assert.Equal(["ACCOUNT_FROM", "ACCOUNT_TO"], questions.Select(q => q.Key.Trim()));

        var rows = await generator.RawReportAsync("RA01KTL", new() { ["ACCOUNT_FROM"] = "3000", ["ACCOUNT_TO"] = "4999" }, [1, 2], 1);

        Assert.Equal(["3010", "4010"], rows.Select(r => r.Single(c => c.Key == 1).Value.Trim()));
        Assert.Equal("Sales of goods", rows[0].Single(c => c.Key == 2).Value.Trim());
    }
}
