/*
 * Shows a MudBlazor dialog that lists saved report views and closes with the user's choice.
 * BuildRenderTree gives MudDialog two fragments. BuildContent renders a table of the Views
 * dictionary, one row per entry through BuildRow, or an info alert when the dictionary is null or
 * empty. BuildActions renders a close button. Each row's buttons close the cascaded dialog
 * instance with an Ok result naming an action and the entry's key, while the close button returns
 * Cancel.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using zalvoTro.Report.Models;
using zalvoTro.Report.Resources.Language;

namespace zalvoTro.Report.Components;

public class ManageViewsDialog : ComponentBase
{
    /// <summary>
    /// Supplied by the enclosing dialog as a cascading value; every close path goes through it, so
    /// the component has to be rendered as dialog content for these calls to reach an instance.
    /// </summary>
    [CascadingParameter] private IMudDialogInstance MudDialog { get; set; } = null!;
    
    [Parameter]
    public Dictionary<string, ReportView>? Views { get; set; }
    
    [Parameter]
    public string? CurrentViewName { get; set; } = string.Empty;
    
    [Inject] private LocalLanguageService LanguageService { get; set; } = null!;
    
    /// <summary>
    /// Falls back to the key itself when no translation is found, so Localize("Close") shows
    /// "Close" in that case.
    /// </summary>
    private string Localize(string c) => LanguageService.Get(c) ?? c;

    private void Cancel() => MudDialog.Close(DialogResult.Cancel());

    /// <summary>
    /// All three result methods close the dialog with the same two-string tuple shape and differ
    /// only in the Action text, so a caller tells them apart by that string and reads the
    /// dictionary key from ViewName.
    /// </summary>
    private void SelectView(string viewName) => MudDialog.Close(DialogResult.Ok((Action: "load", ViewName: viewName)));

    private void DeleteView(string viewName) => MudDialog.Close(DialogResult.Ok((Action: "delete", ViewName: viewName)));

    private void SetDefaultView(string viewName) => MudDialog.Close(DialogResult.Ok((Action: "setdefault", ViewName: viewName)));

    /// <summary>
    /// Sequence numbers are fixed literals per call site, as Blazor's diffing expects, and they
    /// increase through the nested fragments; a new frame needs its own constant number.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)BuildContent);
        builder.AddAttribute(75, "DialogActions", (RenderFragment)BuildActions);
        builder.CloseComponent();
    }

    private void BuildContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(2);
        builder.AddComponentParameter(3, "Typo", Typo.h6);
        builder.AddComponentParameter(4, "Class", "mb-4");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(b => b.AddContent(6, Localize("ManageViews"))));
        builder.CloseComponent();

        // The table shows only when at least one view exists; otherwise control falls through to
        // the alert below.
        if (Views != null && Views.Any())
        {
            builder.OpenComponent<MudTable<KeyValuePair<string, ReportView>>>(7);
            builder.AddComponentParameter(8, "Items", Views);
            builder.AddComponentParameter(9, "Hover", true);
            builder.AddComponentParameter(10, "Dense", true);
            builder.AddComponentParameter(11, "Striped", true);
            builder.AddComponentParameter(12, "Bordered", true);
            builder.AddAttribute(13, "HeaderContent", (RenderFragment)BuildHeader);
            builder.AddAttribute(29, "RowTemplate", (RenderFragment<KeyValuePair<string, ReportView>>)BuildRow);
            builder.CloseComponent();
            // Returning here keeps the alert from also rendering under the table.
            return;
        }

        builder.OpenComponent<MudAlert>(71);
        builder.AddComponentParameter(72, "Severity", Severity.Info);
        builder.AddAttribute(73, "ChildContent", (RenderFragment)(b => b.AddContent(74, Localize("NoSavedViews"))));
        builder.CloseComponent();
    }

    private void BuildHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(14);
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(b => b.AddContent(16, Localize("Name"))));
        builder.CloseComponent();
        builder.OpenComponent<MudTh>(18);
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(b => b.AddContent(20, Localize("Created"))));
        builder.CloseComponent();
        builder.OpenComponent<MudTh>(22);
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(b => b.AddContent(24, Localize("Modified"))));
        builder.CloseComponent();
        builder.OpenComponent<MudTh>(26);
        builder.AddAttribute(27, "ChildContent", (RenderFragment)(b => b.AddContent(28, Localize("Actions"))));
        builder.CloseComponent();
    }

    /// <summary>
    /// The table calls this once per dictionary entry, and each inner lambda captures that row's
    /// view, so every button acts on its own row's key.
    /// </summary>
    private RenderFragment BuildRow(KeyValuePair<string, ReportView> view) => builder =>
    {
        builder.OpenComponent<MudTd>(30);
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(b =>
        {
            // Only the row whose key equals CurrentViewName gets the check icon before its display
            // name.
            if (view.Key == CurrentViewName)
            {
                b.OpenComponent<MudIcon>(32);
                b.AddComponentParameter(33, "Icon", Icons.Material.Filled.CheckCircle);
                b.AddComponentParameter(34, "Size", Size.Small);
                b.AddComponentParameter(35, "Color", Color.Success);
                b.CloseComponent();
            }
            b.OpenElement(36, "span");
            b.AddContent(37, view.Value.Name);
            b.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(39);
        builder.AddAttribute(40, "ChildContent", (RenderFragment)(b => b.AddContent(41, view.Value.CreatedDate.ToString("yyyy-MM-dd HH:mm"))));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(43);
        builder.AddAttribute(44, "ChildContent", (RenderFragment)(b =>
        {
            // A modified time appears only when it is later than the created time, so a view whose
            // two timestamps are equal shows "-" instead.
            if (view.Value.ModifiedDate > view.Value.CreatedDate)
            {
                b.AddContent(45, view.Value.ModifiedDate.ToString("yyyy-MM-dd HH:mm"));
                return;
            }
            b.AddMarkupContent(46, "-");
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(48);
        builder.AddAttribute(49, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudIconButton>(50);
            b.AddComponentParameter(51, "Icon", Icons.Material.Filled.FolderOpen);
            b.AddComponentParameter(52, "Size", Size.Small);
            b.AddComponentParameter(53, "Color", Color.Primary);
            b.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectView(view.Key)));
            b.AddComponentParameter(55, "title", Localize("LoadView"));
            b.CloseComponent();

            b.OpenComponent<MudIconButton>(57);
            b.AddComponentParameter(58, "Icon", Icons.Material.Filled.Star);
            b.AddComponentParameter(59, "Size", Size.Small);
            b.AddComponentParameter(60, "Color", Color.Info);
            b.AddComponentParameter(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetDefaultView(view.Key)));
            // The star button is enabled only on the current view's row, so a view can be made the
            // default only while it is the one selected.
            b.AddComponentParameter(62, "Disabled", view.Key != CurrentViewName);
            b.AddComponentParameter(63, "title", Localize("SetDefaultView"));
            b.CloseComponent();

            b.OpenComponent<MudIconButton>(65);
            b.AddComponentParameter(66, "Icon", Icons.Material.Filled.Delete);
            b.AddComponentParameter(67, "Size", Size.Small);
            b.AddComponentParameter(68, "Color", Color.Error);
            b.AddComponentParameter(69, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteView(view.Key)));
            b.AddComponentParameter(70, "title", Localize("DeleteView"));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    };

    private void BuildActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(76);
        // Closing here yields a cancelled result, which differs from the Ok results sent by the
        // row buttons.
        builder.AddComponentParameter(77, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(78, "Color", Color.Default);
        builder.AddAttribute(79, "ChildContent", (RenderFragment)(b => b.AddContent(80, Localize("Close"))));
        builder.CloseComponent();
    }
}
