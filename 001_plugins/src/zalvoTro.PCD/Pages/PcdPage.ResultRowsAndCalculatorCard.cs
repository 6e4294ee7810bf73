/*
 * Builds part of the page's render tree by hand with RenderTreeBuilder, covering the lower rows of
 * a result sheet and the card that frames the whole form. Each row follows the same pattern: a
 * left item holding translated label text, a separator taken from StringTable, and a right item
 * holding a text field bound to a string property on Model. The info buttons send the row's
 * StringTable key to SearchAccountsByLine, and each field writes back through a small setter, so
 * Model is the state every row shares. RenderCard lays out a header with a title and optional help
 * button, then stacks seven grids in a fixed order, starting with a radio group of balance options
 * and a profit field.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Plugin.Shared;
using MudBlazor;
using Resources;

namespace zalvoTro.PCD.Pages
{
    public partial class PcdPage : ComponentBase, IDisposable
    {
        /// <summary>
        /// Lays out the net financial row. The label item gets 5 and the field item gets 7, which
        /// adds up to 12, the value the options item gets alone, so every two-part row in this file
        /// fills the same span.
        /// </summary>
        private void RenderNetFinancialRow(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per call site so Blazor's diff can match frames between
            // renders. The gap from 640 to 645 is used by the label fragment's own frames
            // (641–644), so any new frame needs a number that does not clash with the nested
            // methods.
            builder.OpenComponent<MudItem>(638);
            builder.AddComponentParameter(639, StringTable.첆(), 5);
            builder.AddAttribute(640, StringTable.찫(), new RenderFragment(RenderNetFinancialLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(645, StringTable.챉());
            builder.OpenComponent<MudItem>(646);
            builder.AddComponentParameter(647, StringTable.첆(), 7);
            builder.AddAttribute(648, StringTable.찫(), new RenderFragment(RenderNetFinancialInput));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps the translated label in body1 text; the same shape is repeated for every label in
        /// this file except the profit notice.
        /// </summary>
        private void RenderNetFinancialLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(641);
            builder.AddComponentParameter(642, StringTable.챹(), Typo.body1);
            builder.AddAttribute(643, StringTable.찫(), new RenderFragment(RenderNetFinancialLabelText));
            builder.CloseComponent();
        }

        private void RenderNetFinancialLabelText(RenderTreeBuilder builder)
        {
            builder.AddContent(644, Translate(StringTable.첔()));
        }

        /// <summary>
        /// Puts the info button and the field together inside a MudPaper. The paper's two
        /// parameters come from StringTable and a literal 0, and its content is supplied as a child
        /// fragment.
        /// </summary>
        private void RenderNetFinancialInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(649);
            builder.AddComponentParameter(650, StringTable.첕(), StringTable.찢());
            builder.AddComponentParameter(651, StringTable.찲(), 0);
            builder.AddAttribute(652, StringTable.찫(), new RenderFragment(RenderNetFinancialInputContent));
            builder.CloseComponent();
        }

        private void RenderNetFinancialInputContent(RenderTreeBuilder builder)
        {
            // The info button is shown before the field. It is disabled by IsDisabled, but the
            // field call below receives no such argument.
            builder.OpenComponent<MudIconButton>(653);
            builder.AddComponentParameter(654, StringTable.챝(), StringTable.챜());
            builder.AddComponentParameter(655, StringTable.챿(), Color.Primary);
            builder.AddComponentParameter(656, StringTable.첂(), EventCallback.Factory.Create<MouseEventArgs>(this, ShowNetFinancialInfo));
            builder.AddComponentParameter(657, StringTable.챎(), IsDisabled);
            builder.CloseComponent();
            builder.AddMarkupContent(658, StringTable.찹());
            // The factory takes alternating sequence numbers and values. The field shows
            // Model.NetFinancial and sends each change to SetNetFinancial, which wires a two-way
            // binding by hand. Typography is body1 when UseLargeTypo is true and h5 otherwise, the
            // reverse of the mapping in RenderProfitField.
            global::TypeInference.ComponentFactory.CreateNetFinancialField<string>(builder, 659, 660, StringTable.첍(), 661, Variant.Outlined, 662, Margin.Dense, 663, IsDense, 664, IsOutlined, 665, UseLargeTypo ? Typo.body1 : Typo.h5, 666, Model.NetFinancial, 667, EventCallback.Factory.Create<string>(this, SetNetFinancial));
        }

        /// <summary>
        /// Passes the same StringTable key that the row label translates, so the lookup is keyed by
        /// the untranslated line identifier and not by the text the user sees.
        /// </summary>
        private Task ShowNetFinancialInfo()
        {
            return SearchAccountsByLine(StringTable.첔());
        }

        /// <summary>
        /// Stores the text exactly as typed. No parsing or validation happens here, so
        /// Model.NetFinancial can hold any string, including an empty one.
        /// </summary>
        private void SetNetFinancial(string value)
        {
            Model.NetFinancial = value;
        }

        /// <summary>
        /// Has the same 5/7 row shape as the net financial row, but the right side has no info
        /// button or paper; it wraps its field in h4 text instead.
        /// </summary>
        private void RenderResultsAfterNetFinancialRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(671);
            builder.AddComponentParameter(672, StringTable.첆(), 5);
            builder.AddAttribute(673, StringTable.찫(), new RenderFragment(RenderResultsAfterNetFinancialLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(678, StringTable.챉());
            builder.OpenComponent<MudItem>(679);
            builder.AddComponentParameter(680, StringTable.첆(), 7);
            builder.AddAttribute(681, StringTable.찫(), new RenderFragment(RenderResultsAfterNetFinancialValue));
            builder.CloseComponent();
        }

        private void RenderResultsAfterNetFinancialLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(674);
            builder.AddComponentParameter(675, StringTable.챹(), Typo.body1);
            builder.AddAttribute(676, StringTable.찫(), new RenderFragment(RenderResultsAfterNetFinancialLabelText));
            builder.CloseComponent();
        }

        private void RenderResultsAfterNetFinancialLabelText(RenderTreeBuilder builder)
        {
            builder.AddContent(677, Translate(StringTable.찚()));
        }

        private void RenderResultsAfterNetFinancialValue(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(682);
            builder.AddComponentParameter(683, StringTable.챹(), Typo.h4);
            builder.AddAttribute(684, StringTable.찫(), new RenderFragment(RenderResultsAfterNetFinancialValueContent));
            builder.CloseComponent();
        }

        private void RenderResultsAfterNetFinancialValueContent(RenderTreeBuilder builder)
        {
            // Unlike the input fields, this call passes Placeholder, a true flag, a start
            // adornment whose content comes from StringTable, and Color.Info. The value and change
            // callback still bind to Model.ResultsAfterNetFinancial, so any edit flows back
            // through SetResultsAfterNetFinancial.
            global::TypeInference.ComponentFactory.CreateResultsAfterNetFinancialField<string>(builder, 685, 686, StringTable.첍(), 687, Variant.Outlined, 688, Margin.Dense, 689, Placeholder, 690, true, 691, IsOutlined, 692, Adornment.Start, 693, StringTable.첉(), 694, Color.Info, 695, Model.ResultsAfterNetFinancial, 696, EventCallback.Factory.Create<string>(this, SetResultsAfterNetFinancial));
        }

        /// <summary>
        /// Writes the raw string into Model, just like the other setters in this file, with no
        /// conversion.
        /// </summary>
        private void SetResultsAfterNetFinancial(string value)
        {
            Model.ResultsAfterNetFinancial = value;
        }

        /// <summary>
        /// Lays out the "other" row with the same 5/7 split and separator used by the rows above.
        /// </summary>
        private void RenderOtherRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(700);
            builder.AddComponentParameter(701, StringTable.첆(), 5);
            builder.AddAttribute(702, StringTable.찫(), new RenderFragment(RenderOtherLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(707, StringTable.챉());
            builder.OpenComponent<MudItem>(708);
            builder.AddComponentParameter(709, StringTable.첆(), 7);
            builder.AddAttribute(710, StringTable.찫(), new RenderFragment(RenderOtherInput));
            builder.CloseComponent();
        }

        private void RenderOtherLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(703);
            builder.AddComponentParameter(704, StringTable.챹(), Typo.body1);
            builder.AddAttribute(705, StringTable.찫(), new RenderFragment(RenderOtherLabelText));
            builder.CloseComponent();
        }

        private void RenderOtherLabelText(RenderTreeBuilder builder)
        {
            builder.AddContent(706, Translate(StringTable.첅()));
        }

        /// <summary>
        /// Emits an h4 text component with no child content, a separator, and then the same paper,
        /// button and field group used for net financial.
        /// </summary>
        private void RenderOtherInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(711);
            builder.AddComponentParameter(712, StringTable.챹(), Typo.h4);
            builder.CloseComponent();
            builder.AddMarkupContent(713, StringTable.챯());
            builder.OpenComponent<MudPaper>(714);
            builder.AddComponentParameter(715, StringTable.첕(), StringTable.찢());
            builder.AddComponentParameter(716, StringTable.찲(), 0);
            builder.AddAttribute(717, StringTable.찫(), new RenderFragment(RenderOtherInputContent));
            builder.CloseComponent();
        }

        private void RenderOtherInputContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(718);
            builder.AddComponentParameter(719, StringTable.챝(), StringTable.챜());
            builder.AddComponentParameter(720, StringTable.챿(), Color.Primary);
            builder.AddComponentParameter(721, StringTable.첂(), EventCallback.Factory.Create<MouseEventArgs>(this, ShowOtherInfo));
            builder.AddComponentParameter(722, StringTable.챎(), IsDisabled);
            builder.CloseComponent();
            builder.AddMarkupContent(723, StringTable.찹());
            // Binds to Model.Other through SetOther. The typography rule is the same as the net
            // financial field: body1 when UseLargeTypo is true, h5 otherwise.
            global::TypeInference.ComponentFactory.CreateOtherField<string>(builder, 724, 725, StringTable.첍(), 726, Variant.Outlined, 727, Margin.Dense, 728, IsDense, 729, IsOutlined, 730, UseLargeTypo ? Typo.body1 : Typo.h5, 731, Model.Other, 732, EventCallback.Factory.Create<string>(this, SetOther));
        }

        /// <summary>
        /// Sends the same key as RenderOtherLabelText to SearchAccountsByLine, keeping the label
        /// and its lookup tied to one StringTable entry.
        /// </summary>
        private Task ShowOtherInfo()
        {
            return SearchAccountsByLine(StringTable.첅());
        }

        private void SetOther(string value)
        {
            Model.Other = value;
        }

        /// <summary>
        /// Lays out the results row. It mirrors the results-after-net-financial row, with a label
        /// on the left and h4-wrapped field on the right.
        /// </summary>
        private void RenderResultsRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(736);
            builder.AddComponentParameter(737, StringTable.첆(), 5);
            builder.AddAttribute(738, StringTable.찫(), new RenderFragment(RenderResultsLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(743, StringTable.챉());
            builder.OpenComponent<MudItem>(744);
            builder.AddComponentParameter(745, StringTable.첆(), 7);
            builder.AddAttribute(746, StringTable.찫(), new RenderFragment(RenderResultsValue));
            builder.CloseComponent();
        }

        private void RenderResultsLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(739);
            builder.AddComponentParameter(740, StringTable.챹(), Typo.body1);
            builder.AddAttribute(741, StringTable.찫(), new RenderFragment(RenderResultsLabelText));
            builder.CloseComponent();
        }

        private void RenderResultsLabelText(RenderTreeBuilder builder)
        {
            builder.AddContent(742, Translate(StringTable.챏()));
        }

        private void RenderResultsValue(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(747);
            builder.AddComponentParameter(748, StringTable.챹(), Typo.h4);
            builder.AddAttribute(749, StringTable.찫(), new RenderFragment(RenderResultsValueContent));
            builder.CloseComponent();
        }

        private void RenderResultsValueContent(RenderTreeBuilder builder)
        {
            // Has the same parameter set as the results-after-net-financial field. Only the
            // sequence numbers, the bound property (Model.Results) and the setter differ.
            global::TypeInference.ComponentFactory.CreateResultsField<string>(builder, 750, 751, StringTable.첍(), 752, Variant.Outlined, 753, Margin.Dense, 754, Placeholder, 755, true, 756, IsOutlined, 757, Adornment.Start, 758, StringTable.첉(), 759, Color.Info, 760, Model.Results, 761, EventCallback.Factory.Create<string>(this, SetResults));
        }

        private void SetResults(string value)
        {
            Model.Results = value;
        }

        /// <summary>
        /// The card has one child fragment. RenderCardBody splits it into a header and a content
        /// area.
        /// </summary>
        private void RenderCard(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCard>(766);
            builder.AddAttribute(767, StringTable.찫(), new RenderFragment(RenderCardBody));
            builder.CloseComponent();
        }

        /// <summary>
        /// The header receives the title and the actions as two separately named fragments. The
        /// markup between header and content comes from StringTable.
        /// </summary>
        private void RenderCardBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCardHeader>(768);
            builder.AddComponentParameter(769, StringTable.첓(), StringTable.찭());
            builder.AddComponentParameter(770, StringTable.첕(), StringTable.찢());
            builder.AddAttribute(771, StringTable.챔(), new RenderFragment(RenderCardTitle));
            builder.AddAttribute(776, StringTable.챵(), new RenderFragment(RenderCardActions));
            builder.CloseComponent();
            builder.AddMarkupContent(785, StringTable.차());
            builder.OpenComponent<MudCardContent>(786);
            builder.AddAttribute(787, StringTable.찫(), new RenderFragment(RenderCardContent));
            builder.CloseComponent();
        }

        private void RenderCardTitle(RenderTreeBuilder builder)
        {
            // Renders the card title as h6 text around a translated StringTable entry.
            builder.OpenComponent<MudText>(772);
            builder.AddComponentParameter(773, StringTable.챹(), Typo.h6);
            builder.AddAttribute(774, StringTable.찫(), new RenderFragment(RenderCardTitleText));
            builder.CloseComponent();
        }

        private void RenderCardTitleText(RenderTreeBuilder builder)
        {
            builder.AddContent(775, Translate(StringTable.찤()));
        }

        /// <summary>
        /// Renders nothing when ShowTooltip is false. The help button only exists together with its
        /// tooltip, so hiding the tooltip also removes the button.
        /// </summary>
        private void RenderCardActions(RenderTreeBuilder builder)
        {
            if (ShowTooltip)
            {
                builder.OpenComponent<MudTooltip>(777);
                // The tooltip text is translated at render time, so it follows whatever Translate
                // returns for the current state.
                builder.AddComponentParameter(778, StringTable.찼(), Translate(StringTable.찺()));
                builder.AddAttribute(779, StringTable.찫(), new RenderFragment(RenderHelpButton));
                builder.CloseComponent();
            }
        }

        private void RenderHelpButton(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(780);
            builder.AddComponentParameter(781, StringTable.챝(), StringTable.찯());
            builder.AddComponentParameter(782, StringTable.챿(), Color.Default);
            // Clicking the help button runs Init. Its icon and one further parameter come from
            // StringTable, and it does not take IsDisabled, unlike the info buttons.
            builder.AddComponentParameter(783, StringTable.첂(), EventCallback.Factory.Create<MouseEventArgs>(this, Init));
            builder.AddComponentParameter(784, StringTable.첓(), StringTable.찘());
            builder.CloseComponent();
        }

        /// <summary>
        /// Stacks seven grids in a fixed order, with the same markup between each pair. The large
        /// jumps in sequence numbers (789 to 827, 829 to 851, 853 to 932 and on) leave room for the
        /// frames that the nested fragments emit. For example, RenderOptionsGrid uses 790–826 and
        /// RenderProfitGrid uses 830–850.
        /// </summary>
        private void RenderCardContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(788);
            builder.AddAttribute(789, StringTable.찫(), new RenderFragment(RenderOptionsGrid));
            builder.CloseComponent();
            builder.AddMarkupContent(827, StringTable.찻());
            builder.OpenComponent<MudGrid>(828);
            builder.AddAttribute(829, StringTable.찫(), new RenderFragment(RenderProfitGrid));
            builder.CloseComponent();
            builder.AddMarkupContent(851, StringTable.찻());
            builder.OpenComponent<MudGrid>(852);
            builder.AddAttribute(853, StringTable.찫(), new RenderFragment(RenderGridAfterProfit));
            builder.CloseComponent();
            builder.AddMarkupContent(932, StringTable.찻());
            builder.OpenComponent<MudGrid>(933);
            builder.AddAttribute(934, StringTable.찫(), new RenderFragment(RenderPeriodItems));
            builder.CloseComponent();
            builder.AddMarkupContent(1083, StringTable.찻());
            builder.OpenComponent<MudGrid>(1084);
            builder.AddAttribute(1085, StringTable.찫(), new RenderFragment(RenderCostcenterItems));
            builder.CloseComponent();
            builder.AddMarkupContent(1123, StringTable.찻());
            builder.OpenComponent<MudGrid>(1124);
            builder.AddAttribute(1125, StringTable.찫(), new RenderFragment(RenderProjectItems));
            builder.CloseComponent();
            builder.AddMarkupContent(1163, StringTable.찻());
            builder.OpenComponent<MudGrid>(1164);
            builder.AddAttribute(1165, StringTable.찫(), new RenderFragment(RenderExtraItems));
            builder.CloseComponent();
            builder.AddMarkupContent(1203, StringTable.찻());
            builder.OpenComponent<MudGrid>(1204);
            builder.AddAttribute(1205, StringTable.찫(), new RenderFragment(RenderLicenseStatusAndActions));
            builder.CloseComponent();
        }

        /// <summary>
        /// Gives the radio group a single item of 12, so it takes the full row and is not split
        /// into label and field.
        /// </summary>
        private void RenderOptionsGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(790);
            builder.AddComponentParameter(791, StringTable.첆(), 12);
            builder.AddAttribute(792, StringTable.찫(), new RenderFragment(RenderOptionsItem));
            builder.CloseComponent();
        }

        private void RenderOptionsItem(RenderTreeBuilder builder)
        {
            // The group shows SelectedOption, but no setter in this file writes it. A new choice
            // is passed to OnBalanceTypeChanged, and the whole group is disabled by IsDisabled.
            builder.OpenComponent<MudRadioGroup<string>>(793);
            builder.AddComponentParameter(794, StringTable.첃(), SelectedOption);
            builder.AddComponentParameter(795, StringTable.챦(), EventCallback.Factory.Create<string>(this, OnBalanceTypeChanged));
            builder.AddComponentParameter(796, StringTable.챎(), IsDisabled);
            builder.AddAttribute(797, StringTable.찫(), new RenderFragment(RenderOptions));
            builder.CloseComponent();
        }

        private void RenderOptions(RenderTreeBuilder builder)
        {
            // Creates five options, each with its value taken from StringTable and a translated
            // label fragment. Each option's numbers bracket those of its label; for example,
            // 798–801 here and 802 inside RenderFirstOptionText. Adding an option means choosing
            // numbers outside every block already in use.
            global::TypeInference.ComponentFactory.RenderRadioOption<string>(builder, 798, 799, StringTable.챊(), 800, Size.Small, 801, new RenderFragment(RenderFirstOptionText));
            builder.AddMarkupContent(803, StringTable.찹());
            global::TypeInference.ComponentFactory.RenderRadioOption<string>(builder, 804, 805, StringTable.찪(), 806, Size.Small, 807, new RenderFragment(RenderSecondOptionText));
            builder.AddMarkupContent(809, StringTable.찹());
            global::TypeInference.ComponentFactory.RenderRadioOption<string>(builder, 810, 811, StringTable.찜(), 812, Size.Small, 813, new RenderFragment(RenderThirdOptionText));
            builder.AddMarkupContent(815, StringTable.찹());
            global::TypeInference.ComponentFactory.RenderRadioOption<string>(builder, 816, 817, StringTable.첀(), 818, Size.Small, 819, new RenderFragment(RenderFourthOptionText));
            builder.AddMarkupContent(821, StringTable.찹());
            global::TypeInference.ComponentFactory.RenderRadioOption<string>(builder, 822, 823, StringTable.첄(), 824, Size.Small, 825, new RenderFragment(RenderFifthOptionText));
        }

        private void RenderFirstOptionText(RenderTreeBuilder builder)
        {
            // Translates the first option's label. The other four option methods differ only in
            // their key and sequence number.
            builder.AddContent(802, Translate(StringTable.챈()));
        }

        private void RenderSecondOptionText(RenderTreeBuilder builder)
        {
            builder.AddContent(808, Translate(StringTable.첏()));
        }

        private void RenderThirdOptionText(RenderTreeBuilder builder)
        {
            builder.AddContent(814, Translate(StringTable.찟()));
        }

        private void RenderFourthOptionText(RenderTreeBuilder builder)
        {
            builder.AddContent(820, Translate(StringTable.챘()));
        }

        private void RenderFifthOptionText(RenderTreeBuilder builder)
        {
            builder.AddContent(826, Translate(StringTable.챻()));
        }

        /// <summary>
        /// Uses the same 5/7 split as the rows above, so the profit field lines up with the fields
        /// in the other grids.
        /// </summary>
        private void RenderProfitGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(830);
            builder.AddComponentParameter(831, StringTable.첆(), 5);
            builder.AddAttribute(832, StringTable.찫(), new RenderFragment(RenderNoticeLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(837, StringTable.챉());
            builder.OpenComponent<MudItem>(838);
            builder.AddComponentParameter(839, StringTable.첆(), 7);
            builder.AddAttribute(840, StringTable.찫(), new RenderFragment(RenderProfitField));
            builder.CloseComponent();
        }

        private void RenderNoticeLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(833);
            builder.AddComponentParameter(834, StringTable.챹(), Typo.h6);
            builder.AddAttribute(835, StringTable.찫(), new RenderFragment(RenderNoticeText));
            builder.CloseComponent();
        }

        private void RenderNoticeText(RenderTreeBuilder builder)
        {
            // NoticeText is added exactly as it stands, without Translate, unlike every other
            // label here. It is shown as h6, not body1.
            builder.AddContent(836, NoticeText);
        }

        private void RenderProfitField(RenderTreeBuilder builder)
        {
            // Here typography is h5 when UseLargeTypo is true and body1 otherwise.
            // ProfitHelperText supplies the helper text, and the value binds to Model.Profit
            // through SetProfit.
            global::TypeInference.ComponentFactory.CreateProfitField<string>(builder, 841, 842, StringTable.첍(), 843, UseLargeTypo ? Typo.h5 : Typo.body1, 844, Variant.Outlined, 845, Margin.Dense, 846, ProfitHelperText, 847, true, 848, IsOutlined, 849, Model.Profit, 850, EventCallback.Factory.Create<string>(this, SetProfit));
        }

        private void SetProfit(string value)
        {
            // Stores the profit text without parsing, so Model.Profit holds whatever string the
            // field reports.
            Model.Profit = value;
        }

        /// <summary>
        /// The left item of 5 has no content. Its only job is to push the year section into the
        /// 7-wide column, so it sits under the fields of the rows above.
        /// </summary>
        private void RenderGridAfterProfit(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(854);
            builder.AddComponentParameter(855, StringTable.첆(), 5);
            builder.CloseComponent();
            builder.AddMarkupContent(856, StringTable.챉());
            builder.OpenComponent<MudItem>(857);
            builder.AddComponentParameter(858, StringTable.첆(), 7);
            builder.AddAttribute(859, StringTable.찫(), new RenderFragment(RenderYearSection));
            builder.CloseComponent();
        }
    }
}
