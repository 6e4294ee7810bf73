// ERP stand-in: the sample company's data (Data/*.json): tables with fixed-width fields and keys, users, printers, reports.
using System.Text.Json;

namespace Erp;

/// <summary>A field of a data source: id (at most 4 chars), width, type ('C' text, 'N' number) and decimals.</summary>
public sealed record Field(int Number, string Id, int Width, char Type, int Decimals);

/// <summary>A data source: its fields, the fields whose fixed-width concatenation is the key, and its records.</summary>
public sealed class Table
{
    public required string Name { get; init; }
    public required int Number { get; init; }
    public required List<Field> Fields { get; init; }
    public required string[] Key { get; init; }
    public required List<string[]> Rows { get; init; }

    public Field? FieldById(string id) => Fields.Find(f => f.Id == id);
    public Field? FieldByNumber(int number) => number >= 1 && number <= Fields.Count ? Fields[number - 1] : null;

    public string Value(string[] row, string id) => FieldById(id) is { } f ? row[f.Number - 1] : "";

    public string KeyOf(string[] row) => string.Concat(Key.Select(id => Fit(Value(row, id), FieldById(id)!.Width)));

    /// <summary>The records in key order, each with its record number (1-based position in the table).</summary>
    public IEnumerable<(int RecNo, string[] Row)> Ordered() =>
        Rows.Select((row, i) => (i + 1, row)).OrderBy(r => KeyOf(r.row), Keys.Comparer);

    public static string Fit(string text, int width) => text.Length > width ? text[..width] : text.PadRight(width);
}

/// <summary>Keys compare as cp850 byte strings, trailing blanks and NULs left out.</summary>
public static class Keys
{
    public static readonly IComparer<string> Comparer = Comparer<string>.Create(Compare);

    public static byte[] Bytes(string key) => Request.Cp850.GetBytes(key.TrimEnd(' ', '\0'));

    public static int Compare(string a, string b) => Bytes(a).AsSpan().SequenceCompareTo(Bytes(b));

    /// <summary>At or below an upper bound; a key that begins with the bound counts as within it.</summary>
    public static bool AtMost(string key, string upper)
    {
        var k = Bytes(key);
        var u = Bytes(upper);
        return k.AsSpan(0, Math.Min(k.Length, u.Length)).SequenceCompareTo(u) <= 0;
    }
}

public sealed record Company(string Id, string Name, string Path, string AccountPlan, string Fnr, int MaxUsers, string Installed);
public sealed record User(string Id, string Name, string Password);
public sealed record Printer(string Format, string Id, string Name, string Description, int Width, int Height, string Orientation);
public sealed record Question(string Key, string Default, string Field, string Op);
public sealed record Cell(int Number, string Field, int Width, string Caption);
public sealed record Report(string Id, string Title, string Table, string RangeField, string DateField, bool Wait,
    string PageFormat, int PageWidth, List<Question> Questions, List<Cell> Cells);

/// <summary>Everything loaded from the data folder.</summary>
public sealed class ErpData
{
    public required string Folder { get; init; }
    public required List<Company> Companies { get; init; }
    public required List<User> Users { get; init; }
    public required List<Printer> Printers { get; init; }
    public required List<Table> Tables { get; init; }
    public required List<Report> Reports { get; init; }

    public Table? TableByName(string name) => Tables.Find(t => t.Name == name.Trim());
    public Table? TableByNumber(int number) => number >= 1 && number <= Tables.Count ? Tables[number - 1] : null;

    private static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true };

    private sealed record TableFile(string Name, string[] Fields, string[] Key, List<string[]> Rows);
    private sealed record CompanyFile(List<Company> Companies, List<User> Users, List<Printer> Printers);

    public static ErpData Load(string folder)
    {
        T Read<T>(string file) => JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(folder, file)), Json)!;
        var company = Read<CompanyFile>("company.json");
        var tables = Read<List<TableFile>>("tables.json").Select((t, i) => new Table
        {
            Name = t.Name,
            Number = i + 1,
            Fields = t.Fields.Select((spec, n) => ParseField(n + 1, spec)).ToList(),
            Key = t.Key,
            Rows = t.Rows.Select(r => r.Concat(Enumerable.Repeat("", t.Fields.Length - r.Length)).ToArray()).ToList(),
        }).ToList();
        var reports = Read<List<Report>>("reports.json");
        var data = new ErpData { Folder = folder, Companies = company.Companies, Users = company.Users, Printers = company.Printers, Tables = tables, Reports = reports };
        foreach (var report in reports)
            ReportRecords.AddCatalogueRows(data, report);
        return data;
    }

    // "BEL:12:N2" = id BEL, width 12, type N, 2 decimals; the type defaults to C.
    private static Field ParseField(int number, string spec)
    {
        var parts = spec.Split(':');
        var type = parts.Length > 2 ? parts[2] : "C";
        return new Field(number, parts[0], int.Parse(parts[1]), type[0], type.Length > 1 ? type[1] - '0' : 0);
    }
}
