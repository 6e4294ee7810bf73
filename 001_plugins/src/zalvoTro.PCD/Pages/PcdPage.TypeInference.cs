// The Razor type-inference helpers that PcdPage's render pieces call: each opens one MudBlazor component
// and passes its parameters; only what the callers use.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

/// <summary>
/// Each helper opens one component at the caller's sequence number, sets named parameters at the
/// caller's further numbers, and closes it. Blazor's diff matches frames by these numbers, so each
/// call site must pass the same numbers on every render. The generic T is inferred from the value
/// argument, which fixes the component type; a string value gives MudTextField&lt;string&gt;.
/// </summary>
internal static class TypeInference
{
    // An amount line: Class, Variant, Margin, Immediate, Clearable, Typo, Value.
    public static void RenderTextField<T>(RenderTreeBuilder builder, int seq, int s0, string cls, int s1, Variant variant, int s2, Margin margin,
        int s3, bool immediate, int s4, bool clearable, int s5, Typo typo, int s6, T value, int s7, EventCallback<T> valueChanged)
    {
        // T comes from value, so value and valueChanged must carry the same type, or the call does
        // not compile.
        builder.OpenComponent<MudTextField<T>>(seq);
        builder.AddComponentParameter(s0, "Class", cls);
        builder.AddComponentParameter(s1, "Variant", variant);
        builder.AddComponentParameter(s2, "Margin", margin);
        // Immediate makes the field update its value while typing instead of when it loses focus.
        builder.AddComponentParameter(s3, "Immediate", immediate);
        builder.AddComponentParameter(s4, "Clearable", clearable);
        builder.AddComponentParameter(s5, "Typo", typo);
        // Value and ValueChanged together form the two-way binding: the field shows value and
        // hands each edit back through valueChanged.
        builder.AddComponentParameter(s6, "Value", value);
        builder.AddComponentParameter(s7, "ValueChanged", valueChanged);
        builder.CloseComponent();
    }

    // A computed line: Class, Variant, Margin, Placeholder, Immediate, Clearable, Adornment, AdornmentIcon, AdornmentColor, Value.
    public static void RenderAdornedTextField<T>(RenderTreeBuilder builder, int seq, int s0, string cls, int s1, Variant variant, int s2, Margin margin,
        int s3, string placeholder, int s4, bool immediate, int s5, bool clearable, int s6, Adornment adornment, int s7, string adornmentIcon,
        int s8, Color adornmentColor, int s9, T value, int s10, EventCallback<T> valueChanged)
    {
        // Unlike RenderTextField, this sets no Typo. The adornment places adornmentIcon, in
        // adornmentColor, on the side that adornment selects.
        builder.OpenComponent<MudTextField<T>>(seq);
        builder.AddComponentParameter(s0, "Class", cls);
        builder.AddComponentParameter(s1, "Variant", variant);
        builder.AddComponentParameter(s2, "Margin", margin);
        // The placeholder shows only while the field is empty.
        builder.AddComponentParameter(s3, "Placeholder", placeholder);
        builder.AddComponentParameter(s4, "Immediate", immediate);
        builder.AddComponentParameter(s5, "Clearable", clearable);
        builder.AddComponentParameter(s6, "Adornment", adornment);
        builder.AddComponentParameter(s7, "AdornmentIcon", adornmentIcon);
        builder.AddComponentParameter(s8, "AdornmentColor", adornmentColor);
        builder.AddComponentParameter(s9, "Value", value);
        builder.AddComponentParameter(s10, "ValueChanged", valueChanged);
        builder.CloseComponent();
    }

    // The licence key: Variant, Margin, Immediate, FullWidth, Value.
    public static void RenderLicenseTextField(RenderTreeBuilder builder, int seq, int s0, Variant variant, int s1, Margin margin, int s2, bool immediate,
        int s3, bool fullWidth, int s4, string value, int s5, EventCallback<string> valueChanged)
    {
        // Typed to string because the licence key is text. FullWidth stretches the field across
        // its container.
        builder.OpenComponent<MudTextField<string>>(seq);
        builder.AddComponentParameter(s0, "Variant", variant);
        builder.AddComponentParameter(s1, "Margin", margin);
        builder.AddComponentParameter(s2, "Immediate", immediate);
        builder.AddComponentParameter(s3, "FullWidth", fullWidth);
        builder.AddComponentParameter(s4, "Value", value);
        builder.AddComponentParameter(s5, "ValueChanged", valueChanged);
        builder.CloseComponent();
    }

    // The drill-down grid's quick filter.
    public static void RenderSearchTextField(RenderTreeBuilder builder, int seq, int s0, string placeholder, int s1, Adornment adornment, int s2, bool immediate,
        int s3, string adornmentIcon, int s4, Size iconSize, int s5, string cls, int s6, string value, int s7, EventCallback<string> valueChanged)
    {
        // The value is searchText, which GetQuickFilter matches case-insensitively against eight
        // account fields. An empty text lets every row through.
        builder.OpenComponent<MudTextField<string>>(seq);
        builder.AddComponentParameter(s0, "Placeholder", placeholder);
        builder.AddComponentParameter(s1, "Adornment", adornment);
        builder.AddComponentParameter(s2, "Immediate", immediate);
        builder.AddComponentParameter(s3, "AdornmentIcon", adornmentIcon);
        // IconSize sets the size of the adornment icon only.
        builder.AddComponentParameter(s4, "IconSize", iconSize);
        builder.AddComponentParameter(s5, "Class", cls);
        builder.AddComponentParameter(s6, "Value", value);
        builder.AddComponentParameter(s7, "ValueChanged", valueChanged);
        builder.CloseComponent();
    }

    /// <summary>
    /// T is inferred from inferType and TProperty from the property expression. The column reads
    /// each row's value through that expression.
    /// </summary>
    public static void RenderPropertyColumn<T, TProperty>(RenderTreeBuilder builder, int seq, T inferType, int s0,
        System.Linq.Expressions.Expression<Func<T, TProperty>> property, int s1, string title)
    {
        builder.OpenComponent<PropertyColumn<T, TProperty>>(seq);
        builder.AddComponentParameter(s0, "Property", property);
        // Title heads the column; the drill-down passes ERP field ids here, such as KTO.
        builder.AddComponentParameter(s1, "Title", title);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each Create*Field method forwards its arguments unchanged to RenderTextField or
    /// RenderAdornedTextField, so they differ only in name. A change to either helper reaches every
    /// line built through these methods.
    /// </summary>
    public static class ComponentFactory
    {
        public static void CreateRevenueField<T>(RenderTreeBuilder b, int seq, int s0, string c, int s1, Variant v, int s2, Margin m, int s3, bool i, int s4, bool cl, int s5, Typo t, int s6, T value, int s7, EventCallback<T> changed)
            => RenderTextField(b, seq, s0, c, s1, v, s2, m, s3, i, s4, cl, s5, t, s6, value, s7, changed);

        public static void CreateCostsOfGoodsField<T>(RenderTreeBuilder b, int seq, int s0, string c, int s1, Variant v, int s2, Margin m, int s3, bool i, int s4, bool cl, int s5, Typo t, int s6, T value, int s7, EventCallback<T> changed)
            => RenderTextField(b, seq, s0, c, s1, v, s2, m, s3, i, s4, cl, s5, t, s6, value, s7, changed);

        public static void CreatePersonnelCostsField<T>(RenderTreeBuilder b, int seq, int s0, string c, int s1, Variant v, int s2, Margin m, int s3, bool i, int s4, bool cl, int s5, Typo t, int s6, T value, int s7, EventCallback<T> changed)
            => RenderTextField(b, seq, s0, c, s1, v, s2, m, s3, i, s4, cl, s5, t, s6, value, s7, changed);

        public static void CreateOtherExpensesField<T>(RenderTreeBuilder b, int seq, int s0, string c, int s1, Variant v, int s2, Margin m, int s3, bool i, int s4, bool cl, int s5, Typo t, int s6, T value, int s7, EventCallback<T> changed)
            => RenderTextField(b, seq, s0, c, s1, v, s2, m, s3, i, s4, cl, s5, t, s6, value, s7, changed);

        public static void CreateDepreciationField<T>(RenderTreeBuilder b, int seq, int s0, string c, int s1, Variant v, int s2, Margin m, int s3, bool i, int s4, bool cl, int s5, Typo t, int s6, T value, int s7, EventCallback<T> changed)
            => RenderTextField(b, seq, s0, c, s1, v, s2, m, s3, i, s4, cl, s5, t, s6, value, s7, changed);

        /// <summary>
        /// CreateResultField, CreateResultsAfterNetFinancialField and CreateResultsField go through
        /// the adorned helper; the other Create*Field methods use the plain one.
        /// </summary>
        public static void CreateResultField<T>(RenderTreeBuilder b, int seq, int s0, string c, int s1, Variant v, int s2, Margin m, int s3, string p, int s4, bool i, int s5, bool cl,
            int s6, Adornment a, int s7, string icon, int s8, Color color, int s9, T value, int s10, EventCallback<T> changed)
            => RenderAdornedTextField(b, seq, s0, c, s1, v, s2, m, s3, p, s4, i, s5, cl, s6, a, s7, icon, s8, color, s9, value, s10, changed);

        // Net financial items and other items (amount lines); results after net financial items and results (computed).
        public static void CreateNetFinancialField<T>(RenderTreeBuilder b, int seq, int s0, string c, int s1, Variant v, int s2, Margin m, int s3, bool i, int s4, bool cl, int s5, Typo t, int s6, T value, int s7, EventCallback<T> changed)
            => RenderTextField(b, seq, s0, c, s1, v, s2, m, s3, i, s4, cl, s5, t, s6, value, s7, changed);

        public static void CreateOtherField<T>(RenderTreeBuilder b, int seq, int s0, string c, int s1, Variant v, int s2, Margin m, int s3, bool i, int s4, bool cl, int s5, Typo t, int s6, T value, int s7, EventCallback<T> changed)
            => RenderTextField(b, seq, s0, c, s1, v, s2, m, s3, i, s4, cl, s5, t, s6, value, s7, changed);

        public static void CreateResultsAfterNetFinancialField<T>(RenderTreeBuilder b, int seq, int s0, string c, int s1, Variant v, int s2, Margin m, int s3, string p, int s4, bool i, int s5, bool cl,
            int s6, Adornment a, int s7, string icon, int s8, Color color, int s9, T value, int s10, EventCallback<T> changed)
            => RenderAdornedTextField(b, seq, s0, c, s1, v, s2, m, s3, p, s4, i, s5, cl, s6, a, s7, icon, s8, color, s9, value, s10, changed);

        public static void CreateResultsField<T>(RenderTreeBuilder b, int seq, int s0, string c, int s1, Variant v, int s2, Margin m, int s3, string p, int s4, bool i, int s5, bool cl,
            int s6, Adornment a, int s7, string icon, int s8, Color color, int s9, T value, int s10, EventCallback<T> changed)
            => RenderAdornedTextField(b, seq, s0, c, s1, v, s2, m, s3, p, s4, i, s5, cl, s6, a, s7, icon, s8, color, s9, value, s10, changed);

        // Year and period: a select with its items.
        public static void RenderSelect<T>(RenderTreeBuilder builder, int seq, int s0, T value, int s1, EventCallback<T> valueChanged, int s2, RenderFragment items)
        {
            // items is passed as ChildContent, so the options are whatever the fragment renders,
            // such as the item lists of FragmentCache.
            builder.OpenComponent<MudSelect<T>>(seq);
            builder.AddComponentParameter(s0, "Value", value);
            builder.AddComponentParameter(s1, "ValueChanged", valueChanged);
            builder.AddComponentParameter(s2, "ChildContent", items);
            builder.CloseComponent();
        }

        // Cost centre, project, extra: Variant, Margin, Immediate, Value.
        public static void CreateDimensionField<T>(RenderTreeBuilder builder, int seq, int s0, Variant variant, int s1, Margin margin, int s2, bool immediate, int s3, T value, int s4, EventCallback<T> valueChanged)
        {
            // Unlike the amount lines, this sets no Class, Clearable or Typo.
            builder.OpenComponent<MudTextField<T>>(seq);
            builder.AddComponentParameter(s0, "Variant", variant);
            builder.AddComponentParameter(s1, "Margin", margin);
            builder.AddComponentParameter(s2, "Immediate", immediate);
            builder.AddComponentParameter(s3, "Value", value);
            builder.AddComponentParameter(s4, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }

        // Profit: Class, Typo, Variant, Margin, HelperText, Immediate, Clearable, Value.
        public static void CreateProfitField<T>(RenderTreeBuilder builder, int seq, int s0, string cls, int s1, Typo typo, int s2, Variant variant, int s3, Margin margin, int s4, string helperText,
            int s5, bool immediate, int s6, bool clearable, int s7, T value, int s8, EventCallback<T> valueChanged)
        {
            builder.OpenComponent<MudTextField<T>>(seq);
            builder.AddComponentParameter(s0, "Class", cls);
            builder.AddComponentParameter(s1, "Typo", typo);
            builder.AddComponentParameter(s2, "Variant", variant);
            builder.AddComponentParameter(s3, "Margin", margin);
            // The helper text appears below the field.
            builder.AddComponentParameter(s4, "HelperText", helperText);
            builder.AddComponentParameter(s5, "Immediate", immediate);
            builder.AddComponentParameter(s6, "Clearable", clearable);
            builder.AddComponentParameter(s7, "Value", value);
            builder.AddComponentParameter(s8, "ValueChanged", valueChanged);
            builder.CloseComponent();
        }

        // The balance types: one radio each, Value, Size, label.
        public static void RenderRadioOption<T>(RenderTreeBuilder builder, int seq, int s0, T value, int s1, Size size, int s2, RenderFragment label)
        {
            // The radio counts as selected when its group's value equals this Value, one of the
            // codes D, F, B, P or A.
            builder.OpenComponent<MudRadio<T>>(seq);
            builder.AddComponentParameter(s0, "Value", value);
            builder.AddComponentParameter(s1, "Size", size);
            builder.AddComponentParameter(s2, "ChildContent", label);
            builder.CloseComponent();
        }
    }
}

namespace zalvoTro.PCD.Pages
{
    // The cached static item lists of the year and period selects.
    internal static class FragmentCache
    {
        /// <summary>
        /// These are static, so one pair of fragments is shared by every PcdPage instance in the
        /// process.
        /// </summary>
        public static RenderFragment YearItems, PeriodItems;

        public static class ItemRenderers
        {
            // Fiscal years by their one-digit code, the last ten.
            public static void Years(RenderTreeBuilder builder)
            {
                // Lists ten years, from the current one downwards. The value is the last digit and
                // the text is the full year; a year ending in 5 gives value "5". Ten consecutive
                // years have ten different last digits, which keeps the keys set in Item distinct.
                // An eleventh year would repeat a digit, and Blazor rejects duplicate keys among
                // siblings.
                for (var year = DateTime.Now.Year; year > DateTime.Now.Year - 10; year--)
                    Item(builder, (year % 10).ToString(), year.ToString());
            }

            // Periods 1-12; 0 = all.
            public static void Periods(RenderTreeBuilder builder)
            {
                // Thirteen items, 0 to 12, with value and text equal. Period starts as "0" in
                // PcdPage, so the select opens on 0, which stands for all periods.
                for (var period = 0; period <= 12; period++)
                    Item(builder, period.ToString(), period.ToString());
            }

            /// <summary>
            /// Every item uses the same sequence numbers 883 to 886, which is allowed inside a
            /// loop; SetKey(value) is what tells the items apart when the list changes.
            /// </summary>
            private static void Item(RenderTreeBuilder builder, string value, string text)
            {
                builder.OpenComponent<MudSelectItem<string>>(883);
                builder.SetKey(value);
                builder.AddComponentParameter(884, "Value", value);
                // The shown text can differ from the stored value: a year displays in full while
                // the select keeps its one-digit code.
                builder.AddComponentParameter(885, "ChildContent", (RenderFragment)(b => b.AddContent(886, text)));
                builder.CloseComponent();
            }
        }
    }
}
