/*
 * Code-behind of a Blazor toolbar that shows what its parent passes in. It receives the current
 * view, a header callback, a panel flag bound two ways, and a Localize function that returns the
 * key unchanged until replaced.
 */
using static AlriTec.ReportGenerator;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Text.Json;
using System.Text.Json.Serialization;
using zalvoTro.Report.Models;

namespace zalvoTro.Report.Pages
{
    /// <summary>The report toolbar: the current view's name, the header action and the panel toggle; its parent page passes them.</summary>
    public partial class ReportToolbar
    {
        [Parameter] public ReportView CurrentView { get; set; } = new();
        [Parameter] public EventCallback OnHeaderButtonClick { get; set; }
        [Parameter] public bool PanelOpen { get; set; }
        [Parameter] public EventCallback<bool> PanelOpenChanged { get; set; }
        [Parameter] public Func<string, string> Localize { get; set; } = key => key;

        /// <summary>
        /// Writing the flag updates PanelOpen and raises PanelOpenChanged with the new value, so
        /// the parent's bound field follows.
        /// </summary>
        private bool _panelOpen
        {
            get => PanelOpen;
            set { PanelOpen = value; PanelOpenChanged.InvokeAsync(value); }
        }

        private Task OnHeaderButtonClickAsync() => OnHeaderButtonClick.InvokeAsync();

        public void Dispose()
        {
        }
    }
}
