/*
 * Shows a MudBlazor dialog listing mapping validation errors and lets the user pick which
 * suggested fixes to apply. The markup is written by hand as a render tree rather than Razor, so
 * every frame carries a fixed sequence number. Each call site is given its own number range so
 * Blazor's diffing can match frames between renders. Ticking a row's checkbox writes straight into
 * that ValidationError's ApplyCorrection. The apply button turns every ticked error that has a
 * suggested cell into a Correction and closes the dialog with that list; cancel closes it with a
 * canceled result.
 */
using zalvoTro.Report.Resources.Language;
using zalvoTro.Report.Models;
using static AlriTec.ReportGenerator;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace zalvoTro.Report.Components;

public class MappingValidationDialog : ComponentBase
{
    /// <summary>
    /// Supplied by the MudBlazor dialog host, so the component must be opened as a dialog; Cancel
    /// and ApplyCorrections both close through it.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance Dialog { get; set; }


    public class ValidationResult
    {
        public bool IsValid { get; set; }
        public List<ValidationError> Errors { get; set; } = new();
    }

    public class ValidationError
    {
        public MappingRow MappingRow { get; set; }
        public string ErrorType { get; set; } // "duplicate", "overlap", "empty_part"
        public string Message { get; set; }
        /// <summary>
        /// Whether this has a value decides if the row gets a checkbox and if it can become a
        /// Correction; SuggestedDefinition is optional on top of it.
        /// </summary>
        public int? SuggestedNewCell { get; set; }
        public ReportDefinition? SuggestedDefinition { get; set; }
        /// <summary>
        /// The checkbox sets this on the error object itself, which is the same instance held in
        /// the caller's Result.Errors list, so the choice survives re-renders.
        /// </summary>
        public bool ApplyCorrection { get; set; }
    }

    [Parameter] public ValidationResult Result { get; set; }

    [Inject] private LocalLanguageService Language { get; set; }

    /// <summary>
    /// Falls back to the key itself when the language service returns null for it.
    /// </summary>
    private string Translate(string c) => Language.Get(c) ?? c;

    /// <summary>
    /// The final == true turns a null Result or null Errors into false instead of a nullable bool.
    /// Together with the filter, this keeps the apply button disabled until at least one correction
    /// is ticked.
    /// </summary>
    private bool HasCorrectionsToApply() =>
        Result?.Errors?.Any(c => c.ApplyCorrection && c.SuggestedNewCell.HasValue) == true;

    private void Cancel() => Dialog.Close(DialogResult.Cancel());

    /// <summary>
    /// Reads Result.Errors without a null check; it is only reached through the apply button, which
    /// HasCorrectionsToApply keeps disabled when there is nothing to send.
    /// </summary>
    private void ApplyCorrections()
    {
        var result = new List<Correction>();
        foreach (var error in Result.Errors
                     .Where(error => error.ApplyCorrection && error.SuggestedNewCell.HasValue))
        {
            // Each new value comes from SuggestedDefinition and falls back to the original row
            // field. For example, with SuggestedNewCell 42, FX4 "7" and FX5 null, NewCell is "42",
            // NewRow is 7, and NewColumn keeps MappingRow.Column because TryParse fails on null. A
            // non-numeric FX4 likewise keeps the original Row.
            result.Add(new()
            {
                OriginalRow = error.MappingRow,
                NewCell = error.SuggestedNewCell!.Value.ToString(),
                NewRow = int.TryParse(error.SuggestedDefinition?.FX4, out int row) ? row : error.MappingRow.Row,
                NewColumn = int.TryParse(error.SuggestedDefinition?.FX5, out int column)
                    ? column
                    : error.MappingRow.Column,
                NewPart = error.SuggestedDefinition?.KD3 ?? error.MappingRow.Part,
                NewSource = error.SuggestedDefinition?.Source ?? error.MappingRow.Source,
                NewTitle = error.SuggestedDefinition?.TXT ?? error.MappingRow.Title
            });
        }

        // The caller receives the Correction list as the dialog's data; it is never empty here
        // because the button cannot be clicked otherwise.
        Dialog.Close(DialogResult.Ok(result));
    }

    /// <summary>
    /// The dialog's output: the untouched original row plus the target values, where each New field
    /// is already resolved from the suggestion or the original row.
    /// </summary>
    public class Correction
    {
        public MappingRow OriginalRow { get; set; }
        public string NewCell { get; set; }
        public int NewRow { get; set; }
        public int NewColumn { get; set; }
        public string NewPart { get; set; }
        public string NewSource { get; set; }
        public string NewTitle { get; set; }
    }

    /// <summary>
    /// Sequence numbers are laid out as ranges: 0, 1 and 158 here, 2 to 157 for the content and 159
    /// to 174 for the actions. A new frame should take an unused number inside its call site's
    /// range.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, nameof(MudDialog.DialogContent), (RenderFragment)RenderContent);
        builder.AddAttribute(158, nameof(MudDialog.DialogActions), (RenderFragment)RenderActions);
        builder.CloseComponent();
    }

    /// <summary>
    /// Returns a deferred fragment, so translation happens when the child component renders its
    /// content.
    /// </summary>
    private RenderFragment TranslatedText(int sequence, string key) =>
        builder => builder.AddContent(sequence, Translate(key));

    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(2);
        builder.AddComponentParameter(3, nameof(MudText.Typo), Typo.h6);
        builder.AddComponentParameter(4, nameof(MudText.Class), "");
        builder.AddAttribute(5, nameof(MudText.ChildContent), TranslatedText(6, ""));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(8);
        builder.AddComponentParameter(9, nameof(MudText.Class), "");
        builder.AddAttribute(10, nameof(MudText.ChildContent), TranslatedText(11, ""));
        builder.CloseComponent();

        // A null or empty error list skips the table and falls through to the success alert; the
        // return after the caption keeps the alert out when errors exist.
        if (Result?.Errors != null && Result.Errors.Any())
        {
            builder.OpenComponent<MudTable<ValidationError>>(12);
            builder.AddComponentParameter(13, nameof(MudTable<ValidationError>.Items), Result.Errors);
            builder.AddComponentParameter(14, nameof(MudTable<ValidationError>.Dense), true);
            builder.AddComponentParameter(15, nameof(MudTable<ValidationError>.Hover), true);
            builder.AddComponentParameter(16, nameof(MudTable<ValidationError>.Bordered), true);
            builder.AddComponentParameter(17, nameof(MudTable<ValidationError>.Striped), true);
            builder.AddAttribute(18, nameof(MudTable<ValidationError>.HeaderContent), (RenderFragment)RenderHeader);
            // MudTable invokes RenderRow once per item in Items, passing that ValidationError.
            builder.AddAttribute(54, nameof(MudTable<ValidationError>.RowTemplate), (RenderFragment<ValidationError>)RenderRow);
            builder.CloseComponent();

            builder.OpenComponent<MudText>(144);
            builder.AddComponentParameter(145, nameof(MudText.Typo), Typo.caption);
            builder.AddComponentParameter(146, nameof(MudText.Class), "");
            builder.AddComponentParameter(147, nameof(MudText.Color), Color.Info);
            builder.AddAttribute(148, nameof(MudText.ChildContent), (RenderFragment)(caption =>
            {
                caption.OpenComponent<MudIcon>(149);
                caption.AddComponentParameter(150, nameof(MudIcon.Icon), "");
                caption.AddComponentParameter(151, nameof(MudIcon.Size), Size.Small);
                caption.CloseComponent();
                caption.AddMarkupContent(152, "");
                caption.AddContent(153, Translate(""));
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudAlert>(154);
        builder.AddComponentParameter(155, nameof(MudAlert.Severity), Severity.Success);
        builder.AddAttribute(156, nameof(MudAlert.ChildContent), TranslatedText(157, ""));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses three numbers (sequence, +1, +2); the header calls are spaced by four, which leaves one
    /// spare number per column.
    /// </summary>
    private void AddHeaderCell(RenderTreeBuilder builder, int sequence, string key)
    {
        builder.OpenComponent<MudTh>(sequence);
        builder.AddAttribute(sequence + 1, nameof(MudTh.ChildContent), TranslatedText(sequence + 2, key));
        builder.CloseComponent();
    }

    /// <summary>
    /// The nine header cells line up in order with the nine AddCell calls in RenderRow, so adding a
    /// column means adding to both.
    /// </summary>
    private void RenderHeader(RenderTreeBuilder builder)
    {
        AddHeaderCell(builder, 19, "");
        AddHeaderCell(builder, 23, "");
        AddHeaderCell(builder, 27, "");
        AddHeaderCell(builder, 31, "");
        AddHeaderCell(builder, 35, "");
        AddHeaderCell(builder, 39, "");
        AddHeaderCell(builder, 43, "");
        AddHeaderCell(builder, 47, "");
        AddHeaderCell(builder, 51, "");
    }

    /// <summary>
    /// Uses sequence and sequence+1; the content fragment numbers its own frames, for example 57 to
    /// 59 for the first cell.
    /// </summary>
    private static void AddCell(RenderTreeBuilder builder, int sequence, RenderFragment content)
    {
        builder.OpenComponent<MudTd>(sequence);
        builder.AddAttribute(sequence + 1, nameof(MudTd.ChildContent), content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Every cell lambda captures the same error, so the checkbox callback changes exactly the item
    /// this row was rendered for.
    /// </summary>
    private RenderFragment RenderRow(ValidationError error) => builder =>
    {
        AddCell(builder, 55, cell =>
        {
            cell.OpenElement(57, "span");
            // The span's class depends only on whether ErrorType is exactly "duplicate"; every
            // other type gets the second value.
            cell.AddAttribute(58, "class", error.ErrorType == "duplicate" ? "" : "");
            cell.AddContent(59, error.MappingRow.Cell);
            cell.CloseElement();
        });
        AddCell(builder, 61, cell => cell.AddContent(63, error.MappingRow.Text));
        AddCell(builder, 65, cell => cell.AddContent(67, error.MappingRow.Row));
        AddCell(builder, 69, cell => cell.AddContent(71, error.MappingRow.Column));
        AddCell(builder, 73, cell => cell.AddContent(75, error.MappingRow.Part));
        AddCell(builder, 77, cell => cell.AddContent(79, error.MappingRow.Source));
        AddCell(builder, 81, cell => RenderErrorType(cell, error));
        AddCell(builder, 99, cell => RenderSuggestion(cell, error));
        AddCell(builder, 136, cell => RenderApplyCheckBox(cell, error));
    };

    /// <summary>
    /// Takes five numbers, sequence to sequence+4, which is why the chips start at 83, 88 and 93.
    /// </summary>
    private void AddChip(RenderTreeBuilder builder, int sequence, Color color, string key)
    {
        builder.OpenComponent<MudChip<string>>(sequence);
        builder.AddComponentParameter(sequence + 1, nameof(MudChip<string>.Size), (Size?)Size.Small);
        builder.AddComponentParameter(sequence + 2, nameof(MudChip<string>.Color), (Color?)color);
        builder.AddAttribute(sequence + 3, nameof(MudChip<string>.ChildContent), TranslatedText(sequence + 4, key));
        builder.CloseComponent();
    }

    /// <summary>
    /// The comparisons are exact and case-sensitive, and any other ErrorType leaves the cell empty.
    /// </summary>
    private void RenderErrorType(RenderTreeBuilder builder, ValidationError error)
    {
        if (error.ErrorType == "duplicate")
            AddChip(builder, 83, Color.Error, "");
        else if (error.ErrorType == "overlap")
            AddChip(builder, 88, Color.Warning, "");
        else if (error.ErrorType == "empty_part")
            AddChip(builder, 93, Color.Info, "");
    }

    /// <summary>
    /// Takes five numbers; the callers step by six, so the markup separator between lines uses the
    /// sixth, for example 108 after 103.
    /// </summary>
    private void AddSuggestionLine(RenderTreeBuilder builder, int sequence, string key, object value)
    {
        builder.OpenElement(sequence, "strong");
        builder.AddContent(sequence + 1, Translate(key));
        builder.AddContent(sequence + 2, "");
        builder.CloseElement();
        builder.AddContent(sequence + 3, "");
        builder.AddContent(sequence + 4, value);
    }

    private void RenderSuggestion(RenderTreeBuilder builder, ValidationError error)
    {
        // Needs both values; a row with a suggested cell but no definition shows the fallback text
        // yet still gets a checkbox, and its Correction keeps the original row's values.
        if (error.SuggestedNewCell.HasValue && error.SuggestedDefinition != null)
        {
            builder.OpenElement(101, "div");
            builder.AddAttribute(102, "class", "");
            AddSuggestionLine(builder, 103, "", error.SuggestedNewCell);
            builder.AddMarkupContent(108, "");
            AddSuggestionLine(builder, 109, "", error.SuggestedDefinition.FX4);
            builder.AddMarkupContent(114, "");
            AddSuggestionLine(builder, 115, "", error.SuggestedDefinition.FX5);
            builder.AddMarkupContent(120, "");
            AddSuggestionLine(builder, 121, "", error.SuggestedDefinition.KD3);
            builder.AddMarkupContent(126, "");
            AddSuggestionLine(builder, 127, "", error.SuggestedDefinition.Source);
            builder.CloseElement();
            return;
        }

        builder.OpenElement(132, "span");
        builder.AddAttribute(133, "class", "");
        builder.AddContent(134, Translate(""));
        builder.CloseElement();
    }

    private void RenderApplyCheckBox(RenderTreeBuilder builder, ValidationError error)
    {
        if (error.SuggestedNewCell.HasValue)
        {
            builder.OpenComponent<MudCheckBox<bool>>(138);
            builder.AddComponentParameter(139, nameof(MudCheckBox<bool>.Color), Color.Primary);
            builder.AddComponentParameter(140, nameof(MudCheckBox<bool>.Dense), true);
            builder.AddComponentParameter(141, nameof(MudCheckBox<bool>.Value), error.ApplyCorrection);
            // Passing this as receiver makes Blazor re-render the dialog after each toggle, which
            // recomputes the apply button's Disabled state.
            builder.AddComponentParameter(142, nameof(MudCheckBox<bool>.ValueChanged),
                EventCallback.Factory.Create<bool>(this, value => error.ApplyCorrection = value));
            builder.CloseComponent();
            return;
        }

        // Rows without a suggested cell get static markup instead of a checkbox, so they can never
        // be ticked.
        builder.AddMarkupContent(143, "");
    }

    /// <summary>
    /// The cancel button sits on the left, and the spacer pushes the apply button to the right
    /// edge.
    /// </summary>
    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(159);
        builder.AddComponentParameter(160, nameof(MudButton.OnClick),
            EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(161, nameof(MudButton.Color), Color.Default);
        builder.AddComponentParameter(162, nameof(MudButton.Variant), Variant.Filled);
        builder.AddAttribute(163, nameof(MudButton.ChildContent), TranslatedText(164, ""));
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(166);
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(168);
        builder.AddComponentParameter(169, nameof(MudButton.OnClick),
            EventCallback.Factory.Create<MouseEventArgs>(this, ApplyCorrections));
        builder.AddComponentParameter(170, nameof(MudButton.Color), Color.Primary);
        builder.AddComponentParameter(171, nameof(MudButton.Variant), Variant.Filled);
        builder.AddComponentParameter(172, nameof(MudButton.Disabled), !HasCorrectionsToApply());
        builder.AddAttribute(173, nameof(MudButton.ChildContent), TranslatedText(174, ""));
        builder.CloseComponent();
    }
}
