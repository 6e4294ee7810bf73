/*
 * Builds the mapping tab of the report configuration page with RenderTreeBuilder code instead of
 * Razor markup. RenderMappingTab is the entry point: it shows a warning alert only when the last
 * mapping validation failed, then a toolbar, the filterable MappingRow table, an input with run,
 * reset and clear buttons, and a summary panel. Each section is a separate render method handed
 * over as a RenderFragment, so it runs when MudBlazor renders that child content. The m-prefixed
 * properties are expression-bodied aliases over fields of the same partial class, so every render
 * reads the current selection, rows, settings and lock state. Text is looked up through Translate,
 * and the validation text gets the error count put into its {0} placeholder.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using zalvoTro.Report.Models;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Report.Pages;

public partial class Report_Config : ComponentBase, IDisposable
{
    /// <summary>
    /// Only read here: while true the run button is disabled, so RunMappingAsync cannot be started
    /// again from this tab.
    /// </summary>
    private bool mBusy;

    /// <summary>
    /// Evaluated on each access, so a change to selectedReport is seen by the next render or click
    /// without any copying.
    /// </summary>
    private ReportNode? mSelectedNode => selectedReport;

    private MappingValidationResult? mMappingValidation => mappingValidation;

    /// <summary>
    /// Returns the same list object the table receives as Items, so changes made through Rows show
    /// up on the next render.
    /// </summary>
    private List<MappingRow> mMappingRows => Rows;

    /// <summary>
    /// Bound both ways to the text field below; it starts as {} rather than empty.
    /// </summary>
    private string mSqlParamsInput = "{}";

    /// <summary>
    /// Text used by the table's Filter predicate; an empty value lets every row through.
    /// </summary>
    private string mSearchFilter = "";

    private PluginSettings.Settings mSettings => currentSettings;

    /// <summary>
    /// Together with mUnlockedWhich, its count drives the badge on the lock button in the toolbar.
    /// </summary>
    private Dictionary<string, LockedDialogAnswer> mLockedAnswers => _lockedDialogAnswers;

    private HashSet<string> mUnlockedWhich => dialogUnLock;

    private void OnSearchFilterChanged(string v)
    {
        mSearchFilter = v;
    }

    /// <summary>
    /// The RenderDefinition methods below only render a caption, header cells and a pager and are
    /// not called from RenderMappingTab.
    /// </summary>
    private void RenderDefinitionsCaption(RenderTreeBuilder b)
    {
        b.AddContent(0, Translate(""));
    }

    private void RenderDefinitionHeader(RenderTreeBuilder b)
    {
        // Each key becomes one translated MudTh header cell, in array order.
        var keys = new[] { "", "", "", "", "", "", "", "", "", "", "" };
        foreach (var key in keys)
        {
            b.OpenComponent<MudTh>(0);
            b.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(0, Translate(key))));
            b.CloseComponent();
        }
        // A separate trailing header cell with its own style, added after the translated keys.
        b.OpenComponent<MudTh>(2);
        b.AddComponentParameter(3, "Style", "");
        b.AddAttribute(4, "ChildContent", (RenderFragment)(t => t.AddContent(0, Translate(""))));
        b.CloseComponent();
    }

    private void RenderDefinitionPager(RenderTreeBuilder b)
    {
        b.OpenComponent<MudTablePager>(0);
        b.AddComponentParameter(1, "RowsPerPageString", Translate(""));
        b.AddComponentParameter(2, "InfoFormat", Translate(""));
        // Page sizes the user can pick in the pager dropdown.
        b.AddComponentParameter(3, "PageSizeOptions", new int[] { 10, 25, 50, 100 });
        b.CloseComponent();
    }

    private void RenderMappingTabLabel(RenderTreeBuilder b)
    {
        b.AddContent(0, Translate(""));
    }

    private void RenderMappingTab(RenderTreeBuilder b)
    {
        // The alert is skipped both when no validation has run (null) and when it passed, so
        // RenderValidationAlert only runs with a non-null result.
        if (mMappingValidation != null && !mMappingValidation.IsValid)
        {
            b.OpenComponent<MudAlert>(0);
            b.AddComponentParameter(1, "Severity", Severity.Warning);
            b.AddComponentParameter(2, "Class", "");
            b.AddAttribute(3, "ChildContent", (RenderFragment)RenderValidationAlert);
            b.CloseComponent();
        }

        b.OpenComponent<MudPaper>(4);
        b.AddComponentParameter(5, "Class", "");
        b.AddComponentParameter(6, "Elevation", 1);
        b.AddAttribute(7, "ChildContent", (RenderFragment)RenderMappingToolbar);
        b.CloseComponent();

        // Table display options come from the plugin settings, read again on every render.
        b.OpenComponent<MudTable<MappingRow>>(8);
        b.AddComponentParameter(9, "Items", mMappingRows);
        b.AddComponentParameter(10, "Hover", mSettings.Config.GridHover);
        b.AddComponentParameter(11, "Dense", mSettings.Config.GridDense);
        b.AddComponentParameter(12, "Bordered", mSettings.Config.GridBordered);
        b.AddComponentParameter(13, "Striped", mSettings.Config.GridStriped);
        // Receives each row and its index and returns the CSS class for that row.
        b.AddComponentParameter(14, "RowClassFunc", new Func<MappingRow, int, string>(MappingRowClass));
        b.AddComponentParameter(15, "HeaderContent", (RenderFragment)RenderMappingHeader);
        b.AddComponentParameter(16, "RowTemplate", (RenderFragment<MappingRow>)RenderMappingRow);
        // A row stays visible when the filter is empty or when its Cell, Text, Source and Title,
        // joined with spaces, contain the filter text ignoring case. For example, a filter of
        // total matches a Title of Grand TOTAL, and A1 Sum can match Cell A1 followed by Text Sum
        // because of the joining space.
        b.AddComponentParameter(46, "Filter", new Func<MappingRow, bool>(row => string.IsNullOrEmpty(mSearchFilter) || $"{row.Cell} {row.Text} {row.Source} {row.Title}".Contains(mSearchFilter, StringComparison.OrdinalIgnoreCase)));
        b.CloseComponent();

        b.OpenElement(17, "div");
        b.AddAttribute(18, "class", "");

        b.OpenComponent<MudTextField<string>>(19);
        b.AddComponentParameter(20, "Label", Translate(""));
        b.AddComponentParameter(21, "Value", mSqlParamsInput);
        // A callback created with this as receiver makes the component re-render after the value
        // is stored.
        b.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, v => mSqlParamsInput = v));
        b.CloseComponent();

        b.OpenComponent<MudButton>(23);
        b.AddComponentParameter(24, "StartIcon", "");
        b.AddComponentParameter(25, "Variant", Variant.Filled);
        b.AddComponentParameter(26, "Color", Color.Primary);
        b.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RunMappingAsync));
        // Greyed out while mBusy is true.
        b.AddComponentParameter(28, "Disabled", mBusy);
        b.AddAttribute(29, "ChildContent", (RenderFragment)RenderRunButtonContent);
        b.CloseComponent();

        b.OpenComponent<MudButton>(30);
        b.AddComponentParameter(31, "StartIcon", "");
        b.AddComponentParameter(32, "Variant", Variant.Filled);
        b.AddComponentParameter(33, "Color", Color.Warning);
        // Passes selectedReport as it is at click time, not as it was when the tab was rendered.
        b.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ResetMappingAsync(selectedReport)));
        b.AddAttribute(35, "ChildContent", (RenderFragment)RenderResetButtonContent);
        b.CloseComponent();

        b.OpenComponent<MudButton>(36);
        b.AddComponentParameter(37, "StartIcon", "");
        b.AddComponentParameter(38, "Color", Color.Error);
        b.AddComponentParameter(39, "Variant", Variant.Filled);
        b.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearMappingAsync));
        b.AddAttribute(41, "ChildContent", (RenderFragment)RenderClearButtonContent);
        b.CloseComponent();

        b.CloseElement();

        // Summary panel rendered last, below the buttons.
        b.OpenComponent<MudPaper>(42);
        b.AddComponentParameter(43, "Class", "");
        b.AddComponentParameter(44, "Style", "");
        b.AddAttribute(45, "ChildContent", (RenderFragment)RenderMappingSummary);
        b.CloseComponent();
    }

    /// <summary>
    /// Only reached from RenderMappingTab after its null and IsValid check, so the null-forgiving
    /// access to mMappingValidation below relies on that order.
    /// </summary>
    private void RenderValidationAlert(RenderTreeBuilder b)
    {
        b.OpenComponent<MudText>(0);
        b.AddComponentParameter(1, "Typo", Typo.h6);
        b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(0, Translate(""))));
        b.CloseComponent();

        b.OpenComponent<MudText>(3);
        // Example: with 3 errors, every {0} in the translated text becomes 3.
        b.AddAttribute(4, "ChildContent", (RenderFragment)(t =>
            t.AddContent(0, Translate("").Replace("{0}", mMappingValidation!.Errors.Count.ToString()))));
        b.CloseComponent();

        b.OpenComponent<MudStack>(5);
        b.AddComponentParameter(6, "Row", true);
        b.AddComponentParameter(7, "Class", "");
        b.AddComponentParameter(8, "Spacing", 2);
        // Row stack with two small buttons: one runs RevalidateMappingAsync, the other
        // DismissValidationAsync.
        b.AddAttribute(9, "ChildContent", (RenderFragment)(s =>
        {
            s.OpenComponent<MudButton>(0);
            s.AddComponentParameter(1, "StartIcon", "");
            s.AddComponentParameter(2, "Color", Color.Primary);
            s.AddComponentParameter(3, "Variant", Variant.Filled);
            s.AddComponentParameter(4, "Size", Size.Small);
            s.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RevalidateMappingAsync));
            s.AddAttribute(6, "ChildContent", (RenderFragment)(t => t.AddContent(0, Translate(""))));
            s.CloseComponent();

            s.OpenComponent<MudButton>(7);
            s.AddComponentParameter(8, "StartIcon", "");
            s.AddComponentParameter(9, "Color", Color.Secondary);
            s.AddComponentParameter(10, "Variant", Variant.Filled);
            s.AddComponentParameter(11, "Size", Size.Small);
            s.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DismissValidationAsync));
            s.AddAttribute(13, "ChildContent", (RenderFragment)(t => t.AddContent(0, Translate(""))));
            s.CloseComponent();
        }));
        b.CloseComponent();
    }

    /// <summary>
    /// Toolbar row: refresh, edit node, the lock dialog button wrapped in a badge, and the search
    /// box.
    /// </summary>
    private void RenderMappingToolbar(RenderTreeBuilder b)
    {
        b.OpenComponent<MudButton>(0);
        b.AddComponentParameter(1, "StartIcon", "");
        b.AddComponentParameter(2, "Variant", Variant.Filled);
        b.AddComponentParameter(3, "Color", Color.Primary);
        b.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshMappingRows));
        b.AddAttribute(5, "ChildContent", (RenderFragment)(t => t.AddContent(0, Translate(""))));
        b.CloseComponent();

        b.OpenComponent<MudButton>(6);
        b.AddComponentParameter(7, "StartIcon", "");
        b.AddComponentParameter(8, "Variant", Variant.Filled);
        b.AddComponentParameter(9, "Color", Color.Tertiary);
        // The lambda reads mSelectedNode when clicked, so edits go to whatever node is selected at
        // that moment.
        b.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditNodeAsync(mSelectedNode)));
        b.AddAttribute(11, "ChildContent", (RenderFragment)(t => t.AddContent(0, Translate(""))));
        b.CloseComponent();

        b.OpenComponent<MudBadge>(12);
        // Shows the sum of both counts, e.g. 2 locked answers and 1 unlocked entry show 3.
        b.AddComponentParameter(13, "Content", mLockedAnswers.Count + mUnlockedWhich.Count);
        b.AddComponentParameter(14, "Color", Color.Warning);
        b.AddComponentParameter(15, "Overlap", true);
        // Hidden when both collections are empty, so a zero badge never appears.
        b.AddComponentParameter(16, "Visible", mLockedAnswers.Count > 0 || mUnlockedWhich.Count > 0);
        b.AddComponentParameter(17, "Class", "");
        b.AddAttribute(18, "ChildContent", (RenderFragment)(g =>
        {
            g.OpenComponent<MudButton>(0);
            g.AddComponentParameter(1, "StartIcon", "");
            g.AddComponentParameter(2, "Variant", Variant.Filled);
            g.AddComponentParameter(3, "Color", Color.Warning);
            // Like the edit button, the node is read at click time.
            g.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLockDialogAsync(mSelectedNode)));
            g.AddAttribute(5, "ChildContent", (RenderFragment)(t => t.AddContent(0, Translate(""))));
            g.CloseComponent();
        }));
        b.CloseComponent();

        b.OpenComponent<MudTextField<string>>(19);
        b.AddComponentParameter(20, "Value", mSearchFilter);
        // Updates mSearchFilter; the callback's re-render then runs the table's Filter again with
        // the new text.
        b.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<string>(this, OnSearchFilterChanged));
        b.AddComponentParameter(22, "Placeholder", Translate(nameof(ReportGeneratorText.ReportGenerator_Action_Search)));
        b.AddComponentParameter(23, "Adornment", Adornment.Start);
        b.AddComponentParameter(24, "AdornmentIcon", Icons.Material.Filled.Search);
        b.CloseComponent();
    }

    /// <summary>
    /// Header cells for the mapping table, in the same column order that RenderMappingRow is
    /// expected to use.
    /// </summary>
    private void RenderMappingHeader(RenderTreeBuilder b)
    {
        // Two translated titles followed by four columns whose headers come from separate render
        // methods.
        var cells = new RenderFragment[]
        {
            t => t.AddContent(0, Translate("")),
            t => t.AddContent(0, Translate("")),
            RenderMappingColumn1Header,
            RenderMappingColumn2Header,
            RenderMappingColumn3Header,
            RenderMappingColumn4Header,
        };
        foreach (var cell in cells)
        {
            b.OpenComponent<MudTh>(0);
            b.AddAttribute(1, "ChildContent", cell);
            b.CloseComponent();
        }
        // A last header cell with no content.
        b.OpenComponent<MudTh>(2);
        b.CloseComponent();
    }
}
