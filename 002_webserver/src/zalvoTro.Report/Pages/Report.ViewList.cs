/*
 * Builds, by hand with a RenderTreeBuilder, the MudBlazor markup for picking and managing saved
 * report views held in a dictionary keyed by string. ConfigSelection shows a dense list of views
 * ordered by ListSortKey, with Cancel and Load buttons, while ConfigManagement shows the same
 * views in a table ordered by TableSortKey, with load, set-default and delete actions on each row
 * plus a Save button. Both read the component's shared fields _active and _defaultConfig while
 * rendering, so a change to either one only appears on the next render. The last two methods turn
 * dialog answers into plain callbacks.
 */
using zalvoTro.Report.Services;
using MudBlazor;
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using static AlriTec.ReportGenerator;
using System;
using System.Collections.Generic;
using System.Linq;
using ConfigEntry = System.Collections.Generic.KeyValuePair<string, zalvoTro.Report.Models.ReportView>;

namespace zalvoTro.Report.Pages
{
    public partial class Report : ComponentBase, IDisposable
    {
        /// <summary>
        /// Defers the Localize lookup until the fragment renders, so translated text can be passed
        /// wherever a ChildContent RenderFragment parameter is expected.
        /// </summary>
        private RenderFragment LocalizedText(string key) => builder => builder.AddContent(0, Localize(key));

        /// <summary>
        /// Emits three sibling blocks: a heading, the list of views and a right-aligned button row.
        /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        /// Each nested lambda is its own RenderFragment, so its numbering restarts at 0.
        /// </summary>
        private RenderFragment ConfigSelection(Dictionary<string, ReportView> configs) => builder =>
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.h6);
            builder.AddComponentParameter(2, "Class", ReportTexts.HeadingClass());
            builder.AddComponentParameter(3, "ChildContent", LocalizedText(ReportTexts.LoadKey()));
            builder.CloseComponent();

            builder.OpenComponent<MudList<string>>(4);
            builder.AddComponentParameter(5, "Dense", true);
            builder.AddComponentParameter(6, "Class", ReportTexts.ContentClass());
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(list =>
            {
                // An empty dictionary renders an empty list. Each foreach iteration gets a fresh
                // entry variable, so every click lambda below captures its own key.
                foreach (var entry in configs.OrderBy(ListSortKey))
                {
                    // Ordinal string equality: when _defaultConfig is null or matches no key, no
                    // item gets the chip.
                    var isDefault = entry.Key == _defaultConfig;
                    list.OpenComponent<MudListItem<string>>(0);
                    // The item carries no value, so selection goes through OnClick rather than
                    // through the list's own selected value.
                    list.AddComponentParameter(1, "Value", null);
                    // Passing this as receiver makes the component re-render once the SelectConfig
                    // handler finishes, which refreshes the highlight and the Load button state.
                    list.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectConfig(entry.Key)));
                    // For example, with _active set to "q1", only the entry keyed "q1" gets
                    // SelectedItemClass and every other entry gets ItemClass.
                    list.AddComponentParameter(3, "Class", _active == entry.Key ? ReportTexts.SelectedItemClass() : ReportTexts.ItemClass());
                    list.AddComponentParameter(4, "ChildContent", ConfigListItem(entry, isDefault));
                    list.CloseComponent();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudStack>(8);
            builder.AddComponentParameter(9, "Row", true);
            builder.AddComponentParameter(10, "Justify", Justify.FlexEnd);
            builder.AddComponentParameter(11, "Spacing", 2);
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<MudButton>(0);
                // Cancel has no disabled condition and is always clickable.
                buttons.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelAsync));
                buttons.AddComponentParameter(2, "Variant", Variant.Filled);
                buttons.AddComponentParameter(3, "ChildContent", LocalizedText(ReportTexts.CancelKey()));
                buttons.CloseComponent();

                buttons.OpenComponent<MudButton>(4);
                buttons.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadSelectedAsync));
                buttons.AddComponentParameter(6, "Color", Color.Primary);
                buttons.AddComponentParameter(7, "Variant", Variant.Filled);
                // Load stays disabled while _active is null, empty or whitespace only, such as "
                // ", so LoadSelectedAsync only runs after an item has been chosen.
                buttons.AddComponentParameter(8, "Disabled", string.IsNullOrWhiteSpace(_active));
                buttons.AddComponentParameter(9, "ChildContent", LocalizedText(ReportTexts.LoadKey()));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Lays out one list row. An element whose tag comes from ReportTexts.ItemElement wraps the
        /// name line, with the chip when isDefault is true, and a detail line built by
        /// ConfigDetails.
        /// </summary>
        private RenderFragment ConfigListItem(ConfigEntry entry, bool isDefault) => builder =>
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "Row", true);
            builder.AddComponentParameter(2, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(3, "Justify", Justify.SpaceBetween);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(stack =>
            {
                // This element stays open across both MudText children and is closed by the
                // CloseElement after them. Moving that close would change which nodes it wraps.
                stack.OpenElement(0, ReportTexts.ItemElement());

                stack.OpenComponent<MudText>(1);
                stack.AddComponentParameter(2, "Typo", Typo.body1);
                // The title lambda numbers its own frames, so the name stays at 0 and the optional
                // chip at 1 whether or not the chip is present.
                stack.AddComponentParameter(3, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddContent(0, entry.Value.Name);
                    if (isDefault)
                        title.AddContent(1, DefaultChip());
                }));
                stack.CloseComponent();

                stack.OpenComponent<MudText>(4);
                stack.AddComponentParameter(5, "Typo", Typo.button);
                stack.AddComponentParameter(6, "ChildContent", ConfigDetails(entry));
                stack.CloseComponent();

                stack.CloseElement();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Returns a new small primary chip fragment on each call. Both the list and the table use
        /// it to mark the default view.
        /// </summary>
        private RenderFragment DefaultChip() => builder =>
        {
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddComponentParameter(1, "Size", Size.Small);
            builder.AddComponentParameter(2, "Color", Color.Primary);
            builder.AddComponentParameter(3, "ChildContent", LocalizedText(ReportTexts.DefaultKey()));
            builder.CloseComponent();
        };

        /// <summary>
        /// Mirrors ConfigSelection's layout of heading, content and button row, but with a table
        /// and a single Save action.
        /// </summary>
        private RenderFragment ConfigManagement(Dictionary<string, ReportView> configs) => builder =>
        {
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.h6);
            builder.AddComponentParameter(2, "Class", ReportTexts.HeadingClass());
            builder.AddComponentParameter(3, "ChildContent", LocalizedText(ReportTexts.ManageKey()));
            builder.CloseComponent();

            builder.OpenComponent<MudTable<ConfigEntry>>(4);
            // OrderBy is deferred, so the table enumerates and sorts the dictionary when it
            // renders rather than at this line.
            builder.AddComponentParameter(5, "Items", configs.OrderBy(TableSortKey));
            builder.AddComponentParameter(6, "Dense", true);
            builder.AddComponentParameter(7, "Hover", true);
            builder.AddComponentParameter(8, "Class", ReportTexts.ContentClass());
            builder.AddComponentParameter(9, "HeaderContent", ConfigTableHeader());
            // A method group cannot convert to the object parameter directly, so the cast picks
            // the RenderFragment<ConfigEntry> delegate type MudTable expects for each row.
            builder.AddComponentParameter(10, "RowTemplate", (RenderFragment<ConfigEntry>)ConfigTableRow);
            builder.CloseComponent();

            builder.OpenComponent<MudStack>(11);
            builder.AddComponentParameter(12, "Row", true);
            builder.AddComponentParameter(13, "Justify", Justify.FlexEnd);
            builder.AddComponentParameter(14, "Spacing", 2);
            builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<MudButton>(0);
                // Save has no disabled condition, unlike Load in the selection view.
                buttons.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveCurrentAsync));
                buttons.AddComponentParameter(2, "Color", Color.Primary);
                buttons.AddComponentParameter(3, "Variant", Variant.Filled);
                buttons.AddComponentParameter(4, "ChildContent", LocalizedText(ReportTexts.SaveKey()));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Four header cells. Their order must match the four MudTd cells emitted by
        /// ConfigTableRow, or columns will misalign.
        /// </summary>
        private RenderFragment ConfigTableHeader() => builder =>
        {
            builder.OpenComponent<MudTh>(0);
            builder.AddComponentParameter(1, "ChildContent", LocalizedText(ReportTexts.NameKey()));
            builder.CloseComponent();

            builder.OpenComponent<MudTh>(2);
            builder.AddComponentParameter(3, "ChildContent", LocalizedText(ReportTexts.CreatedKey()));
            builder.CloseComponent();

            builder.OpenComponent<MudTh>(4);
            builder.AddComponentParameter(5, "ChildContent", LocalizedText(ReportTexts.ModifiedKey()));
            builder.CloseComponent();

            builder.OpenComponent<MudTh>(6);
            // The same ActionsStyle is applied to the actions cell in each row so the header and
            // the cells share one width.
            builder.AddComponentParameter(7, "Style", ReportTexts.ActionsStyle());
            builder.AddComponentParameter(8, "ChildContent", LocalizedText(ReportTexts.ActionsKey()));
            builder.CloseComponent();
        };

        private RenderFragment ConfigTableRow(ConfigEntry entry) => builder =>
        {
            builder.OpenComponent<MudTd>(0);
            // DataLabel takes a plain string, so Localize is called at once here instead of going
            // through LocalizedText. MudTable shows it as the cell label in its narrow-screen
            // layout.
            builder.AddComponentParameter(1, "DataLabel", Localize(ReportTexts.NameKey()));
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(cell =>
            {
                cell.AddContent(0, entry.Value.Name);
                // Same default check as in the list, so both views mark the same entry.
                if (entry.Key == _defaultConfig)
                    cell.AddContent(1, DefaultChip());
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudTd>(3);
            builder.AddComponentParameter(4, "DataLabel", Localize(ReportTexts.CreatedKey()));
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(cell =>
                cell.AddContent(0, entry.Value.CreatedDate.ToString(ReportTexts.DateFormat()))));
            builder.CloseComponent();

            builder.OpenComponent<MudTd>(6);
            builder.AddComponentParameter(7, "DataLabel", Localize(ReportTexts.ModifiedKey()));
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(cell =>
                cell.AddContent(0, entry.Value.ModifiedDate.ToString(ReportTexts.DateFormat()))));
            builder.CloseComponent();

            builder.OpenComponent<MudTd>(9);
            builder.AddComponentParameter(10, "DataLabel", Localize(ReportTexts.ActionsKey()));
            builder.AddComponentParameter(11, "Style", ReportTexts.ActionsStyle());
            builder.AddComponentParameter(12, "ChildContent", ConfigRowActions(entry));
            builder.CloseComponent();
        };

        /// <summary>
        /// Three tooltip-wrapped actions per row: load, make default and delete. The delete
        /// button's markup comes from DeleteButton.
        /// </summary>
        private RenderFragment ConfigRowActions(ConfigEntry entry) => builder =>
        {
            builder.OpenComponent<MudTooltip>(0);
            builder.AddComponentParameter(1, "Text", Localize(ReportTexts.LoadKey()));
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<MudIconButton>(0);
                tooltip.AddComponentParameter(1, "Icon", ReportTexts.LoadIcon());
                tooltip.AddComponentParameter(2, "Size", Size.Small);
                tooltip.AddComponentParameter(3, "Color", Color.Primary);
                // Each row's lambda captures that row's entry, so clicking acts on that view's key
                // alone and not on _active.
                tooltip.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadConfigAsync(entry.Key)));
                tooltip.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudTooltip>(3);
            builder.AddComponentParameter(4, "Text", Localize(ReportTexts.DefaultActionKey()));
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<MudIconButton>(0);
                tooltip.AddComponentParameter(1, "Icon", ReportTexts.DefaultIcon());
                tooltip.AddComponentParameter(2, "Size", Size.Small);
                tooltip.AddComponentParameter(3, "Color", Color.Info);
                // Color.Info sets this action apart from the primary-coloured load button beside
                // it.
                tooltip.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetDefaultConfigAsync(entry.Key)));
                tooltip.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudTooltip>(6);
            builder.AddComponentParameter(7, "Text", Localize(ReportTexts.DeleteKey()));
            builder.AddComponentParameter(8, "ChildContent", DeleteButton(entry));
            builder.CloseComponent();
        };

        /// <summary>
        /// Returns a delegate that already knows which dialog it belongs to, so a date picker can
        /// report just the chosen value. Each call captures its own dialog, and a null date is
        /// still forwarded to AcceptDateDialog.
        /// </summary>
        private Action<DateTime?> DateDialogHandler(ReportDialog dialog)
        {
            void Handler(DateTime? dt) => AcceptDateDialog(dialog, dt);
            return Handler;
        }

        private Action<string?> LookupDialogHandler(ReportDialog dialog)
        {
            // Writes the answer straight onto the dialog, with no further step. A null value is
            // stored as null.
            void Handler(string? value) => dialog.Answer = value;
            return Handler;
        }
    }
}
