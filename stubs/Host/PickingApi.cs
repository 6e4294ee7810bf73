// Host stand-in: the picking API that the picking export (PickingExport) calls, computed from the ERP stand-in's
// order heads (OGA) and order rows (OGR); an exported picking job is written into the file store under picking/.
using System.Globalization;
using System.Text.Json;
using Erp;

namespace Host;

public static class PickingApi
{
    private sealed record Column(string Id, string Name, string Format, string Group, bool Sortable);

    public static void MapPickingApi(this WebApplication app)
    {
        var data = ErpData.Load(Path.Combine(AppContext.BaseDirectory, "Data"));
        var store = Path.GetFullPath(app.Configuration["FileStore"] ?? "App_Data/files", app.Environment.ContentRootPath);

        // The orders due in [from, to]: one row per order (summary, a quantity column per item) or per order row (detail).
        app.MapGet("/api/v1/query/{name}", (string name, DateTime? from, DateTime? to) =>
        {
            var heads = data.TableByName("OGA")!;
            var lines = data.TableByName("OGR")!;
            var orders = heads.Ordered().Select(o => o.Row)
                .Select(o => (Order: heads.Value(o, "ONR"), SoldTo: int.Parse(heads.Value(o, "KNR")),
                    Due: DateTime.ParseExact(heads.Value(o, "LDT"), "yyMMdd", CultureInfo.InvariantCulture), Via: heads.Value(o, "LSE")))
                .Where(o => (from is null || o.Due >= from) && (to is null || o.Due <= to)).ToList();
            var rows = lines.Ordered().Select(l => l.Row)
                .Select(l => (Order: lines.Value(l, "ONR"), Item: lines.Value(l, "ANR"), Qty: int.Parse(lines.Value(l, "ORA"))))
                .Join(orders, l => l.Order, o => o.Order, (l, o) => (o, l)).ToList();
            List<Column> columns = [new("soldto", "Sold to", "sold", "Order", true), new("shipdate", "Ship date", "date", "Order", false),
                new("shipvia", "Ship via", "text", "Order", false)];
            if (name == "picking-summary")
            {
                var items = rows.Select(r => r.l.Item).Distinct().Order().ToList();
                columns.AddRange(items.Select(i => new Column(i, i, "qty", "WorkFlow", true)));
                return Results.Ok(new
                {
                    columns,
                    rows = orders.Select(o => new Dictionary<string, object>(items.Select(i =>
                            KeyValuePair.Create(i, (object)rows.Where(r => r.o == o && r.l.Item == i).Sum(r => r.l.Qty))))
                        { ["soldto"] = o.SoldTo, ["shipdate"] = o.Due.ToString("yyyy-MM-dd"), ["shipvia"] = o.Via })
                });
            }
            if (name != "picking-detail")
                return Results.NotFound();
            columns.InsertRange(0, [new("order", "Order", "text", "Order", false), new("item", "Item", "text", "Order", false)]);
            columns.Add(new("qty", "Quantity", "qty", "Order", true));
            return Results.Ok(new
            {
                columns,
                rows = rows.Select(r => new Dictionary<string, object>
                {
                    ["order"] = r.o.Order, ["item"] = r.l.Item, ["soldto"] = r.o.SoldTo,
                    ["shipdate"] = r.o.Due.ToString("yyyy-MM-dd"), ["shipvia"] = r.o.Via, ["qty"] = r.l.Qty
                })
            });
        });

        // A picking job: kept as picking/<reference>.json in the file store.
        app.MapPost("/pl/picking/export", async (List<JsonElement> jobs) =>
        {
            var references = new List<string>();
            foreach (var job in jobs)
            {
                var reference = job.TryGetProperty("referenceNumber", out var r) ? r.GetString() : null;
                if (string.IsNullOrWhiteSpace(reference) || reference.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    return Results.Ok(new { success = false, message = "A picking job needs a reference number" });
                Directory.CreateDirectory(Path.Combine(store, "picking"));
                await File.WriteAllTextAsync(Path.Combine(store, "picking", reference + ".json"), job.GetRawText());
                references.Add(reference);
            }
            return Results.Ok(new { success = true, message = $"Picking job {string.Join(", ", references)} exported" });
        }).DisableAntiforgery();
    }
}
