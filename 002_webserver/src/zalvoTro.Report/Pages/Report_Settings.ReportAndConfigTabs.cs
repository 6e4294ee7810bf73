/*
 * Builds parts of the report settings page as Blazor render-tree code: the report-side controls
 * and the whole configuration tab. Each method adds MudBlazor inputs to a RenderTreeBuilder. Each
 * input reads its value from the shared `settings` object, and its ValueChanged callback writes
 * back to the same property, which gives two-way binding without any separate save step. Report
 * controls bind to `settings.Report`. ConfigurationTabContent lays out a grid bound to
 * `settings.Config` and `settings.Magic`, and embeds other section methods of this partial class
 * as cell content. Every Open call must be matched by a Close on the same builder before the
 * method returns.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace zalvoTro.Report.Pages;

public partial class Report_Settings
{
    /// <summary>
    /// Renders a label, a native color picker and a text field, all tied to
    /// `settings.Report.SummaryTextColor`. Because both inputs write the same property, picking a
    /// color fills the text field on the next render, and typing a value moves the picker.
    /// </summary>
    private void SummaryCardTextColorSection(RenderTreeBuilder __builder)
    {
        // The integer on every builder call is a sequence number that Blazor's diffing uses to
        // match frames between renders. Each call site keeps its own fixed number, and the numbers
        // rise through the method, so reordering calls means renumbering them too.
        __builder.OpenComponent<MudText>(228);
        // The lambda gets its own builder, `__builder5`, which writes only into the MudText's
        // child content, not into the outer tree.
        __builder.AddAttribute(229, "ChildContent", new RenderFragment(__builder5 =>
        {
            __builder5.AddContent(230, Localize("⇒Report.SummaryTextColor"));
        }));
        __builder.CloseComponent();
        // A literal space between the label and the picker, so the inline controls do not touch;
        // the same is done after the picker.
        __builder.AddMarkupContent(231, " ");
        // A plain HTML element rather than a component, so AddAttribute here sets DOM attributes
        // instead of component parameters.
        __builder.OpenElement(232, "input");
        __builder.AddAttribute(233, "type", "color");
        __builder.AddAttribute(234, "value", settings.Report.SummaryTextColor);
        // The change event carries the picked value as an object. `?.ToString()` turns a missing
        // value into null, which is stored as it is. The callback is created with `this` as its
        // receiver so the handler runs against this page.
        __builder.AddAttribute<ChangeEventArgs>(235, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => settings.Report.SummaryTextColor = e.Value?.ToString()));
        __builder.AddAttribute(236, "title", "templ<page_settings_report:fileReport.summaryTextColor.descr>");
        __builder.CloseElement();
        __builder.AddMarkupContent(237, " ");
        // The text field lets a user type a color directly. The placeholder is only a hint, and
        // whatever text is entered is written to the property unchanged, with no conversion in
        // this method.
        __builder.OpenComponent<MudTextField<string>>(238);
        __builder.AddComponentParameter(239, "Placeholder", "#RRGGBB");
        __builder.AddComponentParameter(240, "Value", settings.Report.SummaryTextColor);
        // Pairs with the Value parameter above to form the two-way binding. Without this callback,
        // edits would show in the field but never reach `settings`.
        __builder.AddComponentParameter(241, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => settings.Report.SummaryTextColor = __value));
        __builder.CloseComponent();
    }

    /// <summary>
    /// A single checkbox bound to `settings.Report.ValidationOnRun`. Toggling it writes the new
    /// bool to the setting at once.
    /// </summary>
    private void GlobalValidationOnRunSection(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudCheckBox<bool>>(247);
        __builder.AddAttribute(248, "Label", Localize("⇒Report.ValidationOnRun"));
        __builder.AddAttribute(249, "Color", global::MudBlazor.Color.Primary);
        __builder.AddAttribute(250, "Value", settings.Report.ValidationOnRun);
        __builder.AddAttribute(251, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => settings.Report.ValidationOnRun = __value));
        __builder.CloseComponent();
    }

    /// <summary>
    /// A heading for the report grid options in subtitle2 typography, the same style the
    /// configuration tab uses for its own grid heading.
    /// </summary>
    private void GridOptionsTitle(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudText>(257);
        __builder.AddComponentParameter(258, "Typo", global::MudBlazor.Typo.subtitle2);
        __builder.AddAttribute(259, "ChildContent", new RenderFragment(__builder5 =>
        {
            __builder5.AddContent(260, Localize("⇒Report.GridOptions"));
        }));
        __builder.CloseComponent();
    }

    /// <summary>
    /// The four Global*Section checkbox methods share one shape, each binding a single bool on
    /// `settings.Report`. ConfigurationTabContent has matching checkboxes bound to
    /// `settings.Config`, so the two sets are independent: setting Dense here leaves
    /// `settings.Config.GridDense` as it was.
    /// </summary>
    private void GlobalGridDenseSection(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudCheckBox<bool>>(265);
        __builder.AddComponentParameter(266, "Label", Localize("word:dense"));
        __builder.AddComponentParameter(267, "Color", global::MudBlazor.Color.Primary);
        __builder.AddComponentParameter(268, "Value", settings.Report.GridDense);
        __builder.AddComponentParameter(269, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => settings.Report.GridDense = __value));
        __builder.CloseComponent();
    }

    private void GlobalGridHoverSection(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudCheckBox<bool>>(274);
        __builder.AddComponentParameter(275, "Label", Localize("word:hover"));
        __builder.AddComponentParameter(276, "Color", global::MudBlazor.Color.Primary);
        __builder.AddComponentParameter(277, "Value", settings.Report.GridHover);
        __builder.AddComponentParameter(278, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => settings.Report.GridHover = __value));
        __builder.CloseComponent();
    }

    private void GlobalGridBorderedSection(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudCheckBox<bool>>(283);
        __builder.AddComponentParameter(284, "Label", Localize("word:border"));
        __builder.AddComponentParameter(285, "Color", global::MudBlazor.Color.Primary);
        __builder.AddComponentParameter(286, "Value", settings.Report.GridBordered);
        __builder.AddComponentParameter(287, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => settings.Report.GridBordered = __value));
        __builder.CloseComponent();
    }

    private void GlobalGridStripedSection(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudCheckBox<bool>>(292);
        __builder.AddComponentParameter(293, "Label", Localize("word:striped"));
        __builder.AddComponentParameter(294, "Color", global::MudBlazor.Color.Primary);
        __builder.AddComponentParameter(295, "Value", settings.Report.GridStriped);
        __builder.AddComponentParameter(296, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => settings.Report.GridStriped = __value));
        __builder.CloseComponent();
    }

    /// <summary>
    /// A numeric field for the report grid elevation. The field's Min and Max keep entries between
    /// 0 and 25, so typing 30, for example, settles at 25.
    /// </summary>
    private void GlobalGridElevationSection(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudNumericField<int>>(301);
        __builder.AddComponentParameter(302, "Label", Localize("⇒Report.Elevation"));
        __builder.AddComponentParameter(303, "Min", 0);
        __builder.AddComponentParameter(304, "Max", 25);
        __builder.AddComponentParameter(305, "Value", settings.Report.GridElevation);
        __builder.AddComponentParameter(306, "ValueChanged", EventCallback.Factory.Create<int>(this, __value => settings.Report.GridElevation = __value));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Free text for a CSS class on the report grid. The typed string is stored exactly as entered,
    /// spaces included.
    /// </summary>
    private void GlobalGridClassSection(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudTextField<string>>(311);
        __builder.AddComponentParameter(312, "Label", Localize("⇒Report.CssClass"));
        __builder.AddComponentParameter(313, "Value", settings.Report.GridClass);
        __builder.AddComponentParameter(314, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => settings.Report.GridClass = __value));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Renders the whole configuration tab: a paper panel holding one MudGrid. The grid starts with
    /// a heading and four Config grid checkboxes, then a heading and numeric inputs on
    /// `settings.Magic`. After that come full-width blocks and half-width cells whose content comes
    /// from other methods of this class. The order of calls here is the visual order of the tab.
    /// </summary>
    private void ConfigurationTabContent(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudPaper>(319);
        // The `section-paper` CSS class styles the outer panel.
        __builder.AddComponentParameter(320, "Class", "section-paper");
        __builder.AddAttribute(321, "ChildContent", new RenderFragment(__builder5 =>
        {
            __builder5.OpenComponent<MudGrid>(322);
            // The cast form and the `new RenderFragment(...)` form used elsewhere build the same
            // delegate; either one supplies the grid's children.
            __builder5.AddAttribute(323, "ChildContent", (RenderFragment)(__builder6 =>
            {
                __builder6.OpenComponent<MudItem>(324);
                // In MudBlazor's 12-column grid, `xs` 12 makes this item span a full row. The `xs`
                // 6 items below take half a row each, so they pair up two per row.
                __builder6.AddComponentParameter(325, "xs", 12);
                __builder6.AddComponentParameter(326, "Class", "section-title");
                __builder6.AddAttribute(327, "ChildContent", new RenderFragment(__builder7 =>
                {
                    __builder7.OpenComponent<MudText>(328);
                    __builder7.AddComponentParameter(329, "Typo", global::MudBlazor.Typo.subtitle2);
                    __builder7.AddAttribute(330, "ChildContent", new RenderFragment(__builder8 =>
                    {
                        __builder8.AddContent(331, Localize("grid options<i>Planet tankerplay table...</i>"));
                    }));
                    __builder7.CloseComponent();
                }));
                __builder6.CloseComponent();
                // Whitespace text between grid items. It separates the nodes in the output and
                // does not add any content of its own.
                __builder6.AddMarkupContent(332, "\n");
                __builder6.OpenComponent<MudItem>(333);
                __builder6.AddComponentParameter(334, "xs", 6);
                __builder6.AddAttribute(335, "ChildContent", new RenderFragment(__builder7 =>
                {
                    __builder7.OpenComponent<MudCheckBox<bool>>(336);
                    __builder7.AddComponentParameter(337, "Label", Localize("word:dense"));
                    __builder7.AddComponentParameter(338, "Color", global::MudBlazor.Color.Primary);
                    // Binds to `settings.Config`, not `settings.Report`, so these checkboxes
                    // change only the configuration-side grid flags.
                    __builder7.AddComponentParameter(339, "Value", settings.Config.GridDense);
                    __builder7.AddComponentParameter(340, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => settings.Config.GridDense = __value));
                    __builder7.CloseComponent();
                }));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(341, "\n");
                __builder6.OpenComponent<MudItem>(342);
                __builder6.AddComponentParameter(343, "xs", 6);
                __builder6.AddAttribute(344, "ChildContent", new RenderFragment(__builder7 =>
                {
                    __builder7.OpenComponent<MudCheckBox<bool>>(345);
                    __builder7.AddComponentParameter(346, "Label", Localize("word:hover"));
                    __builder7.AddComponentParameter(347, "Color", global::MudBlazor.Color.Primary);
                    __builder7.AddComponentParameter(348, "Value", settings.Config.GridHover);
                    __builder7.AddComponentParameter(349, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => settings.Config.GridHover = __value));
                    __builder7.CloseComponent();
                }));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(350, "\n");
                __builder6.OpenComponent<MudItem>(351);
                __builder6.AddComponentParameter(352, "xs", 6);
                __builder6.AddAttribute(353, "ChildContent", new RenderFragment(__builder7 =>
                {
                    __builder7.OpenComponent<MudCheckBox<bool>>(354);
                    __builder7.AddComponentParameter(355, "Label", Localize("word:border"));
                    __builder7.AddComponentParameter(356, "Color", global::MudBlazor.Color.Primary);
                    __builder7.AddComponentParameter(357, "Value", settings.Config.GridBordered);
                    __builder7.AddComponentParameter(358, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => settings.Config.GridBordered = __value));
                    __builder7.CloseComponent();
                }));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(359, "\n");
                __builder6.OpenComponent<MudItem>(360);
                __builder6.AddComponentParameter(361, "xs", 6);
                __builder6.AddAttribute(362, "ChildContent", new RenderFragment(__builder7 =>
                {
                    __builder7.OpenComponent<MudCheckBox<bool>>(363);
                    __builder7.AddComponentParameter(364, "Label", Localize("word:striped"));
                    __builder7.AddComponentParameter(365, "Color", global::MudBlazor.Color.Primary);
                    __builder7.AddComponentParameter(366, "Value", settings.Config.GridStriped);
                    __builder7.AddComponentParameter(367, "ValueChanged", EventCallback.Factory.Create<bool>(this, __value => settings.Config.GridStriped = __value));
                    __builder7.CloseComponent();
                }));
                __builder6.CloseComponent();
                // The same half-width pattern follows for each flag. Dense and Hover share one
                // row, and Bordered and Striped share the next.
                __builder6.AddMarkupContent(368, "\n\n");
                __builder6.OpenComponent<MudItem>(369);
                __builder6.AddComponentParameter(370, "xs", 12);
                __builder6.AddComponentParameter(371, "Class", "section-title");
                __builder6.AddAttribute(372, "ChildContent", new RenderFragment(__builder7 =>
                {
                    __builder7.OpenComponent<MudText>(373);
                    __builder7.AddComponentParameter(374, "Typo", global::MudBlazor.Typo.subtitle1);
                    __builder7.AddAttribute(375, "ChildContent", new RenderFragment(__builder8 =>
                    {
                        __builder8.AddContent(376, Localize("info<br>Experimental / test"));
                    }));
                    __builder7.CloseComponent();
                }));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(377, "\n\n");
                __builder6.OpenComponent<MudItem>(378);
                __builder6.AddComponentParameter(379, "xs", 6);
                __builder6.AddAttribute(380, "ChildContent", new RenderFragment(__builder7 =>
                {
                    __builder7.OpenComponent<MudNumericField<int>>(381);
                    __builder7.AddComponentParameter(382, "Label", Localize("page_settings_general:magicBreakAfterPage"));
                    // Only a lower bound of 2 is set for BreakAfterPage, so any larger integer is
                    // accepted.
                    __builder7.AddComponentParameter(383, "Min", 2);
                    __builder7.AddComponentParameter(384, "Value", settings.Magic.BreakAfterPage);
                    __builder7.AddComponentParameter(385, "ValueChanged", EventCallback.Factory.Create<int>(this, __value => settings.Magic.BreakAfterPage = __value));
                    __builder7.CloseComponent();
                }));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(386, "\n\n");
                __builder6.OpenComponent<MudItem>(387);
                __builder6.AddComponentParameter(388, "xs", 6);
                __builder6.AddAttribute(389, "ChildContent", new RenderFragment(__builder7 =>
                {
                    __builder7.OpenComponent<MudNumericField<int>>(390);
                    __builder7.AddComponentParameter(391, "Label", Localize("page_settings_general:magicDistinctCount"));
                    // DistinctCount must be at least 1, with no upper limit set here.
                    __builder7.AddComponentParameter(392, "Min", 1);
                    __builder7.AddComponentParameter(393, "Value", settings.Magic.DistinctCount);
                    __builder7.AddComponentParameter(394, "ValueChanged", EventCallback.Factory.Create<int>(this, __value => settings.Magic.DistinctCount = __value));
                    __builder7.CloseComponent();
                }));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(395, "\n\n");
                __builder6.OpenComponent<MudItem>(396);
                __builder6.AddComponentParameter(397, "xs", 6);
                __builder6.AddAttribute(398, "ChildContent", new RenderFragment(__builder7 =>
                {
                    __builder7.OpenComponent<MudNumericField<int>>(399);
                    __builder7.AddComponentParameter(400, "Label", Localize("page_settings_general:magicCandidateStartPart"));
                    __builder7.AddComponentParameter(401, "Min", 1);
                    // CandidateStartPart is held between 1 and 8. An entry of 0 settles at 1, and
                    // an entry of 9 settles at 8.
                    __builder7.AddComponentParameter(402, "Max", 8);
                    __builder7.AddComponentParameter(403, "Value", settings.Magic.CandidateStartPart);
                    __builder7.AddComponentParameter(404, "ValueChanged", EventCallback.Factory.Create<int>(this, __value => settings.Magic.CandidateStartPart = __value));
                    __builder7.CloseComponent();
                }));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(405, "\n");
                __builder6.OpenComponent<MudItem>(406);
                __builder6.AddComponentParameter(407, "xs", 6);
                // The method group converts to RenderFragment, so MagicCandidateEndPartField must
                // have the signature `void (RenderTreeBuilder)`. Its frames become this item's
                // children, so its sequence numbers only need to be consistent within that method.
                __builder6.AddAttribute(408, "ChildContent", new RenderFragment(MagicCandidateEndPartField));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(415, "\n\n");
                __builder6.OpenComponent<MudItem>(416);
                __builder6.AddComponentParameter(417, "xs", 6);
                // Shares a row with the end-part field above, since both items are half width.
                __builder6.AddAttribute(418, "ChildContent", new RenderFragment(MagicHoldFactorField));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(424, "\n\n");
                __builder6.OpenComponent<MudItem>(425);
                __builder6.AddComponentParameter(426, "xs", 12);
                __builder6.AddComponentParameter(427, "Class", "section-block");
                // The three color sections below each fill a full row with the `section-block`
                // class, so they stack vertically.
                __builder6.AddAttribute(428, "ChildContent", new RenderFragment(PartColorsSection));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(457, "\n");
                __builder6.OpenComponent<MudItem>(458);
                __builder6.AddComponentParameter(459, "xs", 12);
                __builder6.AddComponentParameter(460, "Class", "section-block");
                __builder6.AddAttribute(461, "ChildContent", new RenderFragment(SourceColorsSection));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(482, "\n");
                __builder6.OpenComponent<MudItem>(483);
                __builder6.AddComponentParameter(484, "xs", 12);
                __builder6.AddComponentParameter(485, "Class", "section-block");
                __builder6.AddAttribute(486, "ChildContent", new RenderFragment(TableColorsSection));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(521, "\n\n");
                __builder6.OpenComponent<MudItem>(522);
                __builder6.AddComponentParameter(523, "xs", 12);
                __builder6.AddComponentParameter(524, "Class", "section-block");
                // The text-row title takes a full block. The background-color and text-color
                // fields after it sit side by side in half-width cells.
                __builder6.AddAttribute(525, "ChildContent", new RenderFragment(TextRowsTitle));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(530, "\n");
                __builder6.OpenComponent<MudItem>(531);
                __builder6.AddComponentParameter(532, "xs", 6);
                __builder6.AddAttribute(533, "ChildContent", new RenderFragment(TextRowBackgroundColorField));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(549, "\n");
                __builder6.OpenComponent<MudItem>(550);
                __builder6.AddComponentParameter(551, "xs", 6);
                __builder6.AddAttribute(552, "ChildContent", new RenderFragment(TextRowTextColorField));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(568, "\n\n");
                __builder6.OpenComponent<MudItem>(569);
                __builder6.AddComponentParameter(570, "xs", 12);
                __builder6.AddComponentParameter(571, "Class", "section-block");
                // The buffered-reading group follows the same pattern: a full-width title, then
                // the on/off switch and the record-size field sharing one row.
                __builder6.AddAttribute(572, "ChildContent", new RenderFragment(BufferedReadingTitle));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(577, "\n\n");
                __builder6.OpenComponent<MudItem>(578);
                __builder6.AddComponentParameter(579, "xs", 6);
                __builder6.AddAttribute(580, "ChildContent", new RenderFragment(UseBufferReadingSwitch));
                __builder6.CloseComponent();
                __builder6.AddMarkupContent(586, "\n");
                __builder6.OpenComponent<MudItem>(587);
                __builder6.AddComponentParameter(588, "xs", 6);
                __builder6.AddAttribute(589, "ChildContent", new RenderFragment(BufferRecordSizeField));
                __builder6.CloseComponent();
            }));
            // Closes the MudGrid opened at the start of the paper's content. The paper itself is
            // closed after this fragment, which keeps the Open and Close calls balanced.
            __builder5.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
