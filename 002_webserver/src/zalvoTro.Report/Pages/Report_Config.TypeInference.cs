using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace zalvoTro.Report.Pages;

// Razor's type-inference helpers of the help drawer's list (Report.Config F4 Panel3List): a MudListItem<T> with its
// value, icon and content.
public partial class Report_Config
{
private static class 쟊
{
    private static void ListItem<T>(RenderTreeBuilder builder, int seq, T value, int seq1, string icon, int seq2, RenderFragment content)
    {
        builder.OpenComponent<MudListItem<T>>(seq);
        builder.AddComponentParameter(seq, nameof(MudListItem<T>.Value), value);
        builder.AddComponentParameter(seq1, nameof(MudListItem<T>.Icon), icon);
        builder.AddAttribute(seq2, nameof(MudListItem<T>.ChildContent), content);
        builder.CloseComponent();
    }

    public static void 잿<T>(RenderTreeBuilder b, int s, T v, int s1, string i, int s2, RenderFragment c) => ListItem(b, s, v, s1, i, s2, c);
    public static void 쟴<T>(RenderTreeBuilder b, int s, T v, int s1, string i, int s2, RenderFragment c) => ListItem(b, s, v, s1, i, s2, c);
    public static void 잕<T>(RenderTreeBuilder b, int s, T v, int s1, string i, int s2, RenderFragment c) => ListItem(b, s, v, s1, i, s2, c);
    public static void jl<T>(RenderTreeBuilder b, int s, T v, int s1, string i, int s2, RenderFragment c) => ListItem(b, s, v, s1, i, s2, c);
    public static void 자<T>(RenderTreeBuilder b, int s, T v, int s1, string i, int s2, RenderFragment c) => ListItem(b, s, v, s1, i, s2, c);
    public static void 쟫<T>(RenderTreeBuilder b, int s, T v, int s1, string i, int s2, RenderFragment c) => ListItem(b, s, v, s1, i, s2, c);
}
}
