// ERP stand-in: per-session state and the dispatch of a packet by its function code.
namespace Erp;

/// <summary>What the ERP keeps for one session (the host's session id).</summary>
public sealed class Session
{
    public byte[] BolAid { get; set; } = new byte[6];
    public Login? Login { get; set; }
    public Dictionary<int, Filter> Filters { get; } = [];
    public Dictionary<short, OpenFile> Files { get; } = [];
    public short NextFile { get; set; } = 1;
    public Dictionary<string, Dictionary<char, byte[]>> TempFiles { get; } = [];
    public int NextTemp { get; set; } = 1;
    public Dictionary<string, Dictionary<char, byte[]>> Written { get; } = [];
    public ReportRun? Run { get; set; }
}

public sealed record Login(string User, string Name, string Company, string Path, string Terminal, string Machine);

public sealed class OpenFile(byte[] data)
{
    public byte[] Data { get; } = data;
    public int Position { get; set; }
}

public sealed class ErpServer(ErpData data)
{
    private readonly Dictionary<string, Session> sessions = [];
    private readonly Lock gate = new();

    public byte[] Handle(string sessionId, byte[] body)
    {
        lock (gate)
        {
            if (!sessions.TryGetValue(sessionId, out var session))
                sessions[sessionId] = session = new Session();
            return Dispatch(session, body);
        }
    }

    private byte[] Dispatch(Session session, byte[] body)
    {
        if (body.Length < 48)
            return session.Run is { } waiting ? waiting.Next(session, null) : new Answer("    ", session.BolAid, 112).ToArray();
        var r = new Request(body);
        session.BolAid = r.Raw(8, 6);
        if (session.Run is { } run && (r.Fn.StartsWith("L?") || r.Fn.StartsWith(ReportRun.DataFn)))
            return run.Next(session, r);
        return r.Fn[..2] switch
        {
            "LI" or "Li" => LoginFiles.Login(data, session, r),
            "LV" => LoginFiles.Verify(session, r),
            "CO" => LoginFiles.Open(data, session, r),
            "CR" => LoginFiles.Read(session, r),
            "CC" => LoginFiles.Close(session, r),
            "CZ" => LoginFiles.Size(data, r),
            "DS" => DataSources.List(data, r),
            "DF" => DataSources.Fields(data, r),
            "DI" => DataSources.Info(data, r),
            "DR" => DataSources.Read(data, session, r),
            "DB" => DataSources.BufferedRead(data, session, r),
            "DW" => DataSources.Write(data, r),
            "DM" => DataSources.SetFilter(data, session, r),
            "FB" => r.Fn[2] == 'K' ? Accounting.Plan(data, r) : Accounting.Balances(data, r),
            "FS" => Reports.Printer(data, r),
            "FR" => Reports.Handle(data, session, r),
            _ => new Answer(r.Fn, r, 100).ToArray(),
        };
    }
}
