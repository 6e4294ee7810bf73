/*
 * Builds the report configuration page by hand with a RenderTreeBuilder instead of markup.
 * RenderRoot lays out a title, a header shown only while a report is selected, and a two-column
 * MudGrid. The left column holds the generator tree and the right panel; the right column holds
 * buttons, loading, map, mapping table and templates. Two end-anchored drawers, the dialog-answers
 * editor and three hidden file inputs follow. The helpers below emit the recursive tree items, the
 * cells of each mapping row and the summary button bar. Their change callbacks write straight back
 * into page fields or the row objects, and the next render reflects those values.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using zalvoTro.Report.Components;
using zalvoTro.Report.Helpers;
using zalvoTro.Report.Models;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Report.Pages;

// The render root (the page's markup, Report_Config.razor, renders it first): the render methods in their sequence
// order (title and header 3-32, the tree, tabs, definition and mapping tables 33-621, mapping editor, templates,
// loading 622-898, drawer 922-1012, help drawer 1013-1208), then the dialog-answer editor and the file inputs
// (import, Excel definitions, restore).
public partial class Report_Config
{
    /// <summary>
    /// Sequence numbers are fixed literals so that Blazor's diff matches frames across renders.
    /// Each conditional block keeps its own numbers, so a block that appears or disappears does not
    /// shift its siblings.
    /// </summary>
    private void RenderRoot(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(1);
        builder.AddComponentParameter(2, nameof(MudText.Typo), Typo.h4);
        builder.AddAttribute(3, nameof(MudText.ChildContent), (RenderFragment)RenderPageTitle);
        builder.CloseComponent();
        // The header exists only while a report is selected, so RenderSelectedReportHeader can
        // rely on selectedReport.
        if (selectedReport != null)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex align-center justify-space-between my-2");
            builder.AddContent(7, (RenderFragment)RenderSelectedReportHeader);
            builder.CloseElement();
        }
        // Both items take the full width (xs 12) on small screens. From md up they split the
        // 12-column grid 3 to 9.
        builder.OpenComponent<MudGrid>(33);
        builder.AddAttribute(34, nameof(MudGrid.ChildContent), (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(35);
            grid.AddComponentParameter(36, nameof(MudItem.xs), 12);
            grid.AddComponentParameter(37, nameof(MudItem.md), 3);
            grid.AddAttribute(38, nameof(MudItem.ChildContent), (RenderFragment)(item =>
            {
                item.OpenComponent<MudPaper>(39);
                item.AddComponentParameter(40, nameof(MudPaper.Class), "pa-2 report-tree");
                item.AddAttribute(41, nameof(MudPaper.ChildContent), RenderGeneratorTree());
                item.CloseComponent();
                // The right panel is added inside the same item after the tree paper, so it sits
                // below the tree in the narrow column.
                item.AddContent(42, RenderRightPanel());
            }));
            grid.CloseComponent();
            grid.OpenComponent<MudItem>(43);
            grid.AddComponentParameter(44, nameof(MudItem.xs), 12);
            grid.AddComponentParameter(45, nameof(MudItem.md), 9);
            grid.AddAttribute(46, nameof(MudItem.ChildContent), (RenderFragment)(item =>
            {
                item.AddContent(47, RenderRightButtons());
                // loading and selectedReport are checked independently, so the loading paper can
                // show above the map and mapping table at the same time.
                if (loading)
                {
                    item.AddContent(48, (RenderFragment)RenderLoadingPaper);
                }
                if (selectedReport != null)
                {
                    item.AddContent(49, RenderMap());
                    item.OpenComponent<MudPaper>(50);
                    item.AddComponentParameter(51, nameof(MudPaper.Class), "pa-2 mt-2 mapping-table");
                    item.AddAttribute(52, nameof(MudPaper.ChildContent), (RenderFragment)RenderMappingTab);
                    item.CloseComponent();
                }
                // The templates panel is appended after everything else while openUploadDialog is
                // set.
                if (openUploadDialog)
                {
                    item.AddContent(53, (RenderFragment)RenderTemplatesPanel);
                }
            }));
            grid.CloseComponent();
        }));
        builder.CloseComponent();

        // Open is bound one way to cellsDrawerOpen. Closing through the overlay or anchor raises
        // OpenChanged, and SetDrawerOpen must update the field or the next render reopens the
        // drawer.
        builder.OpenComponent<MudDrawer>(915);
        builder.AddComponentParameter(916, nameof(MudDrawer.Open), cellsDrawerOpen);
        builder.AddComponentParameter(917, nameof(MudDrawer.OpenChanged), EventCallback.Factory.Create<bool>(this, SetDrawerOpen));
        builder.AddComponentParameter(918, nameof(MudDrawer.Anchor), Anchor.End);
        builder.AddComponentParameter(919, nameof(MudDrawer.Variant), DrawerVariant.Temporary);
        builder.AddComponentParameter(920, nameof(MudDrawer.Width), "420px");
        builder.AddAttribute(921, nameof(MudDrawer.ChildContent), (RenderFragment)RenderDrawerContent);
        builder.CloseComponent();

        // The help drawer uses the same bound-open pattern as the cells drawer, with its own flag,
        // handler and a 480px width.
        builder.OpenComponent<MudDrawer>(1013);
        builder.AddComponentParameter(1014, nameof(MudDrawer.Open), helpDrawerOpen);
        builder.AddComponentParameter(1015, nameof(MudDrawer.OpenChanged), EventCallback.Factory.Create<bool>(this, SetHelpOpen));
        builder.AddComponentParameter(1016, nameof(MudDrawer.Anchor), Anchor.End);
        builder.AddComponentParameter(1017, nameof(MudDrawer.Variant), DrawerVariant.Temporary);
        builder.AddComponentParameter(1018, nameof(MudDrawer.Width), "480px");
        builder.AddAttribute(1021, nameof(MudDrawer.ChildContent), (RenderFragment)HelpDrawerContent);
        builder.CloseComponent();

        // ReportDialogAnswers receives the page instance itself, so it reads and writes the page's
        // state directly rather than through its own parameters.
        builder.OpenComponent<MudDialog>(1209);
        builder.AddComponentParameter(1210, nameof(MudDialog.Visible), dialogEditorOpen);
        builder.AddComponentParameter(1211, nameof(MudDialog.VisibleChanged), EventCallback.Factory.Create<bool>(this, SetDialogVisible));
        builder.AddComponentParameter(1212, nameof(MudDialog.Options), new DialogOptions { MaxWidth = MaxWidth.Medium, FullWidth = true, CloseButton = true });
        builder.AddAttribute(1213, nameof(MudDialog.DialogContent), (RenderFragment)(content =>
        {
            content.OpenComponent<ReportDialogAnswers>(1214);
            content.AddComponentParameter(1215, nameof(ReportDialogAnswers.Page), this);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        // Each call emits one hidden input. The id is what the browser script opens by, and the
        // accept value filters the file picker to .json or .xlsx.
        HiddenFileInput(builder, 1216, "report-config-import", ".json", OnMappingFileSelected);
        HiddenFileInput(builder, 1221, "report-config-excel", ".xlsx", OnExcelDefinitionsSelected);
        HiddenFileInput(builder, 1226, "report-config-restore", ".json", OnRestoreFileSelected);
    }

    // a hidden InputFile that report-config.js opens by its id
    private void HiddenFileInput(RenderTreeBuilder builder, int sequence, string id, string accept, Func<InputFileChangeEventArgs, Task> onChange)
    {
        // The region gives the inner sequence numbers 0 to 4 their own scope, so the three calls
        // reuse them without clashing. The outer numbers 1216, 1221 and 1226 keep the regions
        // apart.
        builder.OpenRegion(sequence);
        builder.OpenComponent<InputFile>(0);
        builder.AddAttribute(1, "id", id);
        builder.AddAttribute(2, "accept", accept);
        builder.AddAttribute(3, "hidden", true);
        builder.AddComponentParameter(4, nameof(InputFile.OnChange), EventCallback.Factory.Create(this, onChange));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    // ---- the tree items, mapping rows, chips and buttons the render methods call
    private RenderFragment RenderTreeItem(ReportNode node) => b =>
    {
        // Keying by the node object lets the diff match items by identity when children are
        // reordered or replaced, instead of by position.
        b.OpenComponent<MudTreeViewItem<ReportNode>>(0);
        b.SetKey(node);
        b.AddComponentParameter(1, nameof(MudTreeViewItem<ReportNode>.Value), node);
        b.AddComponentParameter(2, nameof(MudTreeViewItem<ReportNode>.Text), NodeText(node));
        b.AddComponentParameter(3, nameof(MudTreeViewItem<ReportNode>.Expanded), node.IsExpanded);
        // Expansion state is stored on the node itself, so it survives re-renders and rebuilding
        // of the reportTree root.
        b.AddComponentParameter(4, nameof(MudTreeViewItem<ReportNode>.ExpandedChanged), EventCallback.Factory.Create<bool>(this, expanded => node.IsExpanded = expanded));
        b.AddComponentParameter(5, nameof(MudTreeViewItem<ReportNode>.CanExpand), !node.IsLeaf);
        // A leaf with no FileName gets the Description icon and a leaf with a file gets the Map
        // icon; any non-leaf gets the Folder icon.
        b.AddComponentParameter(6, nameof(MudTreeViewItem<ReportNode>.Icon), node.IsLeaf ? (string.IsNullOrEmpty(node.FileName) ? Icons.Material.Filled.Description : Icons.Material.Filled.Map) : Icons.Material.Filled.Folder);
        if (!node.IsLeaf)
        {
            b.AddAttribute(7, nameof(MudTreeViewItem<ReportNode>.ChildContent), (RenderFragment)(cc =>
            {
                // Children render recursively through the same method. Only non-leaf nodes get
                // ChildContent, which matches CanExpand.
                foreach (var child in node.Children)
                    cc.AddContent(8, RenderTreeItem(child));
            }));
        }
        b.CloseComponent();
    };

    /// <summary>
    /// Leaf example: ReportId 12 and Name Sales give "12 Sales", or "12 Sales (s.json)" with a
    /// file. A nameless folder shows a translated label for the DataSet or Group ids, and its raw
    /// Id otherwise. A named folder shows "Id Name".
    /// </summary>
    private string NodeText(ReportNode node)
    {
        if (node.IsLeaf)
            return string.IsNullOrEmpty(node.FileName) ? $"{node.ReportId} {node.Name}" : $"{node.ReportId} {node.Name} ({node.FileName})";
        if (string.IsNullOrEmpty(node.Name))
            return node.NodeId == ReportNode.DataSetId ? Translate("ReportConfig.Tree.DataSets") : node.NodeId == ReportNode.GroupId ? Translate("ReportConfig.Tree.All") : node.Id;
        return $"{node.Id} {node.Name}";
    }

    /// <summary>
    /// Emits one table row: cell select, text, format select, three checkboxes and the action
    /// buttons. Text, format and checkbox edits write straight onto the MappingRow, while a cell
    /// change goes through SelectMappingCellAsync.
    /// </summary>
    private RenderFragment<MappingRow> RenderMappingRow => row => b =>
    {
        b.OpenComponent<MudTd>(0);
        b.AddAttribute(1, nameof(MudTd.ChildContent), (RenderFragment)(td =>
        {
            td.OpenComponent<MudSelect<string>>(2);
            td.AddComponentParameter(3, nameof(MudSelect<string>.Value), row.Cell);
            td.AddComponentParameter(4, nameof(MudSelect<string>.ValueChanged), EventCallback.Factory.Create<string>(this, value => SelectMappingCellAsync(value, row)));
            td.AddComponentParameter(5, nameof(MudSelect<string>.Dense), true);
            td.AddAttribute(6, nameof(MudSelect<string>.ChildContent), (RenderFragment)(items =>
            {
                // Only definitions with non-blank TXT are offered. DistinctBy keeps the first
                // definition for each CELL, so that one supplies the description and colour when
                // several share a cell.
                foreach (var definition in _reportDefinitions.reportDefinition.Where(d => !string.IsNullOrWhiteSpace(d.TXT)).DistinctBy(d => d.CELL))
                {
                    var cell = definition.CELL.ToString();
                    items.OpenComponent<MudSelectItem<string>>(7);
                    items.AddComponentParameter(8, nameof(MudSelectItem<string>.Value), cell);
                    // The option shows as a chip reading "cell - Description", coloured by the
                    // definition's KD3 value.
                    items.AddAttribute(9, nameof(MudSelectItem<string>.ChildContent), (RenderFragment)(text => RenderCellChip(text, cell + " - " + definition.Description, Kd3ColorHelper.GetKd3Color(definition.KD3))));
                    items.CloseComponent();
                }
            }));
            td.CloseComponent();
        }));
        b.CloseComponent();
        b.OpenComponent<MudTd>(10);
        b.AddAttribute(11, nameof(MudTd.ChildContent), (RenderFragment)(td =>
        {
            td.OpenComponent<MudTextField<string>>(12);
            td.AddComponentParameter(13, nameof(MudTextField<string>.Value), row.Text);
            td.AddComponentParameter(14, nameof(MudTextField<string>.ValueChanged), EventCallback.Factory.Create<string>(this, value => row.Text = value));
            td.CloseComponent();
        }));
        b.CloseComponent();
        b.OpenComponent<MudTd>(15);
        b.AddAttribute(16, nameof(MudTd.ChildContent), (RenderFragment)(td =>
        {
            td.OpenComponent<MudSelect<string>>(17);
            td.AddComponentParameter(18, nameof(MudSelect<string>.Value), row.Format);
            td.AddComponentParameter(19, nameof(MudSelect<string>.ValueChanged), EventCallback.Factory.Create<string>(this, value => row.Format = value));
            td.AddComponentParameter(20, nameof(MudSelect<string>.Dense), true);
            td.AddAttribute(21, nameof(MudSelect<string>.ChildContent), (RenderFragment)RenderFormatOptions);
            td.CloseComponent();
        }));
        b.CloseComponent();
        // Each flag gets its own table cell. The lambda is the only path back to the row, because
        // the checkbox receives a copy of the bool.
        RenderRowCheckBox(b, 22, row.NewLine, value => row.NewLine = value);
        RenderRowCheckBox(b, 23, row.Hold, value => row.Hold = value);
        RenderRowCheckBox(b, 24, row.Sum, value => row.Sum = value);
        b.OpenComponent<MudTd>(25);
        b.AddAttribute(26, nameof(MudTd.ChildContent), (RenderFragment)(td =>
        {
            // Each button calls a row method with this row as its argument, so the handlers locate
            // the row within Rows themselves.
            RenderRowButton(td, Icons.Material.Filled.ArrowUpward, "ReportConfig.Row.Up", () => MoveRowUp(row));
            RenderRowButton(td, Icons.Material.Filled.ArrowDownward, "ReportConfig.Row.Down", () => MoveRowDown(row));
            RenderRowButton(td, Icons.Material.Filled.VerticalAlignTop, "ReportConfig.Row.InsertBefore", () => InsertRowBefore(row));
            RenderRowButton(td, Icons.Material.Filled.VerticalAlignBottom, "ReportConfig.Row.InsertAfter", () => InsertRowAfter(row));
            RenderRowButton(td, Icons.Material.Filled.Delete, "ReportConfig.Row.Remove", () => RemoveRow(row));
        }));
        b.CloseComponent();
    };

    /// <summary>
    /// value is a copy taken at render time; changed is what stores the new state.
    /// </summary>
    private void RenderRowCheckBox(RenderTreeBuilder b, int sequence, bool value, Action<bool> changed)
    {
        b.OpenComponent<MudTd>(sequence);
        b.AddAttribute(sequence, nameof(MudTd.ChildContent), (RenderFragment)(td =>
        {
            td.OpenComponent<MudCheckBox<bool>>(0);
            td.AddComponentParameter(1, nameof(MudCheckBox<bool>.Value), value);
            td.AddComponentParameter(2, nameof(MudCheckBox<bool>.ValueChanged), EventCallback.Factory.Create<bool>(this, changed));
            td.CloseComponent();
        }));
        b.CloseComponent();
    }

    /// <summary>
    /// The title attribute is translated at render time and serves as the button's browser tooltip.
    /// </summary>
    private void RenderRowButton(RenderTreeBuilder b, string icon, string title, Action click)
    {
        b.OpenComponent<MudIconButton>(0);
        b.AddComponentParameter(1, nameof(MudIconButton.Icon), icon);
        b.AddComponentParameter(2, nameof(MudIconButton.Size), Size.Small);
        b.AddComponentParameter(3, nameof(MudIconButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, click));
        b.AddAttribute(4, "title", Translate(title));
        b.CloseComponent();
    }

    /// <summary>
    /// The colour string is inserted into the inline style unchanged.
    /// </summary>
    private void RenderCellChip(RenderTreeBuilder b, string label, string color)
    {
        b.OpenElement(0, "span");
        b.AddAttribute(1, "style", $"background-color:{color}");
        b.AddContent(2, label);
        b.CloseElement();
    }

    /// <summary>
    /// Value already holds "code label", so the option text needs no further formatting.
    /// </summary>
    private void RenderFormatOptionText(RenderTreeBuilder b, FormatOption option) => b.AddContent(0, option.Value);

    private RenderFragment<ReportRawFormat> RenderRawFormatRow => format => b =>
    {
        // The six fields come out as six cells in this fixed order, and AddContent renders each
        // object's string form.
        var values = new object[] { format.Row, format.Cell, format.Column, format.Source, format.Name, format.Value };
        foreach (var value in values)
        {
            b.OpenComponent<MudTd>(0);
            b.AddAttribute(1, nameof(MudTd.ChildContent), (RenderFragment)(td => td.AddContent(2, value)));
            b.CloseComponent();
        }
    };

    private void RenderUploadLabel(RenderTreeBuilder b) => b.AddContent(0, Translate("ReportConfig.Import"));
    private void RenderRunButtonContent(RenderTreeBuilder b) => b.AddContent(0, Translate("ReportConfig.Mapping.Generate"));
    private void RenderResetButtonContent(RenderTreeBuilder b) => b.AddContent(0, Translate("ReportConfig.Mapping.Reset"));

    /// <summary>
    /// The translated row-count text has "{0}" replaced by Rows.Count; if the text were "{0} rows",
    /// seven rows would show "7 rows". The synchronous AddMappingRow is wrapped to return a
    /// completed Task so that it fits the Func&lt;Task&gt; parameter.
    /// </summary>
    private void RenderMappingSummary(RenderTreeBuilder b)
    {
        b.OpenComponent<MudStack>(0);
        b.AddComponentParameter(1, nameof(MudStack.Row), true);
        b.AddComponentParameter(2, nameof(MudStack.Spacing), 2);
        b.AddAttribute(3, nameof(MudStack.ChildContent), (RenderFragment)(s =>
        {
            s.OpenComponent<MudText>(4);
            s.AddAttribute(5, nameof(MudText.ChildContent), (RenderFragment)(t => t.AddContent(6, Translate("ReportConfig.Mapping.Rows").Replace("{0}", Rows.Count.ToString()))));
            s.CloseComponent();
            RenderSummaryButton(s, 7, "ReportConfig.Row.Add", Color.Default, () => { AddMappingRow(); return Task.CompletedTask; });
            RenderSummaryButton(s, 8, "ReportConfig.Mapping.Validate", Color.Info, RevalidateMappingAsync);
            RenderSummaryButton(s, 9, "ReportConfig.Mapping.Save", Color.Primary, SaveMapping);
            RenderSummaryButton(s, 10, "ReportConfig.Mapping.Delete", Color.Error, DeleteMappingFile);
            // The Excel button asks report-config.js to open the hidden input with id
            // "report-config-excel" from RenderRoot, and choosing a file there runs
            // OnExcelDefinitionsSelected.
            RenderSummaryButton(s, 11, "ReportConfig.Mapping.Excel", Color.Default, () => JSRuntime.InvokeVoidAsync("reportConfig.openFile", "report-config-excel").AsTask());
        }));
        b.CloseComponent();
    }

    /// <summary>
    /// One button with the given colour and a translated caption; the click handler is awaited
    /// through the EventCallback.
    /// </summary>
    private void RenderSummaryButton(RenderTreeBuilder b, int sequence, string text, Color color, Func<Task> click)
    {
        b.OpenComponent<MudButton>(sequence);
        b.AddComponentParameter(sequence, nameof(MudButton.Variant), Variant.Outlined);
        b.AddComponentParameter(sequence, nameof(MudButton.Color), color);
        b.AddComponentParameter(sequence, nameof(MudButton.Size), Size.Small);
        b.AddComponentParameter(sequence, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, click));
        b.AddAttribute(sequence, nameof(MudButton.ChildContent), (RenderFragment)(t => t.AddContent(0, Translate(text))));
        b.CloseComponent();
    }

    // the format codes of a mapping row (ResolveFormat, GetFormatLabel)
    private List<FormatOption> formatOptions => new[] { a.ho.잮(), a.ho.잎(), a.ho.인(), "I", "=", "+", "-", "*", "/", "%", "Q", "F", "C", "V", "X", "0" }
        .Select(code => new FormatOption { Key = code, Value = code + " " + GetFormatLabel(null, code) }).ToList();

    // the mapped cells of the layout
    private IEnumerable<string> Masked() => Rows.Select(row => row.Cell).Where(cell => !string.IsNullOrEmpty(cell));

    // the mapping editor holds the mapping's note
    private string GetMappingText() => newFilterText ?? string.Empty;
    /// <summary>
    /// Setter counterpart of GetMappingText, which turns a null note into an empty string when it
    /// is read.
    /// </summary>
    private void UpdateMappingText(string value) => newFilterText = value;
}
