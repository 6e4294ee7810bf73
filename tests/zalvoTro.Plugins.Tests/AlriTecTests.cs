/*
 * Runs the AlriTec client against the shared test host's api/garp service, with each GarpSocket
 * built on the host's HttpClient and given a fresh random session id, so tests in the shared
 * collection don't see each other's sessions. The tests cover login errors, keyed, ranged,
 * buffered and filtered table reads, array-element fields, chunked server-file and image reads,
 * and account balances. Results and failures are read back through GarpSocket.ErrorMessage, which
 * is static; one test runs two logins at once to check that each still sees only its own errors
 * there.
 */
using System.Globalization;
using System.Text;
using AlriTec;
using Xunit;

namespace zalvoTro.Plugins.Tests;

/// <summary>The AlriTec client against the ERP stand-in that the host serves at api/garp/{sessionId}.</summary>
[Collection(nameof(HostCollection))]
public class AlriTecTests(HostFixture host)
{
    /// <summary>
    /// The KPL fields to load; the tests read back NUM and TX1 by name.
    /// </summary>
    private static readonly List<string> AccountFields = ["BOL", "TYP", "NUM", "TX1"];

    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, so each socket opens its own session on
    /// the host.
    /// </summary>
    private GarpSocket Socket() => new(host.CreateClient(), Guid.NewGuid().ToString("N"), "001");

    [Fact]
    public async Task LoginAcceptsAKnownUserAndReportsAnUnknownOne()
    {
        var socket = Socket();
        // ADM is a user the host knows, so a successful login leaves ErrorMessage empty.
        await new GarpSystem(socket).AutoLogin("ADM", "", "", "5");
        Assert.Empty(GarpSocket.ErrorMessage);

        // The same socket is used again; the unknown user yields exactly one message, so the
        // earlier empty list is not added to.
        await new GarpSystem(socket).AutoLogin("XXX", "", "", "5");
        Assert.Single(GarpSocket.ErrorMessage);
    }

    [Fact]
    public async Task TwoLoginsAtOnceEachKeepTheirOwnErrors()
    {
        // The barrier holds both tasks until each has its socket, so the two logins really overlap
        // and a shared error list would show the wrong counts.
        using var bothConnected = new Barrier(2);
        Task<List<string>> Login(string user) => Task.Run(async () =>
        {
            var socket = Socket();
            bothConnected.SignalAndWait();
            await new GarpSystem(socket).AutoLogin(user, "", "", "5");
            // ErrorMessage is read inside the same task that logged in.
            return GarpSocket.ErrorMessage;
        });

        // WhenAll keeps argument order: errors[0] belongs to XXX and errors[1] to ADM.
        var errors = await Task.WhenAll(Login("XXX"), Login("ADM"));
        Assert.Single(errors[0]);
        Assert.Empty(errors[1]);
    }

    [Fact]
    public async Task ATransactionThatFailsIsReportedAndNotTakenForSuccess()
    {
        // An empty session id is refused, so login records one error and the accounting call
        // throws instead of returning empty data.
        var noSession = new GarpSocket(host.CreateClient(), "", "001");

        await new GarpSystem(noSession).AutoLogin("ADM", "", "", "5");
        Assert.Single(GarpSocket.ErrorMessage);

        await Assert.ThrowsAsync<HttpRequestException>(() => new Accounting(noSession).AccountPlanForCompaniesAsync("", ""));
    }

    [Fact]
    public async Task DataSourceReadFindsAKeyAndWalksARange()
    {
        // InitTableAsync returns a nullable table, hence the "!" below.
        var accounts = await GarpTable.InitTableAsync(Socket(), "KPL", AccountFields);

        // Find takes the full key; 001K1511 is absent and gives false.
        Assert.True(await accounts!.Find("001K1510"));
        Assert.Equal("Accounts receivable", accounts.GetFieldByName("TX1").Value());
        Assert.False(await accounts.Find("001K1511"));

        // First and Next now stay within these bounds: of the nine accounts, only 3010, 4010, 5010
        // and 7010 lie between 3000 and 7500.
        accounts.Range("001K3000", "001K7500");
        var numbers = new List<string>();
        await accounts.First();
        while (!accounts.Eof)
        {
            numbers.Add(accounts.GetFieldByName("NUM").Value());
            await accounts.Next();
        }
        Assert.Equal(["3010", "4010", "5010", "7010"], numbers);
    }

    [Fact]
    public async Task BufferedReadFillsTheBufferTableBatchByBatch()
    {
        var accounts = await GarpTable.InitTableAsync(Socket(), "KPL", AccountFields);
        accounts!.Range("001K", "001KÖ");
        // With a counter of 1, First fetches a single row; raising it to 5 before each Next gives
        // batches of up to five, so nine rows arrive as 1, 5, 3.
        accounts.bufferRead = true;
        accounts.bufferReadCounter = 1;
        await accounts.First();
        var batches = new List<int>();
        var numbers = new List<string>();
        while (!accounts.Eof)
        {
            batches.Add(accounts.bufferTable.Count);
            numbers.AddRange(accounts.bufferTable.Select(row => row["NUM"]));
            accounts.bufferReadCounter = 5;
            await accounts.Next();
        }
        Assert.Equal([1, 5, 3], batches);
        Assert.Equal(["1510", "1930", "2440", "3010", "4010", "5010", "7010", "7830", "8410"], numbers);
    }

    [Theory]
    [InlineData("TYP=B", "B")]
    [InlineData("TYP=B/TYP=F", "BF")]
    [InlineData("TYP=D&KTO=3010", "D")]
    public async Task FilteredReadOnlyReturnsRecordsThatPassTheFilter(string filter, string types)
    {
        // "/" joins alternatives and "&" requires both parts, e.g. TYP=B/TYP=F yields types B and
        // F, TYP=D&KTO=3010 only D on account 3010.
        var postings = await GarpTable.InitTableAsync(Socket(), "KTR", filter, ["BOL", "RAR", "KTO", "TYP"]);
        var seen = new List<string>();
        await postings!.First();
        while (!postings.Eof)
        {
            seen.Add(postings.GetFieldByName("TYP").Value() + postings.GetFieldByName("KTO").Value());
            await postings.Next();
        }
        // Each entry starts with its TYP, so the sorted distinct first letters must spell the
        // expected types, e.g. "BF".
        Assert.Equal(types, string.Concat(seen.Select(s => s[..1]).Distinct().Order()));
        // The account check applies only to filters that name KTO.
        Assert.All(seen, s => Assert.True(!filter.Contains("KTO") || s.EndsWith("3010")));
    }

    [Fact]
    public async Task ArrayElementsAskedForSinglyAreCutFromTheirField()
    {
        // Array elements asked for by their own names are cut from the field's value; 104012 is
        // expected to come back empty.
        var layout = await GarpTable.InitTableAsync(Socket(), "PP10", ["1020", "10303", "10305", "10401", "104012"]);

        Assert.True(await layout!.Find("RA01TRAA06"));
        Assert.Equal("12", layout.GetFieldByName("10303").Value().Trim());
        Assert.Equal("49", layout.GetFieldByName("10305").Value().Trim());
        Assert.Equal("2", layout.GetFieldByName("10401").Value());
        Assert.Equal("", layout.GetFieldByName("104012").Value());
    }

    [Fact]
    public async Task ServerFileIsReadInChunksUntilItsEnd()
    {
        var system = new GarpSystem(Socket());
        var expected = await File.ReadAllBytesAsync(Path.Combine(AppContext.BaseDirectory, "Data", "files", "readme.txt"));

        // OpenServerFile returns -1 when it cannot open the file; otherwise the chunked read must
        // return exactly the bytes of the copy under Data/files.
        var number = await system.OpenServerFile("readme.txt", true);
        Assert.NotEqual(-1, number);
        Assert.Equal(expected, await system.ReadServerFileAsync(number, "readme.txt"));
        await system.CloseServerFile(number);

        Assert.Equal(-1, await system.OpenServerFile("missing.txt", true));
    }

    [Fact]
    public async Task AnImageIsReadUnderTheFirstTypeFoundAndThatTypeIsKept()
    {
        var expected = await File.ReadAllBytesAsync(Path.Combine(AppContext.BaseDirectory, "Data", "files", "logo.png"));

        // The image is asked for without an extension; a fresh McFileIo per call keeps the first
        // call's fileType from carrying into the second.
        var files = new McFileIo(Socket());
        Assert.Equal(expected, await files.GetImage("logo"));
        Assert.Equal(".png", files.fileType);

        files = new McFileIo(Socket());
        Assert.Equal(expected, await files.GetImage2("logo"));
        Assert.Equal(".png", files.fileType);
    }

    [Fact]
    public async Task AccountBalancesAreSummedPerTypeAndPeriod()
    {
        // The first argument is a one-digit fiscal year.
        var balance = await new Accounting(Socket()).GetAccountBalance("6", "1930", "", "", "", "1930");

        // The invariant culture keeps parsing independent of the machine's decimal separator.
        var thisYear = balance.TYP.Single(t => t.TYP == "D").PER.Select(p => decimal.Parse(p.SLD, CultureInfo.InvariantCulture)).ToList();
        Assert.Equal([120000m, 25000m, -8000m, 12500m], thisYear.Take(4));
        Assert.Equal(5, balance.TYP.Count);
    }

    [Fact]
    public async Task AccountBalancesWithNoFiscalYearAreThoseOfTheCurrentYear()
    {
        var accounting = new Accounting(Socket());
        // The year's last digit, e.g. a year ending in 6 gives "6"; an empty year must give the
        // same balances in the same order.
        var currentYear = await accounting.GetAccountBalance((DateTime.Today.Year % 10).ToString(), "1930", "", "", "", "1930");

        var noYear = await accounting.GetAccountBalance("", "1930", "", "", "", "1930");

        Assert.Equal(currentYear.TYP.SelectMany(t => t.PER.Select(p => p.SLD)), noYear.TYP.SelectMany(t => t.PER.Select(p => p.SLD)));
    }
}
