// ERP stand-in: the report generator ('F','R','T' temp file, 'F','R','R' read, 'F','R','M' memorize, 'F','R','W' write,
// 'F','R','D' delete, 'F','R',method run, 'F','S' printer) and the definition records it keeps.
namespace Erp;

/// <summary>A report's definition records, as bytes: D (description), S (selection and questions), F (cells).</summary>
public static class ReportRecords
{
    public const int Questions = 8;

    // D, 300 bytes: id 0 (7), title 7 (40), data source 50 (4), 'W' at 54 = send a wait packet before the data,
    // output type 56 (the client's), range field 60 (4), date field 64 (4).
    // S, 1000 bytes: id 0 (7), questions at 100 + 60 i: key 20, default answer 20, field 4, comparator 2;
    // date 620 (yyMMdd, rows dated later are left out), output type 740, range from 805 (20) and to 825 (20).
    // F: cell count (3 digits), then per cell 40 bytes: cell number (3 digits), field 4, width 3, caption 30.
    public static byte[]? Build(Report? report, char type) => report is null ? null : type switch
    {
        'D' => Record(300, (0, report.Id, 7), (7, report.Title, 40), (50, report.Table, 4), (54, report.Wait ? "W" : " ", 1),
            (60, report.RangeField, 4), (64, report.DateField, 4)),
        'S' => Record(1000, report.Questions.Take(Questions).SelectMany((q, i) => new[]
            { (100 + 60 * i, q.Key, 20), (120 + 60 * i, q.Default, 20), (140 + 60 * i, q.Field, 4), (144 + 60 * i, q.Op, 2) })
            .Prepend((0, report.Id, 7)).ToArray()),
        'F' => Record(3 + 40 * report.Cells.Count, report.Cells.SelectMany((c, i) => new[]
            { (3 + 40 * i, c.Number.ToString("D3"), 3), (6 + 40 * i, c.Field, 4), (10 + 40 * i, c.Width.ToString("D3"), 3),
              (13 + 40 * i, c.Caption, 30) }).Prepend((0, report.Cells.Count.ToString("D3"), 3)).ToArray()),
        _ => null,
    };

    private static byte[] Record(int length, params (int At, string Text, int Width)[] parts)
    {
        var record = Request.Cp850.GetBytes(new string(' ', length));
        foreach (var (at, text, width) in parts)
            Request.Cp850.GetBytes(Table.Fit(text, width)).CopyTo(record, at);
        return record;
    }

    /// <summary>Adds a report's rows to the catalogue data source PP10 (key field 1020 = report id + row key), as 001's
    /// GetReportAsync reads them: "_MASTER" (page format in 1031 chars 0-3, width 1054) and one row per cell ("0010", "0020", …)
    /// whose text 1070 holds the caption (0-29), font (30), terms (31) and source field (33-).</summary>
    public static void AddCatalogueRows(ErpData data, Report report)
    {
        if (data.TableByName("PP10") is not { } t)
            return;
        void Add(string key, params (string Id, string Value)[] values)
        {
            var row = Enumerable.Repeat("", t.Fields.Count).ToArray();
            foreach (var (id, value) in values.Prepend(("1020", report.Id + key)))
                row[t.FieldById(id)!.Number - 1] = value;
            t.Rows.Add(row);
        }
        Add("_MASTER", ("1030", report.Title), ("1031", Table.Fit(report.PageFormat, 4) + report.Title), ("1054", report.PageWidth.ToString()), ("1055", "E"), ("1056", "E"));
        foreach (var cell in report.Cells)
            Add((cell.Number * 10).ToString("D4"), ("1070", Table.Fit(cell.Caption, 30) + "A  " + cell.Field));
    }
}

/// <summary>A report definition read from its records.</summary>
public sealed class Definition(byte[] d, byte[] s, byte[] f)
{
    private readonly Request description = new(d), selection = new(s), format = new(f);

    public string Table => description.Text(50, 4);
    public bool Wait => description.Char(54) == 'W';
    public string RangeField => description.Text(60, 4);
    public string DateField => description.Text(64, 4);
    // The report date: yyMMdd, or yyyy-MM-dd (and a time) as the configuration page writes it.
    public string Date => DateTime.TryParseExact(selection.Text(620, 10), "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out var date)
        ? date.ToString("yyMMdd") : selection.Text(620, 6).Trim();
    public string From => selection.Text(805, 20).Trim();
    public string To => Request.Cp850.GetString(selection.Raw(825, 20).Reverse().SkipWhile(b => b is 0x20 or 0 or 0x99 or 0xD6).Reverse().ToArray());

    public List<Question> Questions => Enumerable.Range(0, ReportRecords.Questions)
        .Select(i => new Question(selection.Text(100 + 60 * i, 20).Trim(), selection.Text(120 + 60 * i, 20), selection.Text(140 + 60 * i, 4).Trim(),
            selection.Text(144 + 60 * i, 2).Trim()))
        .Where(q => q.Key.Length > 0).ToList();

    public List<Cell> Cells => Enumerable.Range(0, int.TryParse(format.Text(0, 3), out var n) ? n : 0)
        .Select(i => new Cell(int.Parse(format.Text(3 + 40 * i, 3)), format.Text(6 + 40 * i, 4).Trim(), int.Parse(format.Text(10 + 40 * i, 3)),
            format.Text(13 + 40 * i, 30))).ToList();
}

public static class Reports
{
    // Report requests (188 bytes): code 48, report 49 (7), 4 flags, file 60 (128); 'F','R','M' adds the data at 188.
    public static byte[] Handle(ErpData data, Session session, Request r)
    {
        char type = r.Char(48);
        string report = r.Text(49, 7).Trim(), file = r.Text(60, 128).Trim();
        var temp = session.TempFiles.GetValueOrDefault(file);
        switch (r.Char(2))
        {
            case 'T':
                var name = $"/garp/tmp/R{session.NextTemp++:D5}.TMP";
                session.TempFiles[name] = [];
                return new Answer(r.Fn, r).Fixed(name, 128).ToArray();
            case 'R':
                return Stored(data, session, report, type) is { } stored
                    ? new Answer(r.Fn, r).Bytes(stored).ToArray()
                    : new Answer(r.Fn, r, 112).ToArray();
            case 'M':
                if (temp is not null)
                    temp[type] = r.Raw(188, r.Bytes.Length - 188);
                return new Answer(r.Fn, r, temp is null ? (short)112 : (short)0).ToArray();
            case 'W':
                // Writes the temp file's records into the report's definition: all of them for type 'F', else that type.
                if (temp is null || data.Reports.Find(x => x.Id == report) is null)
                    return new Answer(r.Fn, r, 112).ToArray();
                if (!session.Written.TryGetValue(report, out var written))
                    session.Written[report] = written = [];
                foreach (var (recordType, record) in temp.Where(x => type == 'F' || x.Key == type))
                    written[recordType] = record;
                return new Answer(r.Fn, r).ToArray();
            case 'D':
                // Deletes the temp file and, for a report, its written records (all for type ' ', else that type).
                var deleted = session.TempFiles.Remove(file);
                if (report.Length > 0 && session.Written.TryGetValue(report, out var records))
                    deleted |= type == ' ' ? session.Written.Remove(report) : records.Remove(type);
                return new Answer(r.Fn, r, deleted ? (short)0 : (short)112).ToArray();
            default:
                var d = temp?.GetValueOrDefault('D') ?? Stored(data, session, report, 'D');
                var s = temp?.GetValueOrDefault('S') ?? Stored(data, session, report, 'S');
                var f = temp?.GetValueOrDefault('F') ?? Stored(data, session, report, 'F');
                if (d is null || s is null || f is null)
                    return new Answer("FR" + r.Char(2) + "X", r, 112).ToArray();
                session.Run = new ReportRun(data, new Definition(d, s, f), r.Char(2), r.Company, r.Raw(8, 6));
                return session.Run.Next(session, null);
        }
    }

    private static byte[]? Stored(ErpData data, Session session, string report, char type) =>
        session.Written.GetValueOrDefault(report)?.GetValueOrDefault(type) ?? ReportRecords.Build(data.Reports.Find(x => x.Id == report), type);

    // Request: 'R', '*', paper size 2 (the page format), user text 4 (the terminal). Answer (157 bytes): 'F', 'S',
    // format 2, terminal 4, name 32, description 35, printer id 1 ('S' spooler, 'D' direct), width s, height s,
    // 3 × s, orientation 1, 2 flags, 'P', flag, fill 4, pre text 30, post text 30, 2 scale bytes.
    public static byte[] Printer(ErpData data, Request r)
    {
        if (data.Printers.Find(p => p.Format == r.Text(50, 2).Trim()) is not { } p)
            return new Answer(r.Fn, r, 112).ToArray();
        return new Answer(r.Fn, r).Byte('F').Byte('S').Fixed(p.Format, 2).Fixed(r.Text(52, 4), 4).Fixed(p.Name, 32)
            .Fixed(p.Description, 35).Byte(p.Id[0]).Short(p.Width).Short(p.Height).Short(0).Short(0).Short(0)
            .Byte(p.Orientation[0]).Fixed("", 2).Byte('P').Fixed("", 5).Fixed("", 30).Fixed("", 30).Byte('1').Byte('1').ToArray();
    }
}

/// <summary>A report run: the dialog questions ('L','?'), a wait packet ('S') if the report asks for one, the data
/// packets (answered by the client with the packet itself or a GET), then the end (Fn4 = 'X').</summary>
public sealed class ReportRun(ErpData data, Definition definition, char method, string company, byte[] bolAid)
{
    public const string DataFn = "RP  ";
    private const int PacketLimit = 11000;

    private readonly List<Question> questions = definition.Questions;
    private readonly Dictionary<string, string> answers = [];
    private Queue<byte[]>? pending;

    public byte[] Next(Session session, Request? reply)
    {
        if (reply is not null && reply.Fn.StartsWith("L?") && answers.Count < questions.Count)
            answers[questions[answers.Count].Key] = reply.Text(48 + 41, 40).Trim();
        if (answers.Count < questions.Count)
        {
            var q = questions[answers.Count];
            return new Answer("L?  ", bolAid).Fixed("", 20).Fixed(q.Key, 20).Fixed("", 1).Fixed(q.Default, 40).ToArray();
        }
        if (pending is null)
        {
            pending = method == 'I' ? [] : DataPackets();
            if (definition.Wait && method != 'I')
                return new Answer("S   ", bolAid).ToArray();
        }
        if (pending.TryDequeue(out var packet))
            return packet;
        session.Run = null;
        return new Answer("FR" + method + "X", bolAid).ToArray();
    }

    private bool Selected(Table t, string[] row)
    {
        string Value(string id) => t.Value(row, id).Trim();
        var range = definition.RangeField;
        return (t.FieldById("BOL") is null || Value("BOL") == company)
            && (range.Length == 0 || ((definition.From.Length == 0 || Keys.Compare(Value(range), definition.From) >= 0)
                && (definition.To.Length == 0 || Keys.AtMost(Value(range), definition.To))))
            && (definition.DateField.Length == 0 || definition.Date.Length == 0 || Keys.Compare(Value(definition.DateField), definition.Date) <= 0)
            && questions.All(q => answers.GetValueOrDefault(q.Key, "") is not { Length: > 0 } answer || Filter.Compare(Value(q.Field), answer, q.Op));
    }

    // Data packet record: preamble 18 (company 3, 'D', page s, ' ', 11 blanks), ant s, then ant − 1 items of:
    // cell s, data row s, column s, font 1, attribute 1, len s, text[len].
    private Queue<byte[]> DataPackets()
    {
        var t = data.TableByName(definition.Table);
        var cells = definition.Cells;
        var items = new List<byte[]>();
        var rowNumber = 0;
        foreach (var (_, row) in t?.Ordered().Where(x => Selected(t, x.Row)) ?? [])
        {
            rowNumber++;
            var column = 0;
            foreach (var cell in cells)
            {
                var text = Request.Cp850.GetBytes(t!.Value(row, cell.Field).Trim());
                using var item = new MemoryStream();
                using var w = new BinaryWriter(item);
                w.Write((short)cell.Number);
                w.Write((short)rowNumber);
                w.Write((short)column);
                w.Write((byte)'A');
                w.Write((byte)' ');
                w.Write((short)text.Length);
                w.Write(text);
                w.Flush();
                items.Add(item.ToArray());
                column += cell.Width;
            }
        }
        var packets = new Queue<byte[]>();
        for (var first = 0; first < items.Count;)
        {
            var count = 0;
            for (var size = 0; first + count < items.Count && (count == 0 || size + items[first + count].Length <= PacketLimit); count++)
                size += items[first + count].Length;
            var a = new Answer(DataFn, bolAid).Fixed(company, 3).Byte('D').Short(packets.Count + 1).Fixed("", 12).Short(count + 1);
            items.GetRange(first, count).ForEach(item => a.Bytes(item));
            packets.Enqueue(a.ToArray());
            first += count;
        }
        return packets;
    }
}
