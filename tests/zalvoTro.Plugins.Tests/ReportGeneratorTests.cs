using System.Text;
using System.Text.Json;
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
        // The clone keeps original untouched for the final comparison; in the copy, 13 bytes from
        // index 7 are overwritten.
        var changed = (byte[])original.Clone();
        Encoding.ASCII.GetBytes("Changed title").CopyTo(changed, 7);

        var temp = await generator.tempfileTheReportExecutionAsync();
        Assert.False(string.IsNullOrWhiteSpace(temp));
        Assert.True(await generator.memorizeTheReportDefinitionAsync('D', temp, changed, 'E'));
        // The order matters: the temp name comes first, the changed bytes are stored under it, and
        // only then are they written to RA01KTL.
        Assert.True(await generator.writeTheReportDefinitionAsync('F', "RA01KTL", temp, 'E'));
        // memorize ends the data with a NUL
        Assert.Equal(changed[..^1], (await generator.readTheReportDefinitionAsync('D', "RA01KTL", "", [], 'E'))[..^1]);

        Assert.True(await generator.deleteTheReportDefinitionAsync(' ', "RA01KTL", temp));
        // Deleting with the same temp name must leave the definition reading back exactly as it
        // did before the test.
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

    [Fact]
    public async Task FolderListingHoldsOnlyTheFoldersOfItsHeaderRows()
    {
        // The plain and the buffered listing must agree on the folder names for the same prefix.
        Assert.Equal(["Account list", "Postings"], (await Generator().GetReportGroupsAsync("RA=01")).Select(g => g.Name));
        Assert.Equal(["Account list", "Postings"], (await Generator().GetReportGroupsBufferAsync("RA=01", 5)).Select(g => g.Name));
    }

    [Fact]
    public async Task ReportsOfAFolderAreListedWithoutFieldMappings()
    {
        var nodes = await Generator().GetNodesAsync("RA01", null, null);

        Assert.Equal(["01-KTL", "01-TRA"], nodes.Select(n => n.ReportId));
    }

    [Fact]
    public async Task LayoutPreviewShowsCellTextWithQuotesAndAngleBracketsAsText()
    {
        // a cell of the layout's part P whose caption holds quotes and angle brackets
        await WriteCatalogueRowAsync("RZ99QUOA01", (2, "       30  1  1   "), (4, "0 P         "), (22, "Net \"sales\" <EUR>".PadRight(30) + "T0 TITLE"));

        // Export reads report RZ99QUO, whose layout now holds the row written under RZ99QUOA01;
        // the preview is markup text.
        var preview = JsonSerializer.Deserialize<ReportGenerator.JsonReportData>(await Generator().ExportToJsonAsync("RZ99QUO", -1, ""))!.preview;

        // The caption must appear as entities both in the title attribute and as the span's text,
        // so it can't end an attribute or open a tag.
        Assert.Contains("title=\"Net &quot;sales&quot; &lt;EUR&gt;\"", preview);
        Assert.Contains(">Net &quot;sales&quot; &lt;EUR&gt;</span>", preview);
    }

    // Adds a row to the ERP's report catalogue PP10 by a 'D','W' write (field numbers: 2 = 1030 positions,
    // 4 = 1040 flags, 22 = 1070 text); the client library has no writer for it.
    private async Task WriteCatalogueRowAsync(string key, params (short Number, string Value)[] fields)
    {
        // A session of its own opens PP10 only to learn its FDatnr, which goes into the packet
        // header.
        var session = Guid.NewGuid().ToString("N");
        var catalogue = await GarpTable.InitTableAsync(new GarpSocket(host.CreateClient(), session, "001"), "PP10", ["1020"]);
        using var packet = new MemoryStream();
        using var writer = new BinaryWriter(packet);
        // BinaryWriter writes numbers little-endian; the header is the DW code, zero padding, 001
        // padded to six bytes, more zeros, then FDatnr and the key field, a two-space prefix and
        // the key padded to 64.
        writer.Write(Encoding.ASCII.GetBytes("DW  "));
        writer.Write(new byte[4]);
        writer.Write(Encoding.ASCII.GetBytes("001   "));
        writer.Write(new byte[34]);
        writer.Write((short)0);
        writer.Write(catalogue!.ds.FDatnr);
        writer.Write(0);
        writer.Write(Encoding.ASCII.GetBytes("  " + key.PadRight(64)));
        writer.Write((short)0);
        foreach (var (number, value) in fields)
        {
            // Each field is two spaces, its number and its length as 16-bit values, then its ASCII
            // text; the length counts characters, which for ASCII equals bytes.
            writer.Write(Encoding.ASCII.GetBytes("  "));
            writer.Write(number);
            writer.Write((short)value.Length);
            writer.Write(Encoding.ASCII.GetBytes(value));
        }
        // Flush puts any buffered bytes into the stream before ToArray; the packet then goes as a
        // PATCH to the session's api/garp route, and a failing status throws.
        writer.Flush();
        (await host.CreateClient().PatchAsync($"api/garp/{session}", new ByteArrayContent(packet.ToArray()))).EnsureSuccessStatusCode();
    }
}
