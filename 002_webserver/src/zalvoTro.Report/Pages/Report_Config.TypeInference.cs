using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace zalvoTro.Report.Pages;

// Razor's type-inference helper of the help drawer's list (Panel3List): a MudListItem<T> with its value, icon and content.
public partial class Report_Config
{
private static class TypeInference
{
    /// <summary>
    /// Generic helper so T is inferred from value; the sequence numbers come from the caller's
    /// render tree.
    /// </summary>
    public static void CreateMudListItem<T>(RenderTreeBuilder builder, int seq, T value, int seq1, string icon, int seq2, RenderFragment content)
    {
        builder.OpenComponent<MudListItem<T>>(seq);
        builder.AddComponentParameter(seq, nameof(MudListItem<T>.Value), value);
        builder.AddComponentParameter(seq1, nameof(MudListItem<T>.Icon), icon);
        builder.AddAttribute(seq2, nameof(MudListItem<T>.ChildContent), content);
        builder.CloseComponent();
    }
}
}
