/*
 * Renders a dialog where the user types a name for a report view, warns when that name is already
 * taken, and closes with the chosen name. The text field updates _viewName on every keystroke.
 * Each re-render reevaluates AlreadyExists for the warning and disables Save while the name is
 * blank. The name is first taken from CurrentViewName during initialization. The cascading dialog
 * instance is needed to close the dialog, and the buttons silently do nothing without it.
 */
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

using System.Text.Json;

namespace zalvoTro.Report.Components
{
    public class SaveViewDialog : ComponentBase
    {
        /// <summary>
        /// Cascaded from the MudBlazor dialog host. It is null if the component is not shown
        /// through the dialog service.
        /// </summary>
        [CascadingParameter]
        private IMudDialogInstance? _dialog { get; set; }

        /// <summary>
        /// Compared with List.Contains, which is ordinal and case-sensitive, to decide whether
        /// saving would overwrite a view.
        /// </summary>
        [Parameter]
        public List<string> ExistingViews { get; set; } = new();

        /// <summary>
        /// Used as the initial text and, when non-empty, echoed in an info alert below the field.
        /// </summary>
        [Parameter]
        public string? CurrentViewName { get; set; } = "";

        private string _viewName { get; set; } = "";

        [Inject] private zalvoTro.Report.Resources.Language.LocalLanguageService LanguageService { get; set; } = null!;

        /// <summary>
        /// The sequence numbers are literal constants that the Blazor diff relies on. New frames
        /// need their own fixed numbers, not computed ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudText>(2);
                content.AddComponentParameter(3, "Typo", Typo.h6);
                content.AddComponentParameter(4, "Class", "mb-2");
                content.AddAttribute(5, "ChildContent", (RenderFragment)(title => title.AddContent(6, Localize("SaveViewTitle"))));
                content.CloseComponent();
                content.AddMarkupContent(7, "<br />");

                content.OpenComponent<MudTextField<string>>(8);
                content.AddComponentParameter(9, "Label", Localize("ViewName"));
                content.AddComponentParameter(10, "Variant", Variant.Outlined);
                // With Immediate set, every keystroke raises ValueChanged, which re-renders the
                // dialog so the warning and the disabled state follow the text.
                content.AddComponentParameter(11, "Immediate", true);
                content.AddComponentParameter(12, "AutoFocus", true);
                content.AddComponentParameter(13, "Value", _viewName);
                content.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _viewName = value));
                content.CloseComponent();

                // For example, with ExistingViews ["Draft"], the text "Draft" raises the warning,
                // but "draft" or "Draft " do not.
                if (AlreadyExists)
                {
                    content.OpenComponent<MudAlert>(15);
                    content.AddComponentParameter(16, "Severity", Severity.Warning);
                    content.AddComponentParameter(17, "Class", "mt-2");
                    content.AddAttribute(18, "ChildContent", (RenderFragment)(alert =>
                        alert.AddContent(19, Localize("ViewAlreadyExists").Replace("{name}", _viewName))));
                    content.CloseComponent();
                }

                if (!string.IsNullOrEmpty(CurrentViewName))
                {
                    content.OpenComponent<MudAlert>(20);
                    content.AddComponentParameter(21, "Severity", Severity.Info);
                    content.AddComponentParameter(22, "Class", "mt-2");
                    content.AddAttribute(23, "ChildContent", (RenderFragment)(alert =>
                    {
                        alert.AddContent(24, Localize("CurrentView"));
                        alert.AddContent(25, ": ");
                        alert.AddContent(26, CurrentViewName);
                    }));
                    content.CloseComponent();
                }
            }));
            builder.AddAttribute(27, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(28);
                actions.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
                actions.AddComponentParameter(30, "Color", Color.Default);
                actions.AddAttribute(31, "ChildContent", (RenderFragment)(button => button.AddContent(32, Localize("Cancel"))));
                actions.CloseComponent();
                actions.AddMarkupContent(33, "&nbsp;");

                actions.OpenComponent<MudButton>(34);
                actions.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSave));
                actions.AddComponentParameter(36, "Color", Color.Primary);
                actions.AddComponentParameter(37, "Variant", Variant.Filled);
                // A whitespace-only name leaves Save disabled. OnSave checks this again before
                // closing.
                actions.AddComponentParameter(38, "Disabled", string.IsNullOrWhiteSpace(_viewName));
                actions.AddAttribute(39, "ChildContent", (RenderFragment)(button => button.AddContent(40, Localize("Save"))));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // Null becomes an empty string, which starts the dialog with Save disabled.
            _viewName = CurrentViewName ?? "";
        }

        /// <summary>
        /// An untranslated key is displayed as the key text itself.
        /// </summary>
        private string Localize(string key) => LanguageService.Get(key) ?? key;

        private bool AlreadyExists => !string.IsNullOrWhiteSpace(_viewName) &&
                                      (ExistingViews?.Contains(_viewName) ?? false);

        private void OnCancel()
        {
            if (_dialog == null) return;
            _dialog.Close(DialogResult.Cancel());
        }

        private void OnSave()
        {
            if (_dialog == null) return;
            if (string.IsNullOrWhiteSpace(_viewName)) return;

            // The result data is a (string, bool) tuple, and the bool is true when the chosen name
            // already exists.
            var isOverwriting = AlreadyExists;
            _dialog.Close(DialogResult.Ok((_viewName, isOverwriting)));
        }

    }
}
