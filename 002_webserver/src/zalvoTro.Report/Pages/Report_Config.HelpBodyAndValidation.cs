/*
 * Builds this component's help drawer in code with RenderTreeBuilder, and declares the data types
 * for mapping validation results and corrections. BuildHelpDrawerContent emits a drawer header and
 * a container whose child content is BuildHelpBody. BuildHelpBody lays out the intro text, a list
 * of expandable sections filled by AddHelpSection, an info alert and two full-width buttons. The
 * close button calls CloseHelpDrawer, which clears the shared helpDrawerOpen flag. IsSelected
 * matches a file entry against the currently selected report.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using static AlriTec.ReportGenerator;
using zalvoTro.Report.Models;

namespace zalvoTro.Report.Pages;

public partial class Report_Config
{
    /// <summary>
    /// Sequence numbers here count only within this method's own frames. Each nested RenderFragment
    /// lambda restarts at 0, which is why the container opens at 2 after the header's 0 and 1.
    /// </summary>
    private void BuildHelpDrawerContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDrawerHeader>(0);
        // The title icon and text are nested two fragments deep (header, then MudText), so the
        // icon renders inline before the localized title within the h6 text.
        builder.AddAttribute(1, nameof(MudDrawerHeader.ChildContent), (RenderFragment)(header =>
        {
            header.OpenComponent<MudText>(0);
            header.AddComponentParameter(1, nameof(MudText.Typo), Typo.h6);
            header.AddAttribute(2, nameof(MudText.ChildContent), (RenderFragment)(title =>
            {
                title.OpenComponent<MudIcon>(0);
                title.AddComponentParameter(1, nameof(MudIcon.Icon), "");
                title.AddComponentParameter(2, nameof(MudIcon.Class), "");
                title.CloseComponent();
                title.AddContent(3, Localize(""));
            }));
            header.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudContainer>(2);
        builder.AddComponentParameter(3, nameof(MudContainer.Class), "");
        builder.AddComponentParameter(4, nameof(MudContainer.Style), "");
        // Passing the method group as a RenderFragment defers the body build until the container
        // renders its child content.
        builder.AddAttribute(5, nameof(MudContainer.ChildContent), (RenderFragment)BuildHelpBody);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers 0–29 are literal and unique in this method, so Blazor's diff can match each
    /// element across re-renders. Inserting a new element means choosing a new number rather than
    /// shifting the existing ones.
    /// </summary>
    private void BuildHelpBody(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, nameof(MudText.Typo), Typo.h6);
        builder.AddComponentParameter(2, nameof(MudText.Class), "");
        builder.AddAttribute(3, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(0, Localize(""))));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(4);
        builder.AddComponentParameter(5, nameof(MudText.Class), "");
        builder.AddAttribute(6, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(0, Localize(""))));
        builder.CloseComponent();

        builder.OpenComponent<MudExpansionPanels>(7);
        builder.AddAttribute(8, nameof(MudExpansionPanels.ChildContent), (RenderFragment)(panels =>
        {
            // All nine calls reuse AddHelpSection's sequence numbers 0–2. As in a loop, the panels
            // are matched by position on re-render, so their order here is also their identity.
            AddHelpSection(panels, Localize(""), Localize(""));
            AddHelpSection(panels, Localize(""), Localize(""));
            AddHelpSection(panels, Localize(""), Localize(""));
            AddHelpSection(panels, Localize(""), Localize(""));
            AddHelpSection(panels, Localize(""), Localize(""));
            AddHelpSection(panels, Localize(""), Localize(""));
            AddHelpSection(panels, Localize(""), Localize(""));
            AddHelpSection(panels, Localize(""), Localize(""));
            AddHelpSection(panels, Localize(""), Localize(""));
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudDivider>(9);
        builder.AddComponentParameter(10, nameof(MudDivider.Class), "");
        builder.CloseComponent();

        builder.OpenComponent<MudAlert>(11);
        builder.AddComponentParameter(12, nameof(MudAlert.Severity), Severity.Info);
        builder.AddComponentParameter(13, nameof(MudAlert.Dense), true);
        builder.AddAttribute(14, nameof(MudAlert.ChildContent), (RenderFragment)(alert =>
        {
            alert.OpenComponent<MudText>(0);
            alert.AddComponentParameter(1, nameof(MudText.Typo), Typo.body2);
            alert.AddAttribute(2, nameof(MudText.ChildContent), (RenderFragment)(text =>
            {
                text.OpenComponent<MudIcon>(0);
                text.AddComponentParameter(1, nameof(MudIcon.Icon), "");
                text.AddComponentParameter(2, nameof(MudIcon.Size), Size.Small);
                text.CloseComponent();
                text.AddContent(3, Localize(""));
            }));
            alert.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(15);
        builder.AddComponentParameter(16, nameof(MudButton.StartIcon), "");
        builder.AddComponentParameter(17, nameof(MudButton.Color), Color.Error);
        builder.AddComponentParameter(18, nameof(MudButton.Variant), Variant.Outlined);
        builder.AddComponentParameter(19, nameof(MudButton.FullWidth), true);
        builder.AddComponentParameter(20, nameof(MudButton.Class), "");
        // Creating the callback with this as receiver makes Blazor re-render this component after
        // the handler's task finishes.
        builder.AddComponentParameter(21, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, RunHelpActionAsync));
        builder.AddAttribute(22, nameof(MudButton.ChildContent), (RenderFragment)(text => text.AddContent(0, Localize(""))));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(23);
        // Through the EventCallback the component re-renders after the click, which lets the
        // cleared helpDrawerOpen flag take effect without an explicit StateHasChanged call.
        builder.AddComponentParameter(24, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, CloseHelpDrawer));
        builder.AddComponentParameter(25, nameof(MudButton.Color), Color.Primary);
        builder.AddComponentParameter(26, nameof(MudButton.Variant), Variant.Filled);
        builder.AddComponentParameter(27, nameof(MudButton.FullWidth), true);
        builder.AddComponentParameter(28, nameof(MudButton.Class), "");
        builder.AddAttribute(29, nameof(MudButton.ChildContent), (RenderFragment)(text => text.AddContent(0, Localize(""))));
        builder.CloseComponent();
    }

    /// <summary>
    /// Static because it only reads its arguments. The description is captured by the inner lambda
    /// and rendered as plain text content, not markup.
    /// </summary>
    private static void AddHelpSection(RenderTreeBuilder builder, string title, string description)
    {
        builder.OpenComponent<MudExpansionPanel>(0);
        builder.AddComponentParameter(1, nameof(MudExpansionPanel.Text), title);
        builder.AddAttribute(2, nameof(MudExpansionPanel.ChildContent), (RenderFragment)(panel =>
        {
            panel.OpenComponent<MudText>(0);
            panel.AddAttribute(1, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(0, description)));
            panel.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Only clears the flag. The re-render that hides the drawer comes from the event callback that
    /// invokes this method.
    /// </summary>
    private void CloseHelpDrawer()
    {
        helpDrawerOpen = false;
    }

    /// <summary>
    /// IsValid is stored separately from Errors, and nothing in this type keeps the two consistent.
    /// A caller can set IsValid true while Errors still holds entries.
    /// </summary>
    public class MappingValidationResult
    {
        public bool IsValid { get; set; }
        public List<MappingValidationError> Errors { get; set; } = new();
    }

    /// <summary>
    /// Properties initialized with null! must be assigned by whoever builds the error. Otherwise
    /// they hold null at runtime despite their non-nullable types.
    /// </summary>
    public class MappingValidationError
    {
        public MappingRow MappingRow { get; set; } = null!;
        public string ErrorType { get; set; } = null!;
        public string Message { get; set; } = null!;
        /// <summary>
        /// Both suggestions are optional; null means no suggestion of that kind was made for this
        /// row.
        /// </summary>
        public int? SuggestedNewCell { get; set; }
        public ReportDefinition? SuggestedDefinition { get; set; }
        public bool ApplyCorrection { get; set; }
    }

    public class MappingCorrection
    {
        public MappingRow OriginalRow { get; set; } = null!;
        /// <summary>
        /// NewCell, NewRow and NewColumn are independent settable values. Nothing here derives one
        /// from the others, so the creator must keep them in agreement.
        /// </summary>
        public string NewCell { get; set; } = null!;
        public int NewRow { get; set; }
        public int NewColumn { get; set; }
        public string NewPart { get; set; } = null!;
        public string NewSource { get; set; } = null!;
        public string NewTitle { get; set; } = null!;
    }

    /// <summary>
    /// When selectedReport is null the comparison is against null, so only an entry whose FileName
    /// is also null counts as selected. The string == comparison is ordinal and case-sensitive.
    /// </summary>
    private bool IsSelected(MappingFileEntry c) => c.FileName == selectedReport?.FileName;
}
