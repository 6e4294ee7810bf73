/*
 * Builds the report page's toolbar, settings menu, grid columns, close buttons and select-item
 * lists as Blazor render-tree output, from a nested scope that reaches the page through Page. Each
 * Render method writes frames into the RenderTreeBuilder it is given, under fixed sequence
 * numbers. The small text methods are passed as ChildContent fragments, so each localized label is
 * drawn inside its parent component during that component's own render. Click handlers either flip
 * page fields, such as the columns panel, filter panel, maximized and selected-row state, or
 * forward to page methods like ApplyFilters, ClearAllFilters and RenderExcel. Enabled states are
 * read from the page at render time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using zalvoTro.Report.Models;

namespace zalvoTro.Report.Pages
{
    public partial class Report : ComponentBase, IDisposable
    {
        private sealed partial class RenderScope
        {
            /// <summary>
            /// Draws the small clear icon that closes the columns panel. The callback is created
            /// with Page as its receiver, so the page re-renders after HideColumnsPanel changes the
            /// flag, and the panel disappears on that render.
            /// </summary>
            internal void RenderColumnsPanelCloseButton(RenderTreeBuilder c)
            {
                c.OpenComponent<MudIconButton>(198);
                c.AddComponentParameter(199, nameof(MudIconButton.Icon), Icons.Material.Filled.Clear);
                c.AddComponentParameter(200, nameof(MudIconButton.Color), Color.Default);
                c.AddComponentParameter(201, nameof(MudIconButton.Size), Size.Small);
                c.AddComponentParameter(202, nameof(MudIconButton.Edge), Edge.End);
                c.AddComponentParameter(203, nameof(MudIconButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Action(HideColumnsPanel)));
                c.CloseComponent();
            }

            /// <summary>
            /// Only sets the flag. The visible change depends on the re-render that the Page-bound
            /// event callback triggers; calling this outside such a callback leaves the screen
            /// unchanged until the page renders again.
            /// </summary>
            internal void HideColumnsPanel()
            {
                Page._showColumnsPanel = false;
            }

            internal void RenderColumnsPanelTitle(RenderTreeBuilder c)
            {
                // Uses the same localization key as the settings menu entry, so the panel title
                // matches the menu item that opened it.
                c.AddContent(208, Page.Localize("SUI_Report_Manage_Columns"));
            }

            /// <summary>
            /// Lays out the toolbar from left to right: report name, spacer, search box, spacer,
            /// settings menu, the three optional buttons, Refresh, then Maximize. The two spacers
            /// share the free width, which centers the search box. Sequence numbers must stay
            /// constant for each source position, because Blazor's diff matches frames by them. The
            /// conditional buttons keep their own distinct ranges so that showing or hiding one
            /// does not disturb the others.
            /// </summary>
            internal void RenderToolbar(RenderTreeBuilder c)
            {
                c.OpenComponent<MudText>(237);
                c.AddComponentParameter(238, nameof(MudText.Typo), Typo.h5);
                // Casting the method group to RenderFragment defers it. MudText calls
                // RenderReportName when it renders its child content, rather than the name being
                // written here.
                c.AddAttribute(239, "ChildContent", (RenderFragment)RenderReportName);
                c.CloseComponent();
                c.AddMarkupContent(241, "\n    ");
                c.OpenComponent<MudSpacer>(242);
                c.CloseComponent();
                c.AddMarkupContent(243, "\n    ");
                c.OpenComponent<MudTextField<string>>(244);
                c.AddComponentParameter(245, nameof(MudTextField<string>.Placeholder), Page.Localize("SUI_Report_Search"));
                c.AddComponentParameter(246, nameof(MudTextField<string>.Adornment), Adornment.Start);
                c.AddComponentParameter(247, nameof(MudTextField<string>.AdornmentIcon), Icons.Material.Filled.Search);
                // The 300 ms debounce means ValueChanged fires only after typing pauses. For
                // example, typing "abc" quickly yields one SetSearch call with "abc", not three
                // calls.
                c.AddComponentParameter(248, nameof(MudTextField<string>.DebounceInterval), 300d);
                c.AddComponentParameter(249, nameof(MudTextField<string>.Clearable), true);
                c.AddComponentParameter(250, nameof(MudTextField<string>.Style), "max-width: 300px;");
                // Search is locked while the page is loading, and the settings menu and optional
                // buttons below follow the same rule.
                c.AddComponentParameter(251, nameof(MudTextField<string>.Disabled), Page.IsLoading());
                // Value read from the page, together with the ValueChanged callback below, forms a
                // manual two-way binding. The box always shows the page's current search text
                // after each render.
                c.AddComponentParameter(252, nameof(MudTextField<string>.Value), Page.GetSearchText());
                // CreateInferredEventCallback takes its string type from the current value
                // argument. It wraps OnSearchChanged so the debounced text reaches the page
                // through Page as the receiver.
                c.AddComponentParameter(253, nameof(MudTextField<string>.ValueChanged), EventCallback.Factory.Create<string>(Page, RuntimeHelpers.CreateInferredEventCallback<string>(Page, new Action<string>(OnSearchChanged), Page.GetSearchText())));
                c.CloseComponent();
                c.AddMarkupContent(254, "\n    ");
                c.OpenComponent<MudSpacer>(255);
                c.CloseComponent();
                c.AddMarkupContent(256, "\n    ");
                c.OpenComponent<MudMenu>(257);
                c.AddComponentParameter(258, nameof(MudMenu.Icon), Icons.Material.Filled.Settings);
                c.AddComponentParameter(259, nameof(MudMenu.AnchorOrigin), Origin.TopCenter);
                c.AddComponentParameter(260, nameof(MudMenu.TransformOrigin), Origin.TopCenter);
                c.AddComponentParameter(261, nameof(MudMenu.Disabled), Page.IsLoading());
                c.AddAttribute(262, "ChildContent", (RenderFragment)RenderSettingsMenu);
                c.CloseComponent();
                // The three optional buttons appear only when their page flags are set, and the
                // flags are checked again on every render.
                if (Page._showApplyButton)
                {
                    c.OpenComponent<MudButton>(309);
                    c.AddComponentParameter(310, nameof(MudButton.StartIcon), Icons.Material.Filled.FilterAlt);
                    c.AddComponentParameter(311, nameof(MudButton.Disabled), Page.IsLoading());
                    // Because ApplyFilters returns a Task, the page handles the event by rendering
                    // once when the handler starts and again after the task completes. This lets
                    // IsLoading-based disabled states show while the work runs.
                    c.AddComponentParameter(312, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Func<Task>(Page.ApplyFilters)));
                    c.AddComponentParameter(313, nameof(MudButton.Color), Color.Primary);
                    c.AddComponentParameter(314, nameof(MudButton.Variant), Variant.Outlined);
                    c.AddAttribute(315, "ChildContent", (RenderFragment)RenderApplyFiltersText);
                    c.CloseComponent();
                }
                if (Page._showClearFiltersButton)
                {
                    c.OpenComponent<MudButton>(317);
                    c.AddComponentParameter(318, nameof(MudButton.StartIcon), Icons.Material.Filled.ClearAll);
                    c.AddComponentParameter(319, nameof(MudButton.Disabled), Page.IsLoading());
                    c.AddComponentParameter(320, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Func<Task>(Page.ClearAllFilters)));
                    c.AddComponentParameter(321, nameof(MudButton.Color), Color.Secondary);
                    c.AddComponentParameter(322, nameof(MudButton.Variant), Variant.Outlined);
                    c.AddAttribute(323, "ChildContent", (RenderFragment)RenderClearFiltersText);
                    c.CloseComponent();
                }
                if (Page._showExportButton)
                {
                    c.OpenComponent<MudButton>(325);
                    c.AddComponentParameter(326, nameof(MudButton.StartIcon), Icons.Material.Filled.FileDownload);
                    c.AddComponentParameter(327, nameof(MudButton.Disabled), Page.IsLoading());
                    c.AddComponentParameter(328, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Func<Task>(Page.RenderExcel)));
                    c.AddComponentParameter(329, nameof(MudButton.Color), Color.Info);
                    c.AddComponentParameter(330, nameof(MudButton.Variant), Variant.Outlined);
                    c.AddAttribute(331, "ChildContent", (RenderFragment)RenderExportText);
                    c.CloseComponent();
                }
                // Unlike the buttons above it, Refresh gets no Disabled parameter, so it stays
                // clickable while the page is loading.
                c.OpenComponent<MudButton>(333);
                c.AddComponentParameter(334, nameof(MudButton.StartIcon), Icons.Material.Filled.Refresh);
                c.AddComponentParameter(335, nameof(MudButton.Variant), Variant.Filled);
                c.AddComponentParameter(336, nameof(MudButton.Color), Color.Surface);
                c.AddComponentParameter(337, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Func<Task>(Page.FullRefresh)));
                c.AddAttribute(338, "ChildContent", (RenderFragment)RenderRefreshText);
                c.CloseComponent();
                c.AddMarkupContent(340, "\n    ");
                c.OpenComponent<MudIconButton>(341);
                c.AddComponentParameter(342, nameof(MudIconButton.Icon), Icons.Material.Filled.Fullscreen);
                c.AddComponentParameter(343, nameof(MudIconButton.Variant), Variant.Outlined);
                c.AddComponentParameter(344, nameof(MudIconButton.Color), Color.Info);
                c.AddComponentParameter(345, nameof(MudIconButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Action(ToggleMaximized)));
                // The tooltip text is passed under the plain attribute name "title" rather than a
                // nameof parameter. It is localized like the other labels.
                c.AddComponentParameter(346, "title", Page.Localize("SUI_Report_Maximize"));
                c.CloseComponent();
            }

            internal void RenderReportName(RenderTreeBuilder c)
            {
                // Dereferences reportModel on every render, so reportModel must be assigned before
                // the toolbar first renders.
                c.AddContent(240, Page.reportModel.Name);
            }

            internal void OnSearchChanged(string c)
            {
                Page.SetSearch(c);
            }

            /// <summary>
            /// Fills the settings menu in this order: filter actions, column management, a divider,
            /// then reset-columns, the two exports and clear-column-filters. Reset-filters here
            /// calls the same ClearAllFilters as the optional toolbar button.
            /// </summary>
            internal void RenderSettingsMenu(RenderTreeBuilder c)
            {
                c.OpenComponent<MudMenuItem>(263);
                c.AddComponentParameter(264, nameof(MudMenuItem.Icon), Icons.Material.Filled.FilterListOff);
                c.AddComponentParameter(265, nameof(MudMenuItem.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Func<Task>(Page.ClearAllFilters)));
                c.AddAttribute(266, "ChildContent", (RenderFragment)RenderResetFiltersText);
                c.CloseComponent();
                c.AddMarkupContent(268, "\n");
                c.OpenComponent<MudMenuItem>(269);
                c.AddComponentParameter(270, nameof(MudMenuItem.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Action(ShowFilterPanel)));
                c.AddAttribute(271, "ChildContent", (RenderFragment)RenderShowFiltersText);
                c.CloseComponent();
                // When the page has no columns, a disabled item with the same label replaces the
                // clickable one. The menu keeps its shape but the columns panel cannot be opened.
                // The two branches use different sequence numbers, 273 and 277, so the diff treats
                // them as different items.
                if (Page.GetAllColumns().Any())
                {
                    c.OpenComponent<MudMenuItem>(273);
                    c.AddComponentParameter(274, nameof(MudMenuItem.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Action(ShowColumnsPanel)));
                    c.AddAttribute(275, "ChildContent", (RenderFragment)RenderManageColumnsText);
                    c.CloseComponent();
                }
                else
                {
                    c.OpenComponent<MudMenuItem>(277);
                    c.AddComponentParameter(278, nameof(MudMenuItem.Disabled), true);
                    c.AddAttribute(279, "ChildContent", (RenderFragment)RenderNoColumnsText);
                    c.CloseComponent();
                }
                c.OpenComponent<MudDivider>(281);
                c.CloseComponent();
                c.AddMarkupContent(282, "\n");
                c.OpenComponent<MudMenuItem>(283);
                c.AddComponentParameter(284, nameof(MudMenuItem.Icon), Icons.Material.Filled.ViewColumn);
                c.AddComponentParameter(285, nameof(MudMenuItem.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Func<Task>(Page.ResetColumns)));
                c.AddAttribute(286, "ChildContent", (RenderFragment)RenderResetColumnsText);
                c.CloseComponent();
                c.AddMarkupContent(288, "\n");
                c.OpenComponent<MudMenuItem>(289);
                c.AddComponentParameter(290, nameof(MudMenuItem.Icon), Icons.Material.Filled.Description);
                c.AddComponentParameter(291, nameof(MudMenuItem.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Func<Task>(Page.ExportCsv)));
                // Both exports are disabled when the page reports no rows. The Excel entry below
                // runs the same RenderExcel as the toolbar export button.
                c.AddComponentParameter(292, nameof(MudMenuItem.Disabled), !Page.HasRows());
                c.AddAttribute(293, "ChildContent", (RenderFragment)RenderExportCsvText);
                c.CloseComponent();
                c.AddMarkupContent(295, "\n");
                c.OpenComponent<MudMenuItem>(296);
                c.AddComponentParameter(297, nameof(MudMenuItem.Icon), Icons.Material.Filled.Settings);
                c.AddComponentParameter(298, nameof(MudMenuItem.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Func<Task>(Page.RenderExcel)));
                c.AddComponentParameter(299, nameof(MudMenuItem.Disabled), !Page.HasRows());
                c.AddAttribute(300, "ChildContent", (RenderFragment)RenderExportExcelText);
                c.CloseComponent();
                c.AddMarkupContent(302, "\n");
                c.OpenComponent<MudMenuItem>(303);
                c.AddComponentParameter(304, nameof(MudMenuItem.Icon), Icons.Material.Filled.FilterList);
                c.AddComponentParameter(305, nameof(MudMenuItem.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Func<Task>(Page.ClearColumnFilters)));
                // Disabled only when all three hold: the search text is null or empty, there are
                // no column filters, and there are no hidden columns. For example, an empty search
                // with no filters but one hidden column leaves the item enabled.
                c.AddComponentParameter(306, nameof(MudMenuItem.Disabled), string.IsNullOrEmpty(Page.searchText) && !Page.columnFilters.Any() && !Page.GetHiddenColumns().Any());
                c.AddAttribute(307, "ChildContent", (RenderFragment)RenderClearColumnFiltersText);
                c.CloseComponent();
            }

            internal void RenderResetFiltersText(RenderTreeBuilder c)
            {
                c.AddContent(267, Page.Localize("SUI_Report_ClearAllFilters"));
            }

            internal void ShowFilterPanel()
            {
                // Sets the flag rather than toggling it, so choosing this entry again while the
                // panel is open leaves it open.
                Page.isFilterPanelExpanded = true;
            }

            internal void RenderShowFiltersText(RenderTreeBuilder c)
            {
                c.AddContent(272, Page.Localize("SUI_Report_ShowFilters"));
            }

            internal void ShowColumnsPanel()
            {
                Page._showColumnsPanel = true;
            }

            internal void RenderManageColumnsText(RenderTreeBuilder c)
            {
                c.AddContent(276, Page.Localize("SUI_Report_Manage_Columns"));
            }

            /// <summary>
            /// Shows the same label as RenderManageColumnsText. Only the disabled state set at the
            /// call site distinguishes the empty-columns item.
            /// </summary>
            internal void RenderNoColumnsText(RenderTreeBuilder c)
            {
                c.AddContent(280, Page.Localize("SUI_Report_Manage_Columns"));
            }

            internal void RenderResetColumnsText(RenderTreeBuilder c)
            {
                c.AddContent(287, Page.Localize("SUI_Report_ResetAllColumns"));
            }

            internal void RenderExportCsvText(RenderTreeBuilder c)
            {
                c.AddContent(294, Page.Localize("SUI_Report_ExportCsv"));
            }

            internal void RenderExportExcelText(RenderTreeBuilder c)
            {
                c.AddContent(301, Page.Localize("SUI_Report_ExportExcel"));
            }

            internal void RenderClearColumnFiltersText(RenderTreeBuilder c)
            {
                c.AddContent(308, Page.Localize("SUI_Report_ClearColumnFilters"));
            }

            internal void RenderApplyFiltersText(RenderTreeBuilder c)
            {
                c.AddContent(316, Page.Localize("SUI_Report_ApplyFilters"));
            }

            internal void RenderClearFiltersText(RenderTreeBuilder c)
            {
                c.AddContent(324, Page.Localize("SUI_Report_ClearFilters"));
            }

            internal void RenderExportText(RenderTreeBuilder c)
            {
                c.AddContent(332, Page.Localize("SUI_Report_Export"));
            }

            internal void RenderRefreshText(RenderTreeBuilder c)
            {
                c.AddContent(339, Page.Localize("SUI_Report_Refresh"));
            }

            internal void ToggleMaximized()
            {
                // Each click flips the flag, so clicks alternate between maximized and normal. The
                // icon stays Fullscreen in both states.
                Page._isMaximized = !Page._isMaximized;
            }

            /// <summary>
            /// Emits one TemplateColumn per name, in the order GetColumnOrder returns. A new
            /// ColumnScope is created on each pass so that every header and cell fragment captures
            /// its own column name; one shared scope would leave all columns showing the last name.
            /// Every pass reuses sequence 348 without a key, so the diff matches columns by their
            /// position in the order.
            /// </summary>
            internal void RenderColumns(RenderTreeBuilder c)
            {
                foreach (var columnName in Page.GetColumnOrder())
                {
                    var scope = new ColumnScope();
                    scope.Owner = this;
                    scope.ColumnName = columnName;
                    c.OpenComponent<TemplateColumn<DynamicRow>>(348);
                    c.AddComponentParameter(349, nameof(TemplateColumn<DynamicRow>.Sortable), false);
                    c.AddComponentParameter(350, nameof(TemplateColumn<DynamicRow>.Hideable), true);
                    c.AddAttribute(351, nameof(TemplateColumn<DynamicRow>.HeaderTemplate), new RenderFragment<HeaderContext<DynamicRow>>(scope.RenderHeader));
                    c.AddAttribute(496, nameof(TemplateColumn<DynamicRow>.CellTemplate), new RenderFragment<CellContext<DynamicRow>>(scope.RenderCell));
                    c.CloseComponent();
                }
            }

            /// <summary>
            /// Draws the clear icon for the row detail view. Like the columns-panel button, it
            /// relies on the Page-bound callback to re-render after ClearSelectedRow.
            /// </summary>
            internal void RenderRowDetailCloseButton(RenderTreeBuilder c)
            {
                c.OpenComponent<MudIconButton>(385);
                c.AddComponentParameter(386, nameof(MudIconButton.Icon), Icons.Material.Filled.Clear);
                c.AddComponentParameter(387, nameof(MudIconButton.Color), Color.Default);
                c.AddComponentParameter(388, nameof(MudIconButton.Size), Size.Small);
                c.AddComponentParameter(389, nameof(MudIconButton.Edge), Edge.End);
                c.AddComponentParameter(390, nameof(MudIconButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(Page, new Action(ClearSelectedRow)));
                c.CloseComponent();
            }

            internal void ClearSelectedRow()
            {
                // Setting the selection to null is what the close button uses to dismiss the row
                // detail.
                Page._selectedRow = null;
            }

            internal void SetOption(int c)
            {
                // Receives the int value of the chosen select item, which is one of 1 to 6 from
                // RenderOptionItems.
                Page._selectedOption = c;
            }

            /// <summary>
            /// Emits six select items with values 1 to 6. Each item takes five consecutive sequence
            /// numbers: item, value and content, then the text fragment's own number, then the
            /// newline separator. For example, item 1 uses 404, 405 and 406, its text uses 407, the
            /// separator uses 408, and item 2 starts at 409.
            /// </summary>
            internal void RenderOptionItems(RenderTreeBuilder c)
            {
                RenderSelectItem(c, 404, 405, 1, 406, RenderOption1Text);
                c.AddMarkupContent(408, "\n");
                RenderSelectItem(c, 409, 410, 2, 411, RenderOption2Text);
                c.AddMarkupContent(413, "\n");
                RenderSelectItem(c, 414, 415, 3, 416, RenderOption3Text);
                c.AddMarkupContent(418, "\n");
                RenderSelectItem(c, 419, 420, 4, 421, RenderOption4Text);
                c.AddMarkupContent(423, "\n");
                RenderSelectItem(c, 424, 425, 5, 426, RenderOption5Text);
                c.AddMarkupContent(428, "\n");
                RenderSelectItem(c, 429, 430, 6, 431, RenderOption6Text);
            }

            internal void RenderOption1Text(RenderTreeBuilder c)
            {
                c.AddContent(407, Page.Localize("SUI_Report_Option1"));
            }

            internal void RenderOption2Text(RenderTreeBuilder c)
            {
                c.AddContent(412, Page.Localize("SUI_Report_Option2"));
            }

            internal void RenderOption3Text(RenderTreeBuilder c)
            {
                c.AddContent(417, Page.Localize("SUI_Report_Option3"));
            }

            internal void RenderOption4Text(RenderTreeBuilder c)
            {
                c.AddContent(422, Page.Localize("SUI_Report_Option4"));
            }

            internal void RenderOption5Text(RenderTreeBuilder c)
            {
                c.AddContent(427, Page.Localize("SUI_Report_Option5"));
            }

            internal void RenderOption6Text(RenderTreeBuilder c)
            {
                c.AddContent(432, Page.Localize("SUI_Report_Option6"));
            }

            internal void SetDate(DateTime? c)
            {
                // A null value is stored as is, so choosing no date clears the page's selected
                // date.
                Page.selectedDate = c;
            }

            internal void SetFilterText(string c)
            {
                // Stores the text as received, with no trimming or validation here.
                Page.columnFilterText = c;
            }

            /// <summary>
            /// Emits two select items with values 1 and 2, using the same five-number sequence
            /// pattern as RenderOptionItems, starting at 446.
            /// </summary>
            internal void RenderChoiceItems(RenderTreeBuilder c)
            {
                RenderSelectItem(c, 446, 447, 1, 448, RenderChoice1Text);
                c.AddMarkupContent(450, "\n");
                RenderSelectItem(c, 451, 452, 2, 453, RenderChoice2Text);
            }

            internal void RenderChoice1Text(RenderTreeBuilder c)
            {
                c.AddContent(449, Page.Localize("SUI_Report_Choice1"));
            }

            internal void RenderChoice2Text(RenderTreeBuilder c)
            {
                c.AddContent(454, Page.Localize("SUI_Report_Choice2"));
            }

            internal void RenderNotSetText(RenderTreeBuilder c)
            {
                c.AddContent(463, Page.Localize("SUI_Report_Set_Not_Set"));
            }

            internal void RenderNoNameText(RenderTreeBuilder c)
            {
                c.AddContent(470, Page.Localize("SUI_Report_No_Name"));
            }

            /// <summary>
            /// Shared builder for one MudSelectItem&lt;int&gt;. Callers pass every sequence number
            /// so each call site keeps its own fixed, unique numbers. The value is the int the
            /// surrounding select reports when this item is chosen, and content is the label
            /// fragment drawn inside it.
            /// </summary>
            private static void RenderSelectItem(RenderTreeBuilder c, int sequence, int valueSequence, int value, int contentSequence, RenderFragment content)
            {
                c.OpenComponent<MudSelectItem<int>>(sequence);
                c.AddComponentParameter(valueSequence, nameof(MudSelectItem<int>.Value), value);
                c.AddAttribute(contentSequence, "ChildContent", content);
                c.CloseComponent();
            }
        }
    }
}
