/*
 * Builds the balance-sheet section of the page by writing render-tree frames directly, without
 * Razor markup. RenderInfoCard produces a card with a translated title in the header. It renders
 * RenderExistingBalanceSheet as the card content. That method emits six MudGrid rows, and each row
 * pairs a 5-column translated label with a 7-column field bound to one Model property through a
 * setter callback. Four rows also carry an edit button that calls SearchAccountsByLine with the
 * row's label key. Each nested RenderFragment numbers its frames from 0, so sequence numbers only
 * need to be unique within one builder.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace zalvoTro.PCD.Pages;

public partial class PcdPage : ComponentBase, IDisposable
{
    // Existing balance sheet: editable amounts followed by the calculated totals.
    private void RenderExistingBalanceSheet(RenderTreeBuilder builder)
    {
        // Grid sequences step by two because RenderGrid uses both sequence and sequence + 1, so 0
        // takes 0–1, 2 takes 2–3, and the last row takes 10–11. Constant numbers let Blazor's diff
        // match each row across renders.
        RenderGrid(builder, 0, grid => RenderEditableRow(grid, "CurrentLiabilities", Model.CurrentLiabilities, value => Model.CurrentLiabilities = value));
        RenderGrid(builder, 2, grid => RenderEditableRow(grid, "LongtermLiabilities", Model.LongtermLiabilities, value => Model.LongtermLiabilities = value));
        RenderGrid(builder, 4, grid => RenderEditableRow(grid, "UntaxedReserves", Model.UntaxedReserves, value => Model.UntaxedReserves = value));
        RenderGrid(builder, 6, grid => RenderEditableRow(grid, "Equity", Model.Equity, value => Model.Equity = value));
        RenderGrid(builder, 8, grid => RenderCalculatedRow(grid, "ResultsForYear", Model.ResultsForYear, value => Model.ResultsForYear = value));
        RenderGrid(builder, 10, grid => RenderCalculatedRow(grid, "LiabilitesAndEquity", Model.LiabilitesAndEquity, value => Model.LiabilitesAndEquity = value));
    }

    /// <summary>
    /// The caller's lambda runs later with the grid's own builder, so rows use their own numbering
    /// from 0 inside each grid.
    /// </summary>
    private static void RenderGrid(RenderTreeBuilder builder, int sequence, RenderFragment content)
    {
        builder.OpenComponent<MudGrid>(sequence);
        builder.AddAttribute(sequence + 1, nameof(MudGrid.ChildContent), content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequences 0–2 in the row's builder, which is why the field column that follows starts
    /// at 10. The label text is looked up through Translate on every render.
    /// </summary>
    private void RenderLabel(RenderTreeBuilder builder, string labelKey)
    {
        builder.OpenComponent<MudItem>(0);
        builder.AddAttribute(1, nameof(MudItem.xs), 5);
        builder.AddAttribute(2, nameof(MudItem.ChildContent), (RenderFragment)(item =>
        {
            item.OpenComponent<MudText>(0);
            item.AddAttribute(1, nameof(MudText.Typo), Typo.body1);
            item.AddAttribute(2, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(0, Translate(labelKey))));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The value is read when the row is rendered, and edits flow back only through setValue.
    /// Because the callback is created with this as receiver, Blazor re-renders this component
    /// after each change, so the field then shows the updated Model value.
    /// </summary>
    private void RenderEditableRow(RenderTreeBuilder builder, string labelKey, string value, Action<string> setValue)
    {
        RenderLabel(builder, labelKey);

        // Starts at 10 so it cannot collide with the label's 0–2 in the same builder.
        builder.OpenComponent<MudItem>(10);
        builder.AddAttribute(11, nameof(MudItem.xs), 7);
        builder.AddAttribute(12, nameof(MudItem.ChildContent), (RenderFragment)(item =>
        {
            item.OpenComponent<MudPaper>(0);
            item.AddAttribute(1, nameof(MudPaper.Class), "d-inline-flex");
            item.AddAttribute(2, nameof(MudPaper.Elevation), 0);
            item.AddAttribute(3, nameof(MudPaper.ChildContent), (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudIconButton>(0);
                paper.AddAttribute(1, nameof(MudIconButton.Icon), Icons.Material.Outlined.Create);
                paper.AddAttribute(2, nameof(MudIconButton.Color), Color.Primary);
                // The button passes the same labelKey used for the label, so the handler knows
                // which line was clicked.
                paper.AddAttribute(3, nameof(MudIconButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => SearchAccountsByLine(labelKey)));
                paper.AddAttribute(4, nameof(MudIconButton.Disabled), IsDisabled);
                paper.CloseComponent();

                // Button and text field share one child builder, so the field continues at 5 after
                // the button's 0–4.
                paper.OpenComponent<MudTextField<string>>(5);
                paper.AddAttribute(6, nameof(MudTextField<string>.Class), "mx-auto");
                paper.AddAttribute(7, nameof(MudTextField<string>.Variant), Variant.Outlined);
                paper.AddAttribute(8, nameof(MudTextField<string>.Margin), Margin.Dense);
                // In MudBlazor, Immediate makes ValueChanged fire on each keystroke rather than on
                // blur. Here that behaviour depends on IsDense.
                paper.AddAttribute(9, nameof(MudTextField<string>.Immediate), IsDense);
                paper.AddAttribute(10, nameof(MudTextField<string>.Clearable), IsOutlined);
                paper.AddAttribute(11, nameof(MudTextField<string>.Typo), UseLargeTypo ? Typo.body1 : Typo.h5);
                paper.AddAttribute(12, nameof(MudTextField<string>.Value), value);
                paper.AddAttribute(13, nameof(MudTextField<string>.ValueChanged), EventCallback.Factory.Create<string>(this, setValue));
                paper.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Unlike the editable row, this row has no search button. Its field always updates
    /// immediately, shows Placeholder when empty, and carries a money adornment. The field is
    /// placed inside an h4 MudText.
    /// </summary>
    private void RenderCalculatedRow(RenderTreeBuilder builder, string labelKey, string value, Action<string> setValue)
    {
        RenderLabel(builder, labelKey);

        builder.OpenComponent<MudItem>(10);
        builder.AddAttribute(11, nameof(MudItem.xs), 7);
        builder.AddAttribute(12, nameof(MudItem.ChildContent), (RenderFragment)(item =>
        {
            item.OpenComponent<MudText>(0);
            item.AddAttribute(1, nameof(MudText.Typo), Typo.h4);
            item.AddAttribute(2, nameof(MudText.ChildContent), (RenderFragment)(text =>
            {
                // Numbering restarts at 0 because this is the MudText child builder, not the item
                // builder.
                text.OpenComponent<MudTextField<string>>(0);
                text.AddAttribute(1, nameof(MudTextField<string>.Class), "mx-auto");
                text.AddAttribute(2, nameof(MudTextField<string>.Variant), Variant.Outlined);
                text.AddAttribute(3, nameof(MudTextField<string>.Margin), Margin.Dense);
                text.AddAttribute(4, nameof(MudTextField<string>.Placeholder), Placeholder);
                text.AddAttribute(5, nameof(MudTextField<string>.Immediate), true);
                text.AddAttribute(6, nameof(MudTextField<string>.Clearable), IsOutlined);
                text.AddAttribute(7, nameof(MudTextField<string>.Adornment), Adornment.Start);
                text.AddAttribute(8, nameof(MudTextField<string>.AdornmentIcon), Icons.Material.Outlined.AttachMoney);
                text.AddAttribute(9, nameof(MudTextField<string>.AdornmentColor), Color.Info);
                text.AddAttribute(10, nameof(MudTextField<string>.Value), value);
                text.AddAttribute(11, nameof(MudTextField<string>.ValueChanged), EventCallback.Factory.Create<string>(this, setValue));
                text.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    // Gives information about existing balance sheet
    private void RenderInfoCard(RenderTreeBuilder builder)
    {
        // The header consumes sequences 0–3, so the content section below continues at 4.
        builder.OpenComponent<MudCard>(0);
        builder.AddAttribute(1, nameof(MudCard.ChildContent), (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardHeader>(0);
            card.AddAttribute(1, nameof(MudCardHeader.Style), "background-color: #FF9F1C;");
            card.AddAttribute(2, nameof(MudCardHeader.Class), "d-inline-flex");
            card.AddAttribute(3, nameof(MudCardHeader.ChildContent), (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(0);
                header.AddAttribute(1, nameof(MudText.Typo), Typo.h6);
                header.AddAttribute(2, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(0, Translate("..."))));
                header.CloseComponent();
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardContent>(4);
            // The method group converts to a RenderFragment, so the balance sheet renders with the
            // card content's own builder and its sequences 0–11 don't clash with the card's.
            card.AddAttribute(5, nameof(MudCardContent.ChildContent), (RenderFragment)RenderExistingBalanceSheet);
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
