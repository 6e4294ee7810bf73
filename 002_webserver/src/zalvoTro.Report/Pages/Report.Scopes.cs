/*
 * Renders the pieces of the report page's grid and panels. A shared RenderScope holds the page,
 * and small scope objects each capture one column, filter group or dialog item. Their handlers
 * write back into the page's state (filters, sort, grouping, selected columns, popover id) and
 * most then call the page's reload or filter methods. Each callback is created with
 * EventCallback.Factory.Create using the page as receiver, so the page re-renders after the
 * handler runs. RenderScope.Page must be set before any fragment renders, because every scope
 * reaches the page through it. FieldFactory and ReportTypeInference emit MudBlazor components with
 * the caller's sequence numbers, and DynamicRow gains a RowId.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using zalvoTro.Report.Models;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Report.Pages
{
    public partial class Report
    {
        // The render tree's fragments share this scope: the page they render, and the delegates they cache.
        private sealed partial class RenderScope
        {
            /// <summary>
            /// Every nested scope reads and changes page state through this reference; if it is
            /// still null when a fragment renders, that render throws NullReferenceException.
            /// </summary>
            internal Report Page;

            private RenderFragment plannedEndPanelFragment, pebTextFragment, upcomingPanelFragment, helpPanelsFragment,
                designEngTextFragment, installedTextFragment, plannedEndTextFragment, helpAlertFragment, projectedFinishPanelFragment,
                helpAlertTextFragment, finishPanelFragment, projectedFinishTextFragment, helpContentFragment, inProgressTextFragment,
                overheadTextFragment, readyToInstallTextFragment, tms62TextFragment, filterChipsPanelFragment, finishTitleFragment,
                engineeringTextFragment, filterChipsTitleFragment, progressPanelFragment, helpUpdatedTextFragment, machineFabTextFragment,
                inProgressPanelFragment, plannedPanelFragment, overheadPanelFragment, helpDrawerTitleFragment, helpDrawerHeaderFragment,
                finishItemsFragment, helpHeadingFragment, linkedTextFragment, linkedPanelFragment, helpResetColumnsTextFragment,
                mechAssyTextFragment, closeTextFragment, filterChipGroupsFragment, startPanelFragment, plannedItemsFragment,
                notReadyToInstallTextFragment, tms80TextFragment;
            private Action toggleFilterPanelAction, closeHelpDrawerAction;
            private RenderFragment secondaryActionTextFragment, removeActionTextFragment, columnPopoverContentFragment,
                reportActionsFragment, submitTextFragment, columnTitleFragment, groupPopoverContentFragment, actionsTitleFragment,
                columnsPanelCloseButtonFragment, sharedChipTextFragment, headerTextFragment, primaryActionTextFragment,
                columnsPanelTitleFragment, columnCloseButtonFragment;
            private Action<string> setRangeToHandler, setRangeFromHandler;
            private Action<DateTime?> setReportDateHandler;
            private Action closeColumnPopoverHandler;

            // help drawer: alert text, reset and close button texts, close
            internal void RenderHelpAlertText(RenderTreeBuilder c) => c.AddContent(727, Page.Localize("HELP_REPORT"));
            /// <summary>
            /// The sequence numbers are constants that the Blazor renderer uses to match frames
            /// between renders; the texts are looked up by key through Page.Localize.
            /// </summary>
            internal void RenderHelpResetColumnsText(RenderTreeBuilder c) => c.AddContent(741, Page.Localize("SUI_Report_ResetAllColumns"));
            internal void RenderCloseText(RenderTreeBuilder c) => c.AddContent(750, Page.Localize("LABEL_CLOSE"));
            /// <summary>
            /// Only clears the flag; the drawer closes when the page next renders, which an event
            /// callback created on the page triggers after the handler.
            /// </summary>
            internal void CloseHelpDrawer() => Page._showHelpDrawer = false;
        }

        // One column's filter chips (AND/OR shown between them when the column's filters are joined by OR).
        private sealed class FilterChipsScope
        {
            internal RenderScope Scope;
            /// <summary>
            /// One column's filters, grouped by column id; the chips are written in the grouping's
            /// order.
            /// </summary>
            internal IGrouping<string, ColumnFilter> Filters;
            /// <summary>
            /// CSS class for the joining word placed between two chips.
            /// </summary>
            internal string JoinClass;

            internal void RenderChips(RenderTreeBuilder c)
            {
                var page = Scope.Page;
                // With filters A, B and C the output is chip A, join text, chip B, join text, chip
                // C; the check below skips the join text after the last chip.
                foreach (var filter in Filters)
                {
                    c.OpenComponent<MudChip<string>>(533);
                    c.AddComponentParameter(534, "Color", Color.Primary);
                    c.AddComponentParameter(535, "Variant", Variant.Outlined);
                    // The chip reads column name, operator label and value; the operator label key
                    // is "SUI_Report_Option" plus the operator number, so operator 2 looks up
                    // SUI_Report_Option2.
                    c.AddComponentParameter(536, "Text", $"{page.GetColumnName(filter.ColumnId)} {page.Localize("SUI_Report_Option" + filter.Operator)} {filter.Value}");
                    // Closing a chip removes that filter and reloads; each pass of the foreach has
                    // its own filter variable, so each chip's lambda removes its own filter.
                    c.AddComponentParameter(537, "OnClose", EventCallback.Factory.Create<MudChip<string>>(page, () => page.RemoveFilterAndReload(filter)));
                    c.CloseComponent();
                    if (filter == Filters.Last())
                        break;
                    c.OpenElement(538, "span");
                    c.AddAttribute(539, "class", JoinClass);
                    c.AddContent(540, page.Localize("SUI_Report_Choice2"));
                    c.CloseElement();
                }
            }
        }

        private sealed class ColumnIdSelector
        {
            public static readonly ColumnIdSelector Instance = new();
            /// <summary>
            /// Null until something assigns it; GetColumnId on Instance gives a delegate of the
            /// matching shape.
            /// </summary>
            public static Func<ColumnFilter, string> Cached;
            internal string GetColumnId(ColumnFilter f) => f.ColumnId;
        }

        private sealed class DialogItemScope
        {
            public RenderScope Parent;
            public ReportDialog Item;
            /// <summary>
            /// A cleared date stores an empty answer; otherwise the date is written as text in
            /// DateAnswerFormat.
            /// </summary>
            public void SetAnswer(DateTime? value) => Item.Answer = value?.ToString(DateAnswerFormat) ?? "";
            public void SetAnswer(string value) => Item.Answer = value;
        }

        private sealed class ColumnSelectionScope
        {
            public RenderScope Parent;
            public ColumnOption Column;

            public async Task ToggleSelectedAsync(bool value)
            {
                // The flag is set before the reload so that the reload sees the new column set.
                Column.IsSelected = value;
                await Parent.Page.ReloadGridAsync();
            }
        }

        private sealed class ColumnGroupingScope
        {
            public RenderScope Parent;
            public ColumnOption Column;

            public async Task ToggleGroupedAsync(bool value)
            {
                Column.IsGrouped = value;
                var page = Parent.Page;
                // The list is rebuilt from all options in columnOptions order, not in click order:
                // with options A, B, C, grouping C and then A gives [A, C].
                page.groupedColumnIds = page.columnOptions.Where(c => c.IsGrouped).Select(c => c.Id).ToList();
                await page.ReloadGridAsync();
            }
        }

        // A grid column: header with the column's filter popover, cell with the row's value.
        private sealed class ColumnScope
        {
            public RenderScope Owner;
            public string ColumnName;

            /// <summary>
            /// The header shows the title (click to sort, with ▲ or ▼ on the current sort column),
            /// a filter icon that is filled while this column has a filter, and the filter popover.
            /// </summary>
            public RenderFragment RenderHeader(HeaderContext<DynamicRow> context) => c =>
            {
                var page = Owner.Page;
                c.OpenElement(352, "span");
                c.AddAttribute(370, "style", "cursor: pointer");
                c.AddAttribute(371, "onclick", EventCallback.Factory.Create<MouseEventArgs>(page, () => page.SortByAsync(ColumnName)));
                c.AddContent(353, page.GetColumnName(ColumnName) + (page.selectedSortingColumn == ColumnName ? (page.isSortingAscending ? " ▲" : " ▼") : ""));
                c.CloseElement();
                c.OpenComponent<MudIconButton>(354);
                c.AddComponentParameter(355, "Icon", page.columnFilters.Any(f => f.ColumnId == ColumnName) ? Icons.Material.Filled.FilterAlt : Icons.Material.Outlined.FilterAlt);
                c.AddComponentParameter(356, "Size", Size.Small);
                // A single page-wide id decides which popover is open, so opening one column's
                // popover closes any other.
                c.AddComponentParameter(357, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(page, () => page.selectedColumnFilterId = ColumnName));
                c.CloseComponent();
                c.OpenComponent<MudPopover>(358);
                // The popover is open only while the page's selected id equals this column; the
                // Close button sets the id to "" to close it.
                c.AddComponentParameter(359, "Open", page.selectedColumnFilterId == ColumnName);
                c.AddComponentParameter(360, "AnchorOrigin", Origin.BottomLeft);
                c.AddComponentParameter(361, "TransformOrigin", Origin.TopLeft);
                c.AddComponentParameter(362, "ChildContent", (RenderFragment)(p =>
                {
                    p.OpenElement(363, "div");
                    p.AddAttribute(364, "class", "pa-3 d-flex flex-column gap-2");
                    p.AddAttribute(365, "style", "min-width: 260px");
                    p.OpenComponent<MudSelect<int>>(400);
                    p.AddComponentParameter(401, "Label", page.Localize("SUI_Report_Operator"));
                    p.AddComponentParameter(402, "Value", page._selectedOption);
                    // The operator value is the page's _selectedOption, shared by all columns'
                    // popovers, and is set through Owner.SetOption.
                    p.AddComponentParameter(403, "ValueChanged", EventCallback.Factory.Create<int>(page, Owner.SetOption));
                    p.AddComponentParameter(404, "ChildContent", (RenderFragment)Owner.RenderOptionItems);
                    p.CloseComponent();
                    // A date picker appears when this column's option has Date format; a column id
                    // with no option falls through to the text field.
                    if (page.columnOptions.FirstOrDefault(o => o.Id == ColumnName)?.Format == FieldFormat.Date)
                    {
                        p.OpenComponent<MudDatePicker>(437);
                        p.AddComponentParameter(438, "Date", page.selectedDate);
                        p.AddComponentParameter(439, "DateChanged", EventCallback.Factory.Create<DateTime?>(page, Owner.SetDate));
                        p.CloseComponent();
                    }
                    else
                    {
                        p.OpenComponent<MudTextField<string>>(433);
                        p.AddComponentParameter(434, "Label", page.Localize("SUI_Report_Value"));
                        p.AddComponentParameter(435, "Value", page.columnFilterText);
                        p.AddComponentParameter(436, "ValueChanged", EventCallback.Factory.Create<string>(page, Owner.SetFilterText));
                        p.CloseComponent();
                    }
                    p.OpenComponent<MudSelect<int>>(440);
                    p.AddComponentParameter(441, "Label", page.Localize("SUI_Report_Join"));
                    // A column with no stored join shows 1; a choice is stored in
                    // columnLogicalOperators under the column id.
                    p.AddComponentParameter(442, "Value", page.columnLogicalOperators.TryGetValue(ColumnName, out var join) ? join : 1);
                    p.AddComponentParameter(443, "ValueChanged", EventCallback.Factory.Create<int>(page, value => page.columnLogicalOperators[ColumnName] = value));
                    p.AddComponentParameter(445, "ChildContent", (RenderFragment)Owner.RenderChoiceItems);
                    p.CloseComponent();
                    p.OpenComponent<MudButton>(456);
                    p.AddComponentParameter(457, "Color", Color.Primary);
                    p.AddComponentParameter(458, "Variant", Variant.Filled);
                    p.AddComponentParameter(459, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(page, () => page.ApplyFilter(ColumnName)));
                    p.AddComponentParameter(460, "ChildContent", (RenderFragment)Owner.RenderApplyFiltersText);
                    p.CloseComponent();
                    p.OpenComponent<MudButton>(472);
                    p.AddComponentParameter(473, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(page, () => page.ClearFilters(ColumnName)));
                    p.AddComponentParameter(474, "ChildContent", (RenderFragment)Owner.RenderClearFiltersText);
                    p.CloseComponent();
                    p.OpenComponent<MudButton>(461);
                    p.AddComponentParameter(462, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(page, () => page.selectedColumnFilterId = ""));
                    p.AddComponentParameter(464, "ChildContent", (RenderFragment)Owner.RenderCloseText);
                    p.CloseComponent();
                    p.CloseElement();
                }));
                c.CloseComponent();
            };

            public RenderFragment RenderCell(CellContext<DynamicRow> context) => c =>
            {
                c.OpenElement(466, "span");
                // GetSummaryRowStyle receives the row, so summary rows can be styled apart from
                // data rows; the text is the row's value for this column.
                c.AddAttribute(467, "style", Owner.Page.GetSummaryRowStyle(context.Item, 0));
                c.AddContent(468, context.Item[ColumnName]);
                c.CloseElement();
            };
        }

        // The text fields of the report-dialog panel (range, answers), editable or read-only.
        private static class FieldFactory
        {
            /// <summary>
            /// Editable field: label, value and ValueChanged, each given its own sequence number by
            /// the caller.
            /// </summary>
            public static void CreateField<T>(RenderTreeBuilder b, int seq, int s1, string label, int s2, T value, int s3, EventCallback<T> changed)
            {
                b.OpenComponent<MudTextField<T>>(seq);
                b.AddComponentParameter(s1, "Label", label);
                b.AddComponentParameter(s2, "Value", value);
                b.AddComponentParameter(s3, "ValueChanged", changed);
                b.CloseComponent();
            }

            /// <summary>
            /// Read-only variant with a CSS class and no ValueChanged, so the value is display-only
            /// and edits are not passed back.
            /// </summary>
            public static void CreateField<T>(RenderTreeBuilder b, int seq, int s1, string label, int s2, T value, int s3, bool readOnly, int s4, string css)
            {
                b.OpenComponent<MudTextField<T>>(seq);
                b.AddComponentParameter(s1, "Label", label);
                b.AddComponentParameter(s2, "Value", value);
                b.AddComponentParameter(s3, "ReadOnly", readOnly);
                b.AddComponentParameter(s4, "Class", css);
                b.CloseComponent();
            }

            /// <summary>
            /// Same as the first overload, but the class comes before the value, and the sequence
            /// numbers follow that order.
            /// </summary>
            public static void CreateField<T>(RenderTreeBuilder b, int seq, int s1, string label, int s2, string css, int s3, T value, int s4, EventCallback<T> changed)
            {
                b.OpenComponent<MudTextField<T>>(seq);
                b.AddComponentParameter(s1, "Label", label);
                b.AddComponentParameter(s2, "Class", css);
                b.AddComponentParameter(s3, "Value", value);
                b.AddComponentParameter(s4, "ValueChanged", changed);
                b.CloseComponent();
            }

            /// <summary>
            /// The range "to" field is a plain editable field built by the first overload.
            /// </summary>
            public static void CreateRangeToField<T>(RenderTreeBuilder b, int seq, int s1, string label, int s2, T value, int s3, EventCallback<T> changed)
                => CreateField(b, seq, s1, label, s2, value, s3, changed);
        }

        private sealed class StaticFragments
        {
            public static readonly StaticFragments Instance = new();

            /// <summary>
            /// Small warning-coloured info icon with no parameters taken from page state, so one
            /// shared instance serves every render.
            /// </summary>
            public void LockedTooltipContent(RenderTreeBuilder c)
            {
                c.OpenComponent<MudIcon>(123);
                c.AddComponentParameter(124, "Icon", Icons.Material.Outlined.Info);
                c.AddComponentParameter(125, "Size", Size.Small);
                c.AddComponentParameter(126, "Color", Color.Warning);
                c.CloseComponent();
            }
        }

        // The row's number, by which the fixed header and footer rows keep their order.
        public partial class DynamicRow
        {
            /// <summary>
            /// Number of the row; the fixed header and footer rows are kept in order by it.
            /// </summary>
            public int RowId { get; set; }
        }
    }
}

// Razor's type-inference helpers for the report page's render tree: the generic MudBlazor components it creates.
namespace zalvoTro
{
    internal static class ReportTypeInference
    {
        // a MudListItem<string> with its value and content
        public static void CreateMudListItem<T>(RenderTreeBuilder b, int seq, T _, int s1, object value, int s2, RenderFragment content)
        {
            // Always opens MudListItem<string>, whatever T is; the T argument serves only to fix
            // the generic type at the call site.
            b.OpenComponent<MudListItem<string>>(seq);
            b.AddComponentParameter(s1, "Value", value);
            b.AddComponentParameter(s2, "ChildContent", content);
            b.CloseComponent();
        }

        // a MudListItem<T> with its content only
        public static void CreateMudListItem<T>(RenderTreeBuilder b, int seq, T _, int s1, RenderFragment content)
        {
            // Unlike the overload above, this one opens MudListItem<T> and sets no Value.
            b.OpenComponent<MudListItem<T>>(seq);
            b.AddComponentParameter(s1, "ChildContent", content);
            b.CloseComponent();
        }

        // MudDataGridPager<T>: class, rows-per-page text, all-items text, page-size options
        public static void CreateMudDataGridPager<T>(RenderTreeBuilder b, int seq, T _, int s1, object css, int s2, string rowsPerPage, int s3, string allItems, int s4, object pageSizeOptions)
        {
            // The pager's type argument comes from the dummy T argument; the page-size options are
            // passed through as given.
            b.OpenComponent<MudDataGridPager<T>>(seq);
            b.AddComponentParameter(s1, "Class", css);
            b.AddComponentParameter(s2, "RowsPerPageString", rowsPerPage);
            b.AddComponentParameter(s3, "AllItemsText", allItems);
            b.AddComponentParameter(s4, "PageSizeOptions", pageSizeOptions);
            b.CloseComponent();
        }
    }
}
