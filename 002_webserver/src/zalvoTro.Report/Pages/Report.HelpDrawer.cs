/*
 * Builds the render-tree parts of the report page for the filter-chip panel above the data grid
 * pager and for the help drawer. These are methods of a nested RenderScope that reads and writes
 * state on the owning Report through Page. Each method writes frames into the RenderTreeBuilder it
 * receives. Child content is passed to MudBlazor components as RenderFragment delegates that point
 * back at other methods here, so rendering flows from RenderPagerContent or RenderHelpDrawer down
 * through the nested methods. Most of these delegates are created once, stored in fields and
 * reused on later renders. ToggleFilterPanel and SetHelpDrawerOpen change flags on Page that the
 * next render reads.
 */
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Plugin.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace zalvoTro.Report.Pages
{
    public partial class Report : ComponentBase, IDisposable
    {
        private sealed partial class RenderScope
        {
            /// <summary>
            /// Writes the value Page.Localize returns for this path-like key as one text frame.
            /// AddContent escapes it, so it appears as text rather than as an image or markup.
            /// </summary>
            internal void RenderImagePathText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(477, Page.Localize("/_content/CustomDataGrid/80.8f8527.png"));
            }
            /// <summary>
            /// Renders the optional filter-chip panel followed by the grid pager. The integer
            /// passed with each builder call is a fixed sequence number that Blazor uses to match
            /// frames between renders, so each call site must keep its own constant value.
            /// </summary>
            internal void RenderPagerContent(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                // The chip panel is added only when at least one column filter exists. With an
                // empty filter collection, only the pager below is rendered.
                if (Enumerable.Any<ColumnFilter>((IEnumerable<zalvoTro.Report.Models.ColumnFilter>)Page.columnFilters))
                {
                    c.OpenComponent<MudBlazor.MudPaper>(512);
                    c.AddComponentParameter(513, "Class", (object)"d-flex gap-4 pa-4 ma-5");
                    // TypeCheck only fixes the static type of the value handed to the component.
                    // The paper is drawn flat, with elevation 0.
                    c.AddComponentParameter(514, "Elevation", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
                    c.AddComponentParameter(515, "Style", (object)"flex-wrap: wrap;");
                    // The fragment is built on first use and kept in the field. Later renders
                    // reuse the same delegate instead of allocating a new one each time.
                    c.AddAttribute(516, "ChildContent", (MulticastDelegate)(filterChipsPanelFragment ?? (filterChipsPanelFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderFilterChipsPanel))));
                    c.CloseComponent();
                }
                // The pager is always emitted, whether or not the panel above was. Its arguments
                // pair sequence numbers with values: the literal "Progress", two localized strings
                // and Page.pageSizeOptions, with DynamicRow as the generic row type.
                global::zalvoTro.ReportTypeInference.CreateMudDataGridPager<Report.DynamicRow>(c, 563, (Report.DynamicRow)null, 564, (object)"Progress", 565, Page.Localize("SubGrid"), 566, Page.Localize("Started"), 567, Page.pageSizeOptions);
            }
            /// <summary>
            /// Renders the panel's header row, which holds a title and an expand/collapse button.
            /// Below it, the grouped chip list is rendered only while Page.isFilterPanelExpanded is
            /// true.
            /// </summary>
            internal void RenderFilterChipsPanel(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenElement(517, "div");
                c.AddAttribute(518, "class", "flex-column");
                c.OpenComponent<MudBlazor.MudText>(519);
                c.AddComponentParameter(520, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.subtitle2));
                c.AddAttribute(521, "ChildContent", (MulticastDelegate)(filterChipsTitleFragment ?? (filterChipsTitleFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderFilterChipsTitle))));
                c.CloseComponent();
                c.AddMarkupContent(523, "\r\n                            ");
                c.OpenComponent<MudBlazor.MudIconButton>(524);
                // The icon mirrors the expanded flag. When the panel is open it shows Remove,
                // meaning a click will collapse it; when closed it shows Add.
                c.AddComponentParameter(525, "Icon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Page.isFilterPanelExpanded ? MudBlazor.Icons.Material.Filled.Remove : MudBlazor.Icons.Material.Filled.Add));
                c.AddComponentParameter(526, "Size", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Small));
                // The callback's receiver is Page, so after ToggleFilterPanel runs Blazor
                // re-renders the Report component and the new icon and list state become visible.
                // The Action is cached like the fragments.
                c.AddComponentParameter(527, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)Page, toggleFilterPanelAction ?? (toggleFilterPanelAction = new global::System.Action(ToggleFilterPanel)))));
                c.CloseComponent();
                c.CloseElement();
                // When collapsed, no MudList frames are emitted at all, so RenderFilterChipGroups
                // does not run and no grouping work is done.
                if (Page.isFilterPanelExpanded)
                {
                    c.OpenComponent<MudBlazor.MudList<string>>(528);
                    c.AddAttribute(530, "ChildContent", (MulticastDelegate)(filterChipGroupsFragment ?? (filterChipGroupsFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderFilterChipGroups))));
                    c.CloseComponent();
                }
            }
            internal void RenderFilterChipsTitle(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(522, Page.Localize("Progress"));
            }
            /// <summary>
            /// Flips the expand flag on the page. It does no rendering itself; the re-render
            /// triggered by the event callback picks up the new value.
            /// </summary>
            internal void ToggleFilterPanel()
            {
                Page.isFilterPanelExpanded = !Page.isFilterPanelExpanded;
            }
            /// <summary>
            /// Emits one list item per column that has filters, grouping Page.columnFilters by the
            /// key the ColumnIdSelector returns. Each item also carries a class string derived from
            /// that column's logical operator.
            /// </summary>
            internal void RenderFilterChipGroups(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                // The key selector delegate is stored in a static field the first time and reused
                // afterwards. The using block disposes the enumerator even if rendering an item
                // throws. Groups come out in the order their keys first appear in the filter list.
                using (IEnumerator<IGrouping<string, ColumnFilter>> groups = Enumerable.GroupBy<ColumnFilter, string>((IEnumerable<zalvoTro.Report.Models.ColumnFilter>)Page.columnFilters, Report.ColumnIdSelector.Cached ?? (Report.ColumnIdSelector.Cached = new Func<ColumnFilter, string>(Report.ColumnIdSelector.Instance.GetColumnId))).GetEnumerator())
                {
                    while (groups.MoveNext())
                    {
                        IGrouping<string, ColumnFilter> group = groups.Current;
                        // A new FilterChipsScope is created for each group because the item's
                        // child fragment runs later, when MudListItem renders its content. If a
                        // single object were reused, every fragment would read whichever group was
                        // assigned last.
                        Report.FilterChipsScope chips = new Report.FilterChipsScope();
                        chips.Scope = this;
                        chips.Filters = group;
                        // A column with no entry in columnLogicalOperators is treated as operator
                        // 1. For example, a column "A" with no recorded operator gets join = 1.
                        if (!Page.columnLogicalOperators.TryGetValue(chips.Filters.Key, out var join))
                            join = 1;
                        // Operator 1 selects the "d-none" key, and any other value selects the
                        // empty key. The localized result is stored on the scope for RenderChips
                        // to use.
                        chips.JoinClass = join == 1 ? Page.Localize("d-none") : Page.Localize("");
                        // Unlike the cached fragments, this delegate is created on every loop pass
                        // and every render, since it is bound to that pass's own FilterChipsScope.
                        global::zalvoTro.ReportTypeInference.CreateMudListItem<string>(c, 531, (string)null, 532, new Microsoft.AspNetCore.Components.RenderFragment(chips.RenderChips));
                    }
                }
            }
            /// <summary>
            /// Stores the received object as the page's grid reference. The cast throws
            /// InvalidCastException if the object is not a MudDataGrid of DynamicRow.
            /// </summary>
            internal void CaptureGrid(object c)
            {
                Page.dataGrid = (MudBlazor.MudDataGrid<Report.DynamicRow>)c;
            }
            /// <summary>
            /// Writes the drawer's open state straight to the page field with no further checks. A
            /// value of false closes the drawer on the next render.
            /// </summary>
            internal void SetHelpDrawerOpen(bool c)
            {
                Page._showHelpDrawer = c;
            }
            /// <summary>
            /// Renders the drawer's header followed by a container holding the help body. Both
            /// children are cached fragments that resolve to RenderHelpDrawerHeader and
            /// RenderHelpContent.
            /// </summary>
            internal void RenderHelpDrawer(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudDrawerHeader>(577);
                c.AddAttribute(578, "ChildContent", (MulticastDelegate)(helpDrawerHeaderFragment ?? (helpDrawerHeaderFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderHelpDrawerHeader))));
                c.CloseComponent();
                // Whitespace markup frames such as this one keep the spacing between sibling
                // elements in the produced HTML. They carry no content.
                c.AddMarkupContent(587, "\r\n\r\n    ");
                c.OpenComponent<MudBlazor.MudContainer>(588);
                c.AddComponentParameter(589, "Class", (object)"mt-16 pb-10 pl-1 mr-5 ml-0");
                // white-space: initial resets text wrapping inside the container, so long help
                // text wraps normally.
                c.AddComponentParameter(590, "Style", (object)"white-space: initial;");
                c.AddAttribute(591, "ChildContent", (MulticastDelegate)(helpContentFragment ?? (helpContentFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderHelpContent))));
                c.CloseComponent();
            }
            internal void RenderHelpDrawerHeader(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(579);
                c.AddComponentParameter(580, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.h6));
                c.AddAttribute(581, "ChildContent", (MulticastDelegate)(helpDrawerTitleFragment ?? (helpDrawerTitleFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderHelpDrawerTitle))));
                c.CloseComponent();
            }
            /// <summary>
            /// Renders a help icon followed by localized text. The mr-2 class spaces the icon from
            /// the text.
            /// </summary>
            internal void RenderHelpDrawerTitle(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudIcon>(582);
                c.AddComponentParameter(583, "Icon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(MudBlazor.Icons.Material.Filled.HelpOutline));
                c.AddComponentParameter(584, "Class", (object)"mr-2");
                c.CloseComponent();
                c.AddMarkupContent(585, "\r\n            ");
                c.AddContent(586, Page.Localize("Order no: "));
            }
            /// <summary>
            /// Lays out the help body in a fixed order: heading, updated-time text, expansion
            /// panels, divider, a closable info alert, a reset-columns button and a close button.
            /// The gaps in sequence numbers between siblings are taken by frames inside their
            /// nested fragments.
            /// </summary>
            internal void RenderHelpContent(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(592);
                c.AddComponentParameter(593, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.h6));
                c.AddComponentParameter(594, "Class", (object)"mr-3");
                c.AddAttribute(595, "ChildContent", (MulticastDelegate)(helpHeadingFragment ?? (helpHeadingFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderHelpHeading))));
                c.CloseComponent();
                c.AddMarkupContent(597, "            ");
                c.OpenComponent<MudBlazor.MudText>(598);
                c.AddComponentParameter(599, "Class", (object)"mr-3");
                c.AddAttribute(600, "ChildContent", (MulticastDelegate)(helpUpdatedTextFragment ?? (helpUpdatedTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderHelpUpdatedText))));
                c.CloseComponent();
                c.AddMarkupContent(602, "\r\n        ");
                c.OpenComponent<MudBlazor.MudExpansionPanels>(603);
                c.AddAttribute(604, "ChildContent", (MulticastDelegate)(helpPanelsFragment ?? (helpPanelsFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderHelpPanels))));
                c.CloseComponent();
                c.AddMarkupContent(716, "\r\n        ");
                c.OpenComponent<MudBlazor.MudDivider>(717);
                c.AddComponentParameter(718, "Class", (object)"mb-4");
                c.CloseComponent();
                c.AddMarkupContent(719, "\r\n        ");
                c.OpenComponent<MudBlazor.MudAlert>(720);
                c.AddComponentParameter(721, "Severity", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Severity>(MudBlazor.Severity.Info));
                // ShowCloseIcon lets the user dismiss the alert inside MudAlert; nothing in this
                // scope tracks whether it was closed.
                c.AddComponentParameter(722, "ShowCloseIcon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                c.AddAttribute(723, "ChildContent", (MulticastDelegate)(helpAlertFragment ?? (helpAlertFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderHelpAlert))));
                c.CloseComponent();
                c.AddMarkupContent(732, "\r\n        ");
                c.OpenComponent<MudBlazor.MudButton>(733);
                c.AddComponentParameter(734, "Class", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("mb-4 ml-4"));
                c.AddComponentParameter(735, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Error));
                c.AddComponentParameter(736, "Variant", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Outlined));
                c.AddComponentParameter(737, "FullWidth", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                c.AddComponentParameter(738, "Style", (object)"min-width: 250px");
                // Page.ResetColumns is wrapped in a new Func<Task> on every render rather than a
                // cached one. Because it returns a Task, the event callback awaits it and
                // re-renders Page afterwards.
                c.AddComponentParameter(739, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)Page, new Func<Task>(Page.ResetColumns))));
                c.AddAttribute(740, "ChildContent", (MulticastDelegate)(helpResetColumnsTextFragment ?? (helpResetColumnsTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderHelpResetColumnsText))));
                c.CloseComponent();
                c.AddMarkupContent(742, "\r\n        ");
                c.OpenComponent<MudBlazor.MudButton>(743);
                // The close button uses a cached Action bound to CloseHelpDrawer, with Page as the
                // receiver so the page re-renders after the click.
                c.AddComponentParameter(744, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)Page, closeHelpDrawerAction ?? (closeHelpDrawerAction = new global::System.Action(CloseHelpDrawer)))));
                c.AddComponentParameter(745, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Primary));
                c.AddComponentParameter(746, "Variant", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Filled));
                c.AddComponentParameter(747, "FullWidth", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                c.AddComponentParameter(748, "Style", (object)"min-width: 250px");
                c.AddAttribute(749, "ChildContent", (MulticastDelegate)(closeTextFragment ?? (closeTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderCloseText))));
                c.CloseComponent();
            }
            internal void RenderHelpHeading(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(596, Page.Localize("Project Plan and Status"));
            }
            internal void RenderHelpUpdatedText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                // The braces are part of an ordinary string literal, not C# interpolation, so this
                // exact text is the key handed to Page.Localize.
                c.AddContent(601, Page.Localize("Last updated: {TimestampLogin:dddd, MMMM dd, yyyy hh:mm tt, ddd MMM dd yyyy}"));
            }
            /// <summary>
            /// Emits nine expansion panels in a fixed order. Each panel's title is a localized
            /// string and its body is a cached fragment pointing to the matching Render…Panel
            /// method.
            /// </summary>
            internal void RenderHelpPanels(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudExpansionPanel>(605);
                c.AddComponentParameter(606, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Page.Localize("In progress")));
                c.AddAttribute(607, "ChildContent", (MulticastDelegate)(inProgressPanelFragment ?? (inProgressPanelFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderInProgressPanel))));
                c.CloseComponent();
                c.AddMarkupContent(611, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(612);
                c.AddComponentParameter(613, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Page.Localize("Planned")));
                c.AddAttribute(614, "ChildContent", (MulticastDelegate)(plannedPanelFragment ?? (plannedPanelFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderPlannedPanel))));
                c.CloseComponent();
                c.AddMarkupContent(637, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(638);
                c.AddComponentParameter(639, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Page.Localize("Up coming")));
                c.AddAttribute(640, "ChildContent", (MulticastDelegate)(upcomingPanelFragment ?? (upcomingPanelFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderUpcomingPanel))));
                c.CloseComponent();
                c.AddMarkupContent(644, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(645);
                c.AddComponentParameter(646, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Page.Localize("Progress")));
                c.AddAttribute(647, "ChildContent", (MulticastDelegate)(progressPanelFragment ?? (progressPanelFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderProgressPanel))));
                c.CloseComponent();
                c.AddMarkupContent(651, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(652);
                c.AddComponentParameter(653, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Page.Localize("Start")));
                c.AddAttribute(654, "ChildContent", (MulticastDelegate)(startPanelFragment ?? (startPanelFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderStartPanel))));
                c.CloseComponent();
                c.AddMarkupContent(658, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(659);
                c.AddComponentParameter(660, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Page.Localize("%OH")));
                c.AddAttribute(661, "ChildContent", (MulticastDelegate)(overheadPanelFragment ?? (overheadPanelFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderOverheadPanel))));
                c.CloseComponent();
                c.AddMarkupContent(666, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(667);
                c.AddComponentParameter(668, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Page.Localize("Linked")));
                c.AddAttribute(669, "ChildContent", (MulticastDelegate)(linkedPanelFragment ?? (linkedPanelFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderLinkedPanel))));
                c.CloseComponent();
                c.AddMarkupContent(673, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(674);
                c.AddComponentParameter(675, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Page.Localize("Planned End")));
                c.AddAttribute(676, "ChildContent", (MulticastDelegate)(plannedEndPanelFragment ?? (plannedEndPanelFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderPlannedEndPanel))));
                c.CloseComponent();
                c.AddMarkupContent(680, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(681);
                c.AddComponentParameter(682, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Page.Localize("Projected Finish")));
                c.AddAttribute(683, "ChildContent", (MulticastDelegate)(projectedFinishPanelFragment ?? (projectedFinishPanelFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderProjectedFinishPanel))));
                c.CloseComponent();
                c.AddMarkupContent(687, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(688);
                c.AddComponentParameter(689, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Page.Localize("Finish")));
                c.AddAttribute(690, "ChildContent", (MulticastDelegate)(finishPanelFragment ?? (finishPanelFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderFinishPanel))));
                c.CloseComponent();
            }
            internal void RenderInProgressPanel(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(608);
                c.AddAttribute(609, "ChildContent", (MulticastDelegate)(inProgressTextFragment ?? (inProgressTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderInProgressText))));
                c.CloseComponent();
            }
            internal void RenderInProgressText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(610, Page.Localize("In progress"));
            }
            /// <summary>
            /// The Planned panel holds a localized caption followed by a MudList whose three items
            /// come from RenderPlannedItems.
            /// </summary>
            internal void RenderPlannedPanel(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(615);
                c.AddComponentParameter(616, "Class", (object)"mr-3");
                c.AddAttribute(617, "ChildContent", (MulticastDelegate)(engineeringTextFragment ?? (engineeringTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderEngineeringText))));
                c.CloseComponent();
                c.AddMarkupContent(619, "\r\n                ");
                c.OpenComponent<MudBlazor.MudList<string>>(620);
                c.AddAttribute(622, "ChildContent", (MulticastDelegate)(plannedItemsFragment ?? (plannedItemsFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderPlannedItems))));
                c.CloseComponent();
            }
            internal void RenderEngineeringText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(618, Page.Localize("Engineering"));
            }
            internal void RenderPlannedItems(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                // Each list item gets a short literal string argument ("ED", "MF", "PM") and its
                // own cached text fragment. The whitespace frames between items keep spacing only.
                global::zalvoTro.ReportTypeInference.CreateMudListItem<string>(c, 623, (string)null, 624, "ED", 625, designEngTextFragment ?? (designEngTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderDesignEngText)));
                c.AddMarkupContent(627, "\r\n                        ");
                global::zalvoTro.ReportTypeInference.CreateMudListItem<string>(c, 628, (string)null, 629, "MF", 630, machineFabTextFragment ?? (machineFabTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderMachineFabText)));
                c.AddMarkupContent(632, "\r\n                        ");
                global::zalvoTro.ReportTypeInference.CreateMudListItem<string>(c, 633, (string)null, 634, "PM", 635, mechAssyTextFragment ?? (mechAssyTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderMechAssyText)));
            }
            internal void RenderDesignEngText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(626, Page.Localize("Design Eng"));
            }
            internal void RenderMachineFabText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(631, Page.Localize("Machine Fab"));
            }
            internal void RenderMechAssyText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(636, Page.Localize("Mech Assy"));
            }
            internal void RenderUpcomingPanel(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(641);
                c.AddAttribute(642, "ChildContent", (MulticastDelegate)(pebTextFragment ?? (pebTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderPebText))));
                c.CloseComponent();
            }
            internal void RenderPebText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(643, Page.Localize("PEB"));
            }
            internal void RenderProgressPanel(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(648);
                c.AddAttribute(649, "ChildContent", (MulticastDelegate)(tms80TextFragment ?? (tms80TextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderTms80Text))));
                c.CloseComponent();
            }
            internal void RenderTms80Text(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(650, Page.Localize("TMS-80"));
            }
            internal void RenderStartPanel(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(655);
                c.AddAttribute(656, "ChildContent", (MulticastDelegate)(tms62TextFragment ?? (tms62TextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderTms62Text))));
                c.CloseComponent();
            }
            internal void RenderTms62Text(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(657, Page.Localize("TMS-62"));
            }
            internal void RenderOverheadPanel(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(662);
                c.AddComponentParameter(663, "Class", (object)"mr-3");
                c.AddAttribute(664, "ChildContent", (MulticastDelegate)(overheadTextFragment ?? (overheadTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderOverheadText))));
                c.CloseComponent();
            }
            /// <summary>
            /// This panel and the Linked panel both look up the same "_" key, so they display
            /// whatever single value Page.Localize returns for it.
            /// </summary>
            internal void RenderOverheadText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(665, Page.Localize("_"));
            }
            internal void RenderLinkedPanel(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(670);
                c.AddAttribute(671, "ChildContent", (MulticastDelegate)(linkedTextFragment ?? (linkedTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderLinkedText))));
                c.CloseComponent();
            }
            internal void RenderLinkedText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(672, Page.Localize("_"));
            }
            internal void RenderPlannedEndPanel(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(677);
                c.AddAttribute(678, "ChildContent", (MulticastDelegate)(plannedEndTextFragment ?? (plannedEndTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderPlannedEndText))));
                c.CloseComponent();
            }
            internal void RenderPlannedEndText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(679, Page.Localize("TOTAL"));
            }
            internal void RenderProjectedFinishPanel(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(684);
                c.AddAttribute(685, "ChildContent", (MulticastDelegate)(projectedFinishTextFragment ?? (projectedFinishTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderProjectedFinishText))));
                c.CloseComponent();
            }
            internal void RenderProjectedFinishText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(686, Page.Localize("Progress"));
            }
            /// <summary>
            /// The Finish panel puts a localized title above a list of three install-status items
            /// built by RenderFinishItems.
            /// </summary>
            internal void RenderFinishPanel(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(691);
                c.AddComponentParameter(692, "Class", (object)"mr-3");
                c.AddAttribute(693, "ChildContent", (MulticastDelegate)(finishTitleFragment ?? (finishTitleFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderFinishTitle))));
                c.CloseComponent();
                c.AddMarkupContent(695, "\r\n                ");
                c.OpenComponent<MudBlazor.MudList<string>>(696);
                c.AddAttribute(698, "ChildContent", (MulticastDelegate)(finishItemsFragment ?? (finishItemsFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderFinishItems))));
                c.CloseComponent();
            }
            internal void RenderFinishTitle(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(694, Page.Localize("0000 - INSTALL/STARTUP PEB, 986 ADV 3, TM2000, & 2250"));
            }
            /// <summary>
            /// Only the first item gets "LightBlue" as its string argument; the other two get the
            /// empty string. Each item's text comes from its own cached fragment.
            /// </summary>
            internal void RenderFinishItems(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                global::zalvoTro.ReportTypeInference.CreateMudListItem<string>(c, 699, (string)null, 700, "LightBlue", 701, readyToInstallTextFragment ?? (readyToInstallTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderReadyToInstallText)));
                c.AddMarkupContent(704, "\r\n                        ");
                global::zalvoTro.ReportTypeInference.CreateMudListItem<string>(c, 705, (string)null, 706, "", 707, notReadyToInstallTextFragment ?? (notReadyToInstallTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(this.RenderNotReadyToInstallText)));
                c.AddMarkupContent(710, "\r\n                        ");
                global::zalvoTro.ReportTypeInference.CreateMudListItem<string>(c, 711, (string)null, 712, "", 713, installedTextFragment ?? (installedTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderInstalledText)));
            }
            internal void RenderReadyToInstallText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                // AddMarkupContent inserts its string as raw HTML, so the sup tag renders as a
                // superscript. The localized label that follows is added with AddContent and is
                // escaped as plain text.
                c.AddMarkupContent(702, "M<sup>17.5</sup>");
                c.AddContent(703, Page.Localize("Ready to Install"));
            }
            internal void RenderNotReadyToInstallText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddMarkupContent(708, "M<sup>17.6</sup>");
                c.AddContent(709, Page.Localize("Not ready to Install"));
            }
            internal void RenderInstalledText(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddMarkupContent(714, "M<sup>18.0</sup>");
                c.AddContent(715, Page.Localize("Installed"));
            }
            /// <summary>
            /// Renders the info alert's body as body2-sized MudText whose content comes from the
            /// cached RenderHelpAlertText fragment.
            /// </summary>
            internal void RenderHelpAlert(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(724);
                c.AddComponentParameter(725, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.body2));
                c.AddAttribute(726, "ChildContent", (MulticastDelegate)(helpAlertTextFragment ?? (helpAlertTextFragment = new Microsoft.AspNetCore.Components.RenderFragment(RenderHelpAlertText))));
                c.CloseComponent();
            }
        }
    }
}
