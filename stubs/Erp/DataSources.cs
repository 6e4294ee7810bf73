// ERP stand-in: data sources ('D','S' list, 'D','F' fields, 'D','I','X' info, 'D','R' read, 'D','B' buffered read,
// 'D','W' write, 'D','M' filter).
namespace Erp;

public static class DataSources
{
    // Answer: bol 4, dsc 4, count s, count × name 4.
    public static byte[] List(ErpData data, Request r)
    {
        var a = new Answer(r.Fn, r).Fixed(r.Company, 4).Fixed("", 4).Short(data.Tables.Count);
        data.Tables.ForEach(t => a.Fixed(t.Name, 4));
        return a.ToArray();
    }

    // Request: ds 4. Answer: ds 4, key 4 (the first key field), count s, count × field id 4.
    public static byte[] Fields(ErpData data, Request r)
    {
        if (data.TableByName(r.Text(48, 4)) is not { } t)
            return new Answer(r.Fn, r, 112).ToArray();
        var a = new Answer(r.Fn, r).Fixed(t.Name, 4).Fixed(t.Key[0], 4).Short(t.Fields.Count);
        t.Fields.ForEach(f => a.Fixed(f.Id, 4));
        return a.ToArray();
    }

    // Request: bol 4, dsc 4, n s, n × field id 4. Answer: data source number s, field count s, key tables 2 × 5 × 2,
    // n s, then per requested field: Fnr s (0 = unknown), Lgd s, Typ 1, Att 1 ('K' = key field), Dec 1, Ini 5.
    public static byte[] Info(ErpData data, Request r)
    {
        if (data.TableByName(r.Text(52, 4)) is not { } t)
            return new Answer(r.Fn, r, 112).ToArray();
        int n = r.Short(56);
        var a = new Answer(r.Fn, r).Short(t.Number).Short(t.Fields.Count).Bytes(new byte[20]).Short(n);
        for (var i = 0; i < n; i++)
        {
            var f = t.FieldById(r.Text(58 + 4 * i, 4).Trim());
            a.Short(f?.Number ?? 0).Short(f?.Width ?? 0).Byte(f?.Type ?? ' ').Byte(f is not null && t.Key.Contains(f.Id) ? 'K' : ' ')
                .Byte((char)('0' + (f?.Decimals ?? 0))).Fixed("", 5);
        }
        return a.ToArray();
    }

    // Request: mode s, data source number s, recNo int32, bank 2, flag1 1, flag2 1 ('F' = use the filter), keyNo s,
    // key1 64, key2 64, key3 64, n s, n × field number s.
    // Mode 0: key = key1; 1: key >= key1; 2: key > key1; modes 1 and 2 stop past key2 (when not blank).
    private static IEnumerable<(int RecNo, string[] Row)> Select(Table t, Session session, Request r)
    {
        int mode = r.Short(48);
        string key1 = r.Text(62, 64), key2 = r.Text(126, 64);
        var filter = r.Char(59) == 'F' ? session.Filters.GetValueOrDefault(t.Number) : null;
        foreach (var (recNo, row) in t.Ordered())
        {
            var key = t.KeyOf(row);
            var compare = Keys.Compare(key, key1);
            var found = mode switch { 0 => compare == 0, 1 => compare >= 0, _ => compare > 0 };
            if (found && (mode == 0 || key2.Length == 0 || Keys.AtMost(key, key2)) && (filter is null || filter.Matches(t, row)))
                yield return (recNo, row);
        }
    }

    private static short[] FieldNumbers(Request r) =>
        Enumerable.Range(0, r.Short(254)).Select(i => r.Short(256 + 2 * i)).ToArray();

    // Per field: Fl1 1, Fl2 1, Fnr s, Lgd s, data[Lgd] (blank padded).
    private static Answer WriteFields(Answer a, Table t, string[] row, IEnumerable<short> numbers)
    {
        foreach (var number in numbers)
        {
            var f = t.FieldByNumber(number);
            a.Byte(' ').Byte(' ').Short(number).Short(f?.Width ?? 0);
            if (f is not null)
                a.Fixed(row[number - 1], f.Width);
        }
        return a;
    }

    // Answer: value s, status s, recNo int32, key 64, field count s, the fields; si0Ret 112 and header only if none.
    public static byte[] Read(ErpData data, Session session, Request r)
    {
        var t = data.TableByNumber(r.Short(50));
        foreach (var (recNo, row) in t is null ? [] : Select(t, session, r))
        {
            var numbers = FieldNumbers(r);
            var a = new Answer(r.Fn, r).Short(0).Short(0).Int(recNo).Fixed(t!.KeyOf(row), 64).Short(numbers.Length);
            return WriteFields(a, t, row, numbers).ToArray();
        }
        return new Answer(r.Fn, r, 112).ToArray();
    }

    // As 'D','R', recNo = the most records wanted. Answer: N sub-packets, each a header ("    ", Ret 0) + record count s,
    // status s, recNo int32, key 64, field count s, fields; the first one carries the key and recNo of the last record.
    public static byte[] BufferedRead(ErpData data, Session session, Request r)
    {
        var t = data.TableByNumber(r.Short(50));
        var found = t is null ? [] : Select(t, session, r).Take(Math.Max(1, r.Int(52))).ToList();
        var numbers = FieldNumbers(r);
        if (found.Count == 0)
            return new Answer("    ", r, 112).Short(0).Short(0).Int(0).Fixed("", 64).Short(0).ToArray();
        var a = new Answer("    ", r);
        for (var i = 0; i < found.Count; i++)
        {
            var start = i == 0 ? 0 : a.Length;
            if (i > 0)
                a.Header("    ", r.Raw(8, 6));
            var (recNo, row) = found[i == 0 ? found.Count - 1 : i];
            a.Short(found.Count).Short(0).Int(recNo).Fixed(t!.KeyOf(row), 64).Short(numbers.Length);
            WriteFields(a, t, found[i].Row, numbers);
            if (i > 0)
                a.SetLength(start, a.Length - start);
        }
        return a.ToArray();
    }

    // Request: mode s, data source number s, recNo int32, flag1 1, flag2 1, key 64, bufferMode s, then field items as
    // in a 'D','R' answer (Fl1, Fl2, Fnr s, Lgd s, data). Updates the record with that key, or adds one (key fields not
    // given come from the key). Answer: value s, status s, recNo int32, key 64, field count s, all fields of the record.
    public static byte[] Write(ErpData data, Request r)
    {
        if (data.TableByNumber(r.Short(50)) is not { } t)
            return new Answer(r.Fn, r, 112).ToArray();
        var key = r.Text(58, 64);
        var index = key.Length == 0 ? -1 : t.Rows.FindIndex(row => Keys.Compare(t.KeyOf(row), key) == 0);
        var row = index >= 0 ? t.Rows[index] : NewRow(t, key);
        for (var at = 124; at + 6 <= r.Bytes.Length;)
        {
            int number = r.Short(at + 2), width = r.Short(at + 4);
            if (t.FieldByNumber(number) is not null)
                row[number - 1] = r.Text(at + 6, width);
            at += 6 + width;
        }
        if (index < 0)
        {
            t.Rows.Add(row);
            index = t.Rows.Count - 1;
        }
        var a = new Answer(r.Fn, r).Short(0).Short(0).Int(index + 1).Fixed(t.KeyOf(row), 64).Short(t.Fields.Count);
        return WriteFields(a, t, row, t.Fields.Select(f => (short)f.Number)).ToArray();
    }

    private static string[] NewRow(Table t, string key)
    {
        var row = new string[t.Fields.Count];
        Array.Fill(row, "");
        foreach (var id in t.Key)
        {
            var f = t.FieldById(id)!;
            var part = key.Length > f.Width ? key[..f.Width] : key;
            row[f.Number - 1] = part.TrimEnd();
            key = key[part.Length..];
        }
        return row;
    }

    // Request (1430 bytes): ddn s, condition 100, 20 × {fno s, typ 1, upc 1, val 60}. Answer: header only.
    public static byte[] SetFilter(ErpData data, Session session, Request r)
    {
        int number = r.Short(48);
        var condition = r.Text(50, 100).Trim();
        if (data.TableByNumber(number) is null)
            return new Answer(r.Fn, r, 112).ToArray();
        if (condition.Length == 0)
            session.Filters.Remove(number);
        else
            session.Filters[number] = new Filter(condition, Enumerable.Range(0, 20).Select(i => new Slot(
                r.Short(150 + 64 * i), r.Char(153 + 64 * i) == '1', Request.Cp850.GetString(r.Raw(154 + 64 * i, 60)))).ToArray());
        return new Answer(r.Fn, r).ToArray();
    }
}

/// <summary>A filter slot: a field (fno > 0), a constant (fno = −length of val) or unused (0).</summary>
public sealed record Slot(short Fno, bool IgnoreCase, string Val);

/// <summary>A 'D','M' filter: slots "1".."9", "X", "Y", "Z" joined by comparators, '&' (and) and '/' (or).</summary>
public sealed class Filter(string condition, Slot[] slots)
{
    private const string Names = "123456789XYZ";

    public bool Matches(Table t, string[] row) =>
        condition.Replace(" ", "").Split('/').Any(all => all.Split('&').All(term => Term(t, row, term)));

    private bool Term(Table t, string[] row, string term)
    {
        var at = term.IndexOfAny(['<', '>', '=']);
        var end = at;
        while (end < term.Length && "<>=".Contains(term[end]))
            end++;
        if (at <= 0 || end >= term.Length)
            return true;
        Slot left = slots[Names.IndexOf(term[at - 1])], right = slots[Names.IndexOf(term[end])];
        return Compare(Value(t, row, left), Value(t, row, right), term[at..end], left.IgnoreCase || right.IgnoreCase);
    }

    private static string Value(Table t, string[] row, Slot slot) => slot.Fno switch
    {
        > 0 => t.FieldByNumber(slot.Fno) is not null ? row[slot.Fno - 1].Trim() : "",
        < 0 => slot.Val[..Math.Min(-slot.Fno, slot.Val.Length)].Trim(),
        _ => "",
    };

    /// <summary>Numbers compare as numbers, other texts ordinally.</summary>
    public static bool Compare(string a, string b, string op, bool ignoreCase = false)
    {
        var c = decimal.TryParse(a, System.Globalization.CultureInfo.InvariantCulture, out var x)
            && decimal.TryParse(b, System.Globalization.CultureInfo.InvariantCulture, out var y)
            ? x.CompareTo(y)
            : string.Compare(a, b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        return op switch
        {
            "=" => c == 0, "<>" => c != 0, "<" => c < 0, ">" => c > 0, "<=" => c <= 0, ">=" => c >= 0, _ => false,
        };
    }
}
