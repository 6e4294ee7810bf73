/*
 * Builds in C# rather than Razor markup the report configuration screen's sections: the generator
 * tree, a right-hand list of a generator's reports, the action menu and buttons, and the map view
 * with its definition and layout tabs. Each method returns a RenderFragment lambda that Blazor
 * runs on every render, so the output reflects the component's shared fields (selectedTreeNode,
 * menus, _reports, _reportDefinitions, selectedReport, Rows, definitionFilter, the drawer flags)
 * at that moment. User actions come back through EventCallbacks bound to this component; these
 * change those fields or call handler methods and then trigger a re-render that rebuilds these
 * fragments. The tree selection drives the right panel, and the loaded report definitions drive
 * both map tabs.
 */
using static AlriTec.ReportGenerator;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using PluginSettings;
using System.IO.Compression;
using System.Text.Json;
using zalvoTro.Report.Components;
using zalvoTro.Report.Models;
using ReportGenerator = zalvoTro.Report.Pages.ReportGeneratorText;

namespace zalvoTro.Report.Pages;

public partial class Report_Config : ComponentBase, IDisposable
{
    /// <summary>
    /// Renders the generator tree from menus. The highlighted node is whatever selectedTreeNode
    /// holds when the tree renders. A click hands the chosen node to OnSelectGeneratorAsync, and
    /// RenderRightPanel reads the node the page keeps selected.
    /// </summary>
    private RenderFragment RenderGeneratorTree() => c =>
    {
        c.OpenComponent<MudTreeView<ReportNode>>(0);
        c.AddComponentParameter(1, nameof(MudTreeView<ReportNode>.Hover), true);
        c.AddComponentParameter(2, nameof(MudTreeView<ReportNode>.SelectedValue), selectedTreeNode);
        // The callback is created with this component as receiver. After the handler finishes,
        // including any awaited work, the component re-renders, so the tree and right panel
        // reflect the new selection.
        c.AddComponentParameter(
            3,
            nameof(MudTreeView<ReportNode>.SelectedValueChanged),
            EventCallback.Factory.Create<ReportNode>(this, (node) => OnSelectGeneratorAsync(node)));
        // The explicit RenderFragment cast turns the lambda into the delegate type that
        // ChildContent expects when it is passed through AddAttribute.
        c.AddAttribute(4, nameof(MudTreeView<ReportNode>.ChildContent), (RenderFragment)(cc =>
        {
            // Every top-level node uses the same sequence number inside the loop. With no keys,
            // Blazor's diff matches items by position, so reordering menus reuses existing tree
            // items in order instead of moving them.
            foreach (var node in menus)
                cc.AddContent(5, RenderTreeItem(node));
        }));
        c.CloseComponent();
    };

    /// <summary>
    /// Renders the selected generator's report list. The "?.Any() == true" test yields nothing when
    /// no node is selected, when its Children is null, or when the list is empty, so a leaf or a
    /// cleared selection leaves the panel blank.
    /// </summary>
    private RenderFragment RenderRightPanel() => c =>
    {
        if (selectedTreeNode?.Children?.Any() == true)
        {
            // The paper's heading shows the node's Id and Name joined by " - ". For example, Id
            // "G1" and Name "Sales" render in bold as "G1 - Sales", followed by a line break.
            c.OpenComponent<MudPaper>(0);
            c.AddComponentParameter(1, nameof(MudPaper.Class), Classes.Background.SurfaceVariant);
            c.AddAttribute(2, nameof(MudPaper.ChildContent), (RenderFragment)(cc =>
            {
                cc.OpenElement(0, "b");
                cc.AddContent(1, selectedTreeNode.Id);
                cc.AddContent(2, " - ");
                cc.AddContent(3, selectedTreeNode.Name);
                cc.CloseElement();
                cc.AddMarkupContent(4, "<br />");
                cc.OpenComponent<MudList<ReportNode>>(5);
                cc.AddComponentParameter(6, nameof(MudList<ReportNode>.Dense), true);
                cc.AddAttribute(7, nameof(MudList<ReportNode>.ChildContent), (RenderFragment)(cc2 =>
                {
                    // The first list item is a static header row with no click handler. Its
                    // columns use the same widths as the data rows below, so labels line up with
                    // values.
                    cc2.OpenComponent<MudListItem<ReportNode>>(8);
                    cc2.AddComponentParameter(9, nameof(MudListItem<ReportNode>.Class), "");
                    cc2.AddComponentParameter(10, nameof(MudListItem<ReportNode>.Style), "");
                    cc2.AddAttribute(11, nameof(MudListItem<ReportNode>.ChildContent), (RenderFragment)(ccc =>
                    {
                        // Sequence numbers start again at 0 here because each nested
                        // RenderFragment is built separately into its child component. They only
                        // need to be unique and rising within one lambda, not across the whole
                        // page.
                        ccc.OpenComponent<MudGrid>(0);
                        ccc.AddAttribute(1, nameof(MudGrid.ChildContent), (RenderFragment)(cccc => 
                        {
                            cccc.OpenComponent<MudItem>(0);
                            // The MudGrid widths are 3, 3, 2, 2 and 2, which add up to the grid's
                            // 12 columns. The header and each row therefore fill exactly one line.
                            cccc.AddComponentParameter(1, nameof(MudItem.xs), 3);
                            cccc.AddAttribute(2, nameof(MudItem.ChildContent), (RenderFragment)(ccccc =>
                            {
                                ccccc.OpenElement(0, "span");
                                ccccc.AddContent(1, Lang(nameof(ReportGenerator.ReportGenerator_Report_ServiceConstantGenerated)));
                                ccccc.CloseElement();
                            }));
                            cccc.CloseComponent();

                            cccc.AddMarkupContent(3, "\n                                        ");

                            
                            cccc.OpenComponent<MudItem>(4);
                            cccc.AddComponentParameter(5, nameof(MudItem.xs), 3);
                            cccc.AddAttribute(6, nameof(MudItem.ChildContent), (RenderFragment)(ccccc =>
                            {
                                ccccc.OpenElement(0, "span");
                                ccccc.AddContent(1, Lang(nameof(ReportGenerator.ReportGenerator_Report_Description)));
                                ccccc.CloseElement();
                            }));
                            cccc.CloseComponent();

                            cccc.AddMarkupContent(7, "\n                                        ");
                            
                            cccc.OpenComponent<MudItem>(8);
                            cccc.AddComponentParameter(9, nameof(MudItem.xs), 2);
                            cccc.AddAttribute(10, nameof(MudItem.ChildContent), (RenderFragment)(ccccc =>
                            {
                                ccccc.OpenElement(0, "span");
                                ccccc.AddContent(1, Lang(nameof(ReportGenerator.ReportGenerator_Report_Template)));
                                ccccc.CloseElement();
                            }));
                            cccc.CloseComponent();
                            
                            cccc.AddMarkupContent(11, "\n                                        ");
                            
                            cccc.OpenComponent<MudItem>(12);
                            cccc.AddComponentParameter(13, nameof(MudItem.xs), 2);
                            cccc.AddAttribute(14, nameof(MudItem.ChildContent), (RenderFragment)(ccccc =>
                            {
                                ccccc.OpenElement(0, "span");
                                ccccc.AddContent(1, Lang(nameof(ReportGenerator.ReportGenerator_Report_Mapping)));
                                ccccc.CloseElement();
                            }));
                            cccc.CloseComponent();

                            cccc.AddMarkupContent(15, "\n                                        ");

                            
                            // The fifth column has no content. It reserves the last 2 of the 12
                            // columns so the header matches the data rows, whose fifth column is
                            // also empty.
                            cccc.OpenComponent<MudItem>(16);
                            cccc.AddComponentParameter(17, nameof(MudItem.xs), 2);
                            cccc.CloseComponent();
                        }));
                        ccc.CloseComponent();
                    }));
                    cc2.CloseComponent();

                    // Only children whose Generator equals the selected node's Id become rows. A
                    // child listed under this node but tagged with another generator is skipped.
                    foreach (var gi in selectedTreeNode.Children.Where(c => c.Generator == selectedTreeNode.Id))
                    {
                        // Finds the report file for this row. Only reports of the selected
                        // generator are kept, their Files lists are flattened, and the first file
                        // whose Id equals gi.NodeId is taken. A file with the same Id under
                        // another generator is therefore never picked, and mappingInfo is null
                        // when nothing matches.
                        var mappingInfo = _reports
                            .Where(c => c.Generator == selectedTreeNode.Id) // Must be same Generator
                            .SelectMany(c => c.Files) // Only Reports
                            .FirstOrDefault(c => c.Id == gi.NodeId);

                        // gi and mappingInfo are declared inside the loop, so each row's click
                        // lambda captures that row's own values and not the last iteration's.
                        cc2.OpenComponent<MudListItem<ReportNode>>(18);
                        // Clicking a row passes the matched file to OnEditItemAsync. The handler
                        // receives null when the lookup above found no file.
                        cc2.AddComponentParameter(19, nameof(MudListItem<ReportNode>.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditItemAsync(mappingInfo)));
                        cc2.AddAttribute(20, nameof(MudListItem<ReportNode>.ChildContent), (RenderFragment)(cc3 =>
                        {
                            cc3.OpenComponent<MudGrid>(0);
                            cc3.AddAttribute(1, nameof(MudGrid.ChildContent), (RenderFragment)(c => 
                            {
                                c.OpenComponent<MudItem>(0);
                                c.AddComponentParameter(1, nameof(MudItem.xs), 3);
                                c.AddAttribute(2, nameof(MudItem.ChildContent), (RenderFragment)(c2 =>
                                {
                                    c2.OpenElement(0, "span");
                                    // The first two columns show the child node's own Id and Name,
                                    // under the "constant generated" and "description" headers.
                                    c2.AddContent(1, gi.Id);
                                    c2.CloseElement();
                                }));
                                c.CloseComponent();

                                c.AddMarkupContent(3, "\n                                        ");
                                
                                c.OpenComponent<MudItem>(4);
                                c.AddComponentParameter(5, nameof(MudItem.xs), 3);
                                c.AddAttribute(6, nameof(MudItem.ChildContent), (RenderFragment)(c2 =>
                                {
                                    c2.OpenElement(0, "span");
                                    c2.AddContent(1, gi.Name);
                                    c2.CloseElement();
                                }));
                                c.CloseComponent();

                                c.AddMarkupContent(7, "\n                                        ");

                                c.OpenComponent<MudItem>(8);
                                c.AddComponentParameter(9, nameof(MudItem.xs), 2);
                                c.AddAttribute(10, nameof(MudItem.ChildContent), (RenderFragment)(c2 =>
                                {
                                    c2.OpenElement(0, "span");
                                    // A missing file shows "-" in place of its Title, and the same
                                    // fallback applies to FileName below. A row with no match
                                    // still renders and stays clickable.
                                    c2.AddContent(1, mappingInfo?.Title ?? "-");
                                    c2.CloseElement();
                                }));
                                c.CloseComponent();

                                c.AddMarkupContent(11, "\n                                        ");

                                c.OpenComponent<MudItem>(12);
                                c.AddComponentParameter(13, nameof(MudItem.xs), 2);
                                c.AddAttribute(14, nameof(MudItem.ChildContent), (RenderFragment)(c2 =>
                                {
                                    c2.OpenElement(0, "span");
                                    c2.AddContent(1, mappingInfo?.FileName ?? "-");
                                    c2.CloseElement();
                                }));
                                c.CloseComponent();

                                c.AddMarkupContent(15, "\n                                        ");
                                
                                c.OpenComponent<MudItem>(16);
                                c.AddComponentParameter(17, nameof(MudItem.xs), 2);
                                c.CloseComponent();
                            }));
                            cc3.CloseComponent();
                        }));
                        cc2.CloseComponent();
                    }
                }));
                cc.CloseComponent();
            }));
            c.CloseComponent();
        }
    };

    /// <summary>
    /// Renders the actions area: a heading, then a wrapping flex row holding the overflow menu and
    /// a row of buttons.
    /// </summary>
    private RenderFragment RenderRightButtons() => c =>
    {
        c.OpenComponent<MudText>(0);
        c.AddComponentParameter(1, nameof(MudText.Typo), Typo.h5);
        c.AddAttribute(2, nameof(MudText.ChildContent), (RenderFragment)(cc => cc.AddContent(0, Lang(nameof(ReportGenerator.ReportGenerator_Report_Actions)))));
        c.CloseComponent();

        c.AddMarkupContent(3, "<br />");

        c.OpenElement(4, "div");
        c.AddAttribute(5, "class", "d-flex gap-2 flex-wrap");

        // The whole menu is switched off when IsGeneratorMenuDisabled() returns true. Individual
        // items below can also be disabled on their own conditions while the menu is enabled.
        c.OpenComponent<MudMenu>(6);
        c.AddComponentParameter(7, nameof(MudMenu.Icon), Icons.Material.Filled.MoreVert);
        c.AddComponentParameter(8, nameof(MudMenu.AnchorOrigin), Origin.TopCenter);
        c.AddComponentParameter(9, nameof(MudMenu.TransformOrigin), Origin.TopCenter);
        c.AddComponentParameter(10, nameof(MudMenu.Disabled), IsGeneratorMenuDisabled());
        c.AddAttribute(11, nameof(MudMenu.ChildContent), (RenderFragment)(cc =>
        {
            cc.OpenComponent<MudMenuItem>(0);
            cc.AddComponentParameter(1, nameof(MudMenuItem.Icon), "");
            cc.AddComponentParameter(2, nameof(MudMenuItem.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMappingDownloadAsync()));
            // Downloading the map needs loaded rows. A null Rows and an empty Rows both disable
            // the item.
            cc.AddComponentParameter(3, nameof(MudMenuItem.Disabled), Rows is null || !Rows.Any());
            cc.AddAttribute(4, nameof(MudMenuItem.ChildContent), (RenderFragment)(ccc => ccc.AddContent(0, Lang(nameof(ReportGenerator.ReportGenerator_Report_Download_Map)))));
            cc.CloseComponent();

            cc.AddMarkupContent(5, "<hr />");

            cc.OpenComponent<MudMenuItem>(6);
            cc.AddComponentParameter(7, nameof(MudMenuItem.Icon), "");
            cc.AddComponentParameter(8, nameof(MudMenuItem.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => OnUploadMappingAsync()));
            // The upload item's content comes from RenderUploadLabel, passed as a method group
            // cast to RenderFragment. The item sets no Disabled parameter, so it is usable
            // whenever the menu is.
            cc.AddAttribute(9, nameof(MudMenuItem.ChildContent), (RenderFragment)RenderUploadLabel);
            cc.CloseComponent();

            cc.AddMarkupContent(10, "<hr />");

            cc.OpenComponent<MudMenuItem>(11);
            cc.AddComponentParameter(12, nameof(MudMenuItem.Icon), "");
            cc.AddComponentParameter(13, nameof(MudMenuItem.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDownloadCustomizedMappingAsync()));
            // Downloading the customized mapping is only offered once selectedReport is set.
            cc.AddComponentParameter(14, nameof(MudMenuItem.Disabled), selectedReport == null);
            cc.AddAttribute(15, nameof(MudMenuItem.ChildContent), (RenderFragment)(ccc => ccc.AddContent(0, Lang(nameof(ReportGenerator.ReportGenerator_Report_Download_Custom)))));
            cc.CloseComponent();

            cc.OpenComponent<MudMenuItem>(16);
            // Restore calls the browser-side reportConfig.openFile function through JS interop
            // with the identifier "report-config-restore". AsTask turns the returned ValueTask
            // into the Task the callback factory expects. No Disabled parameter is set.
            cc.AddComponentParameter(17, nameof(MudMenuItem.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => JSRuntime.InvokeVoidAsync("reportConfig.openFile", "report-config-restore").AsTask()));
            cc.AddAttribute(18, nameof(MudMenuItem.ChildContent), (RenderFragment)(ccc => ccc.AddContent(0, Lang("ReportConfig.Restore"))));
            cc.CloseComponent();
        }));
        c.CloseComponent();

        c.AddMarkupContent(12, "\n        ");

        // The buttons sit in one horizontal MudStack with spacing 1, beside the menu inside the
        // flex div.
        c.OpenComponent<MudStack>(13);
        c.AddComponentParameter(14, nameof(MudStack.Row), true);
        c.AddComponentParameter(15, nameof(MudStack.Spacing), 1);
        c.AddAttribute(16, nameof(MudStack.ChildContent), (RenderFragment)(cc =>
        {
            cc.OpenComponent<MudButton>(0);
            cc.AddComponentParameter(1, nameof(MudButton.StartIcon), "");
            cc.AddComponentParameter(2, nameof(MudButton.Variant), Variant.Filled);
            cc.AddComponentParameter(3, nameof(MudButton.Color), Color.Surface);
            // The Edit button delegates entirely to OnEditClick and has no disabled state.
            cc.AddComponentParameter(4, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditClick()));
            cc.AddAttribute(5, nameof(MudButton.ChildContent), (RenderFragment)(ccc => ccc.AddContent(0, Lang(nameof(ReportGenerator.ReportGenerator_Report_Edit)))));
            cc.CloseComponent();

            cc.AddMarkupContent(6, "\n            ");

            cc.OpenComponent<MudIconButton>(7);
            cc.AddComponentParameter(8, nameof(MudIconButton.Icon), Icons.Material.Filled.Help);
            cc.AddComponentParameter(9, nameof(MudIconButton.Variant), Variant.Outlined);
            cc.AddComponentParameter(10, nameof(MudIconButton.Color), Color.Info);
            // Flips helpDrawerOpen. Because this component is the callback's receiver, it
            // re-renders afterwards, so anything rendered from the flag is refreshed.
            cc.AddComponentParameter(11, nameof(MudIconButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => 
            {
                helpDrawerOpen = !helpDrawerOpen;
            }));
            // MudIconButton has no declared title parameter. MudBlazor components collect
            // unmatched attributes and put them on their root element, so this becomes the HTML
            // title tooltip, and the same holds for the two buttons below.
            cc.AddComponentParameter(12, "title", Lang(nameof(ReportGenerator.ReportGenerator_Action_Manual)));
            cc.CloseComponent();

            cc.OpenComponent<MudIconButton>(13);
            cc.AddComponentParameter(14, nameof(MudIconButton.Icon), Icons.Material.Filled.Palette);
            cc.AddComponentParameter(15, nameof(MudIconButton.Variant), Variant.Outlined);
            // Flips cellsDrawerOpen the same way the help button flips its flag.
            cc.AddComponentParameter(16, nameof(MudIconButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => cellsDrawerOpen = !cellsDrawerOpen));
            cc.AddComponentParameter(17, "title", Localize(LanguageKeys.cp_title));
            cc.CloseComponent();

            cc.OpenComponent<MudIconButton>(18);
            cc.AddComponentParameter(19, nameof(MudIconButton.Icon), Icons.Material.Filled.Assessment);
            cc.AddComponentParameter(20, nameof(MudIconButton.Variant), Variant.Outlined);
            // NavigateToReport is passed as a method group. EventCallback.Factory.Create has
            // overloads for handlers with and without arguments, synchronous or returning Task.
            cc.AddComponentParameter(21, nameof(MudIconButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToReport));
            cc.AddComponentParameter(22, "title", Lang("LABEL_BACK_TO_REPORT"));
            cc.CloseComponent();
        }));
        c.CloseComponent();

        c.CloseElement();
    };

    /// <summary>
    /// Renders the map view as two expansion panels: the report's definition and layout tabs, then
    /// the mapping editor.
    /// </summary>
    private RenderFragment RenderMap() => c =>
    {
        c.OpenComponent<MudExpansionPanels>(0);
        // MultiExpansion lets both panels stay open at once. Both also start expanded, so without
        // it opening one would collapse the other.
        c.AddComponentParameter(1, nameof(MudExpansionPanels.MultiExpansion), true);
        c.AddAttribute(2, nameof(MudExpansionPanels.ChildContent), (RenderFragment)(cc =>
        {
            cc.OpenComponent<MudExpansionPanel>(0);
            // The first panel's header text is selectedReportTitle, read at render time.
            cc.AddComponentParameter(1, nameof(MudExpansionPanel.Text), selectedReportTitle);
            cc.AddComponentParameter(2, nameof(MudExpansionPanel.Expanded), true);
            cc.AddAttribute(3, nameof(MudExpansionPanel.ChildContent), (RenderFragment)(ccc =>
            {            
                ccc.OpenComponent<MudPaper>(0);
                ccc.AddComponentParameter(1, nameof(MudPaper.Class), Classes.Background.SurfaceVariant);
                ccc.AddAttribute(2, nameof(MudPaper.ChildContent), (RenderFragment)(cccc =>
                {          
                    cccc.OpenComponent<MudTabs>(0);
                    cccc.AddComponentParameter(1, nameof(MudTabs.Elevation), 2);
                    cccc.AddComponentParameter(2, nameof(MudTabs.ApplyEffectsToContainer), true);
                    cccc.AddComponentParameter(3, nameof(MudTabs.Rounded), true);
                    cccc.AddComponentParameter(4, nameof(MudTabs.PanelClass), Classes.Background.Surface);
                    cccc.AddAttribute(5, nameof(MudTabs.ChildContent), (RenderFragment)(cccc =>
                    {
                        // The Definition tab shows the report's cells positioned by
                        // ReportAbsoluteLayout.
                        cccc.OpenComponent<MudTabPanel>(0);
                        cccc.AddComponentParameter(1, nameof(MudTabPanel.Text), Lang(nameof(ReportGenerator.ReportGenerator_Report_Tab_Definition)));
                        cccc.AddAttribute(2, nameof(MudTabPanel.ChildContent), (RenderFragment)(c =>
                        {
                            c.OpenElement(0, "div");
                            // These styles let a wide layout scroll sideways inside the tab
                            // instead of widening the page, with touch-friendly scrolling on
                            // WebKit.
                            c.AddAttribute(1, "style", "max-width: 100%; overflow-x: auto; -webkit-overflow-scrolling: touch; position: relative; padding: 5px");
                            c.AddAttribute(3, "class", "max-width: 100%; overflow-x: auto; -webkit-overflow-scrolling: touch; position: relative; padding: 5px");
                            // The layout is drawn only when _reportDefinitions, its
                            // reportDefinition list and at least one entry all exist. Otherwise
                            // the tab holds just the empty scroll container.
                            if (_reportDefinitions?.reportDefinition != null && _reportDefinitions.reportDefinition.Any())
                            {
                                c.OpenComponent<ReportAbsoluteLayout>(4);
                                c.AddComponentParameter(5, nameof(ReportAbsoluteLayout.ReportDefinitions), _reportDefinitions);
                                // The anchors come from Masked(), which is evaluated again on
                                // every render of this tab.
                                c.AddComponentParameter(6, nameof(ReportAbsoluteLayout.Anchors), Masked());
                                // Selected carries selectedCell down to the layout. A cell picked
                                // there comes back as a string and is handed to ToggleCell.
                                c.AddComponentParameter(7, nameof(ReportAbsoluteLayout.Selected), selectedCell);
                                c.AddComponentParameter(8, nameof(ReportAbsoluteLayout.SelectedChanged), EventCallback.Factory.Create<string>(this, value => 
                                {
                                    ToggleCell(value);
                                }));
                                c.CloseComponent();
                            }
                            c.CloseElement();
                        }));
                        cccc.CloseComponent();

                        cccc.AddMarkupContent(9, "\n                                        ");

                        cccc.OpenComponent<MudTabPanel>(10);
                        cccc.AddComponentParameter(11, nameof(MudTabPanel.Text), Lang(nameof(ReportGenerator.ReportGenerator_Report_Tab_Layout)));
                        cccc.AddAttribute(12, nameof(MudTabPanel.ChildContent), (RenderFragment)(c =>
                        {
                            // The Layout tab uses the same guard as the Definition tab. With no
                            // definitions it shows the info alert further down instead of a table.
                            if (_reportDefinitions?.reportDefinition != null && _reportDefinitions.reportDefinition.Any())
                            {
                                c.OpenComponent<MudTable<ReportDefinition>>(0);
                                c.AddComponentParameter(1, nameof(MudTable<ReportDefinition>.Items), _reportDefinitions.reportDefinition);
                                // The null-forgiving operators skip any check. currentSettings and
                                // its Config must already be set whenever definitions exist, or
                                // this render throws a NullReferenceException.
                                c.AddComponentParameter(2, nameof(MudTable<ReportDefinition>.Dense), currentSettings!.Config!.GridDense);
                                c.AddComponentParameter(3, nameof(MudTable<ReportDefinition>.Hover), currentSettings!.Config!.GridHover);
                                c.AddComponentParameter(4, nameof(MudTable<ReportDefinition>.Bordered), currentSettings!.Config!.GridBordered);
                                c.AddComponentParameter(5, nameof(MudTable<ReportDefinition>.Striped), currentSettings!.Config!.GridStriped);
                                c.AddComponentParameter(6, nameof(MudTable<ReportDefinition>.FixedHeader), true);
                                c.AddComponentParameter(7, nameof(MudTable<ReportDefinition>.Height), "");
                                // MudTable calls MatchFilter for each item and shows only those
                                // for which it returns true. The method is wrapped in
                                // Func<ReportDefinition, bool> to match the parameter type.
                                c.AddComponentParameter(8, nameof(MudTable<ReportDefinition>.Filter), new Func<ReportDefinition, bool>(MatchFilter));
                                // The toolbar holds the tab title on the left. MudSpacer takes the
                                // free width, which pushes the search field to the right edge.
                                c.AddAttribute(9, nameof(MudTable<ReportDefinition>.ToolBarContent), (RenderFragment)(t =>
                                {
                                    t.OpenComponent<MudText>(0);
                                    t.AddComponentParameter(1, nameof(MudText.Typo), Typo.h6);
                                    t.AddAttribute(2, nameof(MudText.ChildContent), (RenderFragment)(cc => cc.AddContent(0, Lang(nameof(ReportGenerator.ReportGenerator_Report_Tab_Layout)))));
                                    t.CloseComponent();

                                    t.AddMarkupContent(3, "\n                                                    ");

                                    t.OpenComponent<MudSpacer>(4);
                                    t.CloseComponent();

                                    t.AddMarkupContent(5, "\n                                                    ");

                                    t.OpenComponent<MudTextField<string>>(6);
                                    t.AddComponentParameter(7, nameof(MudTextField<string>.Placeholder), Lang(nameof(ReportGenerator.ReportGenerator_Action_Search)));
                                    t.AddComponentParameter(8, nameof(MudTextField<string>.Adornment), Adornment.Start);
                                    t.AddComponentParameter(9, nameof(MudTextField<string>.AdornmentIcon), Icons.Material.Filled.Search);
                                    t.AddComponentParameter(10, nameof(MudTextField<string>.IconSize), Size.Medium);
                                    t.AddComponentParameter(11, nameof(MudTextField<string>.Class), "email-search");
                                    // The search field is bound one way through Value and
                                    // ValueChanged. Typing stores the text in definitionFilter,
                                    // and the re-render that follows the callback runs the table's
                                    // filter again.
                                    t.AddComponentParameter(12, nameof(MudTextField<string>.Value), definitionFilter);
                                    t.AddComponentParameter(13, nameof(MudTextField<string>.ValueChanged), EventCallback.Factory.Create<string>(this, (v) => definitionFilter = v));
                                    t.CloseComponent();
                                }));
                                // The header columns use the same widths (3, 3, 2, 2, 2) as the
                                // row template, so each label sits over its value.
                                c.AddAttribute(10, nameof(MudTable<ReportDefinition>.HeaderContent), (RenderFragment)(c =>
                                {
                                    // Sequence numbers such as 399, 400 and 405 are not
                                    // consecutive, but they rise within each lambda, which is all
                                    // the Blazor diff needs.
                                    c.OpenComponent<MudGrid>(399);
                                    c.AddAttribute(400, nameof(MudGrid.ChildContent), (RenderFragment)(c =>
                                    {
                                        c.OpenComponent<MudItem>(405);
                                        c.AddComponentParameter(406, nameof(MudItem.xs), 3);
                                        c.AddAttribute(407, nameof(MudItem.ChildContent), (RenderFragment)(c =>
                                        {
                                            c.OpenElement(408, "span");
                                            c.AddContent(409, Lang(nameof(ReportGenerator.ReportGenerator_Report_ServiceConstant)));
                                            c.CloseElement();
                                        }));
                                        c.CloseComponent();

                                        c.AddMarkupContent(452, "\n                                                            ");

                                        c.OpenComponent<MudItem>(455);
                                        c.AddComponentParameter(456, nameof(MudItem.xs), 3);
                                        c.AddAttribute(457, nameof(MudItem.ChildContent), (RenderFragment)(c =>
                                        {
                                            c.OpenElement(458, "span");
                                            c.AddContent(459, Lang(nameof(ReportGenerator.ReportGenerator_Report_Description)));
                                            c.CloseElement();
                                        }));
                                        c.CloseComponent();

                                        c.AddMarkupContent(514, "\n                                                            ");

                                        c.OpenComponent<MudItem>(517);
                                        c.AddComponentParameter(518, nameof(MudItem.xs), 2);
                                        c.AddAttribute(519, nameof(MudItem.ChildContent), (RenderFragment)(c =>
                                        {
                                            c.OpenElement(520, "span");
                                            c.AddContent(521, Lang(nameof(ReportGenerator.ReportGenerator_Report_Template)));
                                            c.CloseElement();
                                        }));
                                        c.CloseComponent();

                                        c.AddMarkupContent(608, "\n                                                            ");

                                        c.OpenComponent<MudItem>(611);
                                        c.AddComponentParameter(612, nameof(MudItem.xs), 2);
                                        c.AddAttribute(613, nameof(MudItem.ChildContent), (RenderFragment)(c =>
                                        {
                                            c.OpenElement(614, "span");
                                            c.AddContent(615, Lang(nameof(ReportGenerator.ReportGenerator_Report_Mapping)));
                                            c.CloseElement();
                                        }));
                                        c.CloseComponent();

                                        c.AddMarkupContent(702, "\n                                                            ");

                                        c.OpenComponent<MudItem>(705);
                                        c.AddComponentParameter(706, nameof(MudItem.xs), 2);
                                        c.AddAttribute(707, nameof(MudItem.ChildContent), (RenderFragment)(c =>
                                        {
                                            c.OpenElement(708, "span");
                                            c.AddContent(709, Lang(nameof(ReportGenerator.ReportGenerator_Report_File_Generated)));
                                            c.CloseElement();
                                        }));
                                        c.CloseComponent();
                                    }));
                                    c.CloseComponent();
                                }));
                                // RowTemplate is a RenderFragment<ReportDefinition>. The table
                                // calls it once per visible row with that row's item as context,
                                // and the inner lambda builds the row's markup.
                                c.AddAttribute(11, nameof(MudTable<ReportDefinition>.RowTemplate), (RenderFragment<ReportDefinition>)(context => c =>
                                {
                                    c.OpenComponent<MudGrid>(405);
                                    c.AddAttribute(409, nameof(MudGrid.ChildContent), (RenderFragment)(c =>
                                    {
                                        c.OpenComponent<MudItem>(3);
                                        c.AddComponentParameter(4, nameof(MudItem.xs), 3);
                                        c.AddAttribute(5, nameof(MudItem.ChildContent), (RenderFragment)(c =>
                                        {
                                            c.OpenElement(6, "span");
                                            // The columns show CELL, Description and TXT directly,
                                            // followed by the two joined groups.
                                            c.AddContent(7, context.CELL);
                                            c.CloseElement();
                                        }));
                                        c.CloseComponent();

                                        c.AddMarkupContent(400, "\n                                                            ");

                                        c.OpenComponent<MudItem>(401);
                                        c.AddComponentParameter(402, nameof(MudItem.xs), 3);
                                        c.AddAttribute(403, nameof(MudItem.ChildContent), (RenderFragment)(c =>
                                        {
                                            c.OpenElement(404, "span");
                                            c.AddContent(405, context.Description);
                                            c.CloseElement();
                                        }));
                                        c.CloseComponent();

                                        c.AddMarkupContent(406, "\n                                                            ");

                                        c.OpenComponent<MudItem>(407);
                                        c.AddComponentParameter(408, nameof(MudItem.xs), 2);
                                        c.AddAttribute(409, nameof(MudItem.ChildContent), (RenderFragment)(c =>
                                        {
                                            c.OpenElement(410, "span");
                                            c.AddContent(411, context.TXT);
                                            c.CloseElement();
                                        }));
                                        c.CloseComponent();

                                        c.AddMarkupContent(412, "\n                                                            ");

                                        c.OpenComponent<MudItem>(413);
                                        c.AddComponentParameter(414, nameof(MudItem.xs), 2);
                                        c.AddAttribute(415, nameof(MudItem.ChildContent), (RenderFragment)(c =>
                                        {
                                            c.OpenElement(416, "span");
                                            // KD1 to KD6 are joined with single spaces. A null
                                            // value counts as empty, but its separator stays: "A",
                                            // null, "B", null, null, null gives "A  B" followed by
                                            // three trailing spaces.
                                            c.AddContent(417, string.Join(" ", context.KD1, context.KD2, context.KD3, context.KD4, context.KD5, context.KD6));
                                            c.CloseElement();
                                        }));
                                        c.CloseComponent();

                                        c.AddMarkupContent(418, "\n                                                            ");

                                        c.OpenComponent<MudItem>(419);
                                        c.AddComponentParameter(420, nameof(MudItem.xs), 2);
                                        c.AddAttribute(421, nameof(MudItem.ChildContent), (RenderFragment)(c =>
                                        {
                                            c.OpenElement(422, "span");
                                            // FX1 to FX6 are joined the same way as the KD values.
                                            // Missing entries leave extra spaces, not gaps in the
                                            // column.
                                            c.AddContent(423, string.Join(" ", context.FX1, context.FX2, context.FX3, context.FX4, context.FX5, context.FX6));
                                            c.CloseElement();
                                        }));
                                        c.CloseComponent();
                                    }));
                                    c.CloseComponent();
                                }));
                                // Paging controls come from RenderTablePager, passed as a method
                                // group cast to RenderFragment.
                                c.AddAttribute(12, nameof(MudTable<ReportDefinition>.PagerContent), (RenderFragment)RenderTablePager);
                                c.CloseComponent();
                            }
                            else
                            {
                                // Shown when there are no report definitions. The tab then
                                // displays the localized "no data" message at Info severity.
                                c.OpenComponent<MudAlert>(13);
                                c.AddComponentParameter(14, nameof(MudAlert.Severity), Severity.Info);
                                c.AddAttribute(15, nameof(MudAlert.ChildContent), (RenderFragment)(cc => cc.AddContent(0, Lang(nameof(ReportGenerator.ReportGenerator_Report_NoData)))));
                                c.CloseComponent();
                            }
                        }));
                        cccc.CloseComponent();
                    }));
                    cccc.CloseComponent();
                }));
                ccc.CloseComponent();
            }));
            cc.CloseComponent();

            cc.AddMarkupContent(4, "\n        ");

            // The second panel is initially expanded and draws its body with RenderMappingEditor,
            // independently of the tabs above.
            cc.OpenComponent<MudExpansionPanel>(5);
            cc.AddComponentParameter(6, nameof(MudExpansionPanel.Text), Lang(""));
            cc.AddComponentParameter(7, nameof(MudExpansionPanel.Expanded), true);
            cc.AddAttribute(8, nameof(MudExpansionPanel.ChildContent), (RenderFragment)RenderMappingEditor);
            cc.CloseComponent();
        }));
        c.CloseComponent();
    };
}
