/*
 * Renders the report cells as absolutely positioned spans in one container, with pixel offsets
 * taken from each cell's line and column. The highest line number sets the container height. A
 * click raises SelectedChanged with the cell's key, so a parent can bind Selected two-way.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using zalvoTro.Report.Helpers;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Report.Components;

// The report's layout as the ERP prints it: each cell at its line (FX4) and column (FX5), coloured by its part (KD3),
// framed when it is mapped (Anchors); a click selects the cell.
public class ReportAbsoluteLayout : ComponentBase
{
    [Parameter] public ReportDefinitions ReportDefinitions { get; set; } = new();
    [Parameter] public IEnumerable<string> Anchors { get; set; } = [];
    [Parameter] public string? Selected { get; set; }
    [Parameter] public EventCallback<string> SelectedChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var cells = ReportDefinitions.reportDefinition;
        // Lines that don't parse count as 0, and an empty list yields one line; for example, a
        // highest FX4 of "12" gives 13 lines, so 13*22+10 = 296px.
        int lines = cells.Select(d => int.TryParse(d.FX4, out var r) ? r : 0).DefaultIfEmpty(0).Max() + 1;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "report-layout");
        builder.AddAttribute(2, "style", $"position:relative;font-family:monospace;height:{lines * 22 + 10}px;min-width:900px");
        foreach (var cell in cells)
        {
            var key = cell.CELL.ToString();
            // A failed parse leaves 0, which puts the cell at the top or left edge.
            int.TryParse(cell.FX4, out var row);
            int.TryParse(cell.FX5, out var column);
            var mapped = Anchors.Contains(key);
            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "report-layout-cell");
            builder.AddAttribute(5, "title", $"{key}: {cell.Description} ({cell.KD1}/{cell.KD3})");
            builder.AddAttribute(6, "style", $"position:absolute;top:{row * 22}px;left:{column * 9}px;background-color:{Kd3ColorHelper.GetKd3Color(cell.KD3)};"
                + $"border:{(mapped ? "2px solid #1e88e5" : "1px dotted #999")};font-weight:{(key == Selected ? "bold" : "normal")};cursor:pointer;padding:0 2px");
            // Each click sends the key captured for its own cell.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedChanged.InvokeAsync(key)));
            // A blank TXT falls back to the key, so the cell keeps visible, clickable content.
            builder.AddContent(8, string.IsNullOrWhiteSpace(cell.TXT) ? key : cell.TXT);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
