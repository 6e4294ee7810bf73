/*
 * Builds part of the page's render tree by hand: a year select, a period select, three dimension
 * fields (cost center, project, extra), and a closing row with an optional header and license
 * field followed by status and actions. Each section is a chain of small methods. Every method
 * opens one MudBlazor component and passes the next method, wrapped in a RenderFragment, as its
 * child content, so the nesting of the output follows the call chain. Selects and fields read the
 * page's Year, Period, Costcenter, Project and Extra values and write changes back through
 * one-line setters. The setters are wired as EventCallbacks with this page as receiver, so each
 * change triggers a re-render. The integer literals are render-tree sequence numbers, kept as
 * fixed values so the diff can match frames between renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Resources;
using System;
using System.Threading.Tasks;

namespace zalvoTro.PCD.Pages
{
    public partial class PcdPage : ComponentBase, IDisposable
    {
        /// <summary>
        /// Top of the year chain: a MudText given Typo.h4 whose child content is the grid from
        /// RenderYearGrid. The method group is wrapped in a new RenderFragment, so nothing inside
        /// is built until the renderer invokes that fragment.
        /// </summary>
        private void RenderYearSection(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(860);
            builder.AddComponentParameter(861, StringTable.챹(), Typo.h4);
            builder.AddAttribute(862, StringTable.찫(), new RenderFragment(RenderYearGrid));
            builder.CloseComponent();
        }

        /// <summary>
        /// Holds exactly one label/input row; the grid itself adds no content of its own.
        /// </summary>
        private void RenderYearGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(863);
            builder.AddAttribute(864, StringTable.찫(), new RenderFragment(RenderYearRow));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out label and input as two MudItems that set the same StringTable.첆() parameter, 5
        /// on the label side and 7 on the input side, with markup from StringTable.챞() emitted
        /// between them. The same 5/7 split and separator recur in every row below, so changing one
        /// row alone sets it apart from the others.
        /// </summary>
        private void RenderYearRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(865);
            builder.AddComponentParameter(866, StringTable.첆(), 5);
            builder.AddAttribute(867, StringTable.찫(), new RenderFragment(RenderYearLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(872, StringTable.챞());
            builder.OpenComponent<MudItem>(873);
            builder.AddComponentParameter(874, StringTable.첆(), 7);
            builder.AddAttribute(875, StringTable.찫(), new RenderFragment(RenderYearInput));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps the translated label in a MudText with Typo.body1, a smaller style than the h4
        /// used for the section and the input.
        /// </summary>
        private void RenderYearLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(868);
            builder.AddComponentParameter(869, StringTable.챹(), Typo.body1);
            builder.AddAttribute(870, StringTable.찫(), new RenderFragment(RenderYearLabelText));
            builder.CloseComponent();
        }

        private void RenderYearLabelText(RenderTreeBuilder builder)
        {
            // The label text goes through Translate each time this fragment runs rather than being
            // stored here. The key is the only thing that differs from the other label methods.
            builder.AddContent(871, Translate(StringTable.첐첕()));
        }

        /// <summary>
        /// The select is placed inside a MudText given Typo.h4 rather than directly inside the
        /// MudItem.
        /// </summary>
        private void RenderYearInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(876);
            builder.AddComponentParameter(877, StringTable.챹(), Typo.h4);
            builder.AddAttribute(878, StringTable.찫(), new RenderFragment(RenderYearSelect));
            builder.CloseComponent();
        }

        private void RenderYearSelect(RenderTreeBuilder builder)
        {
            // A new callback is created on every render. Because the receiver is this component,
            // ComponentBase re-renders after SetYear runs.
            var yearChanged = EventCallback.Factory.Create<string>(this, SetYear);
            // The option list fragment is created only when FragmentCache.YearItems is null, then
            // stored there and reused on later renders. A slot that is already set is left as it
            // is.
            var options = FragmentCache.YearItems ?? (FragmentCache.YearItems = new RenderFragment(FragmentCache.ItemRenderers.Years));
            // Hands the builder, the current Year, the change callback and the cached options to
            // the shared select helper. The interleaved literals continue the numbering of the
            // enclosing frames (876 to 878), so each must stay unique within this component.
            global::TypeInference.ComponentFactory.RenderSelect<string>(builder, 879, 880, Year, 881, yearChanged, 882, options);
        }

        /// <summary>
        /// Stores the chosen value exactly as given. No check for null, empty or unlisted values
        /// happens here.
        /// </summary>
        private void SetYear(string value)
        {
            Year = value;
        }

        /// <summary>
        /// Unlike the row methods, the first MudItem gets only the value 5 and no child content,
        /// which leaves the label column empty. It is followed by markup from StringTable.챉() (a
        /// different key from the row separator) and a 7 item holding the period section.
        /// </summary>
        private void RenderPeriodItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(935);
            builder.AddComponentParameter(936, StringTable.첆(), 5);
            builder.CloseComponent();
            builder.AddMarkupContent(937, StringTable.챉());
            builder.OpenComponent<MudItem>(938);
            builder.AddComponentParameter(939, StringTable.첆(), 7);
            builder.AddAttribute(940, StringTable.찫(), new RenderFragment(RenderPeriodSection));
            builder.CloseComponent();
        }

        /// <summary>
        /// Mirrors the year chain from RenderYearSection downward, using the period label key and
        /// the Period value instead.
        /// </summary>
        private void RenderPeriodSection(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(941);
            builder.AddComponentParameter(942, StringTable.챹(), Typo.h4);
            builder.AddAttribute(943, StringTable.찫(), new RenderFragment(RenderPeriodGrid));
            builder.CloseComponent();
        }

        private void RenderPeriodGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(944);
            builder.AddAttribute(945, StringTable.찫(), new RenderFragment(RenderPeriodRow));
            builder.CloseComponent();
        }

        /// <summary>
        /// Same two-item layout and StringTable.챞() separator as RenderYearRow, with its own
        /// sequence numbers 946 to 956.
        /// </summary>
        private void RenderPeriodRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(946);
            builder.AddComponentParameter(947, StringTable.첆(), 5);
            builder.AddAttribute(948, StringTable.찫(), new RenderFragment(RenderPeriodLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(953, StringTable.챞());
            builder.OpenComponent<MudItem>(954);
            builder.AddComponentParameter(955, StringTable.첆(), 7);
            builder.AddAttribute(956, StringTable.찫(), new RenderFragment(RenderPeriodInput));
            builder.CloseComponent();
        }

        private void RenderPeriodLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(949);
            builder.AddComponentParameter(950, StringTable.챹(), Typo.body1);
            builder.AddAttribute(951, StringTable.찫(), new RenderFragment(RenderPeriodLabelText));
            builder.CloseComponent();
        }

        private void RenderPeriodLabelText(RenderTreeBuilder builder)
        {
            // The period label key; it is used only for display and is not passed to any search.
            builder.AddContent(952, Translate(StringTable.첐첐()));
        }

        private void RenderPeriodInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(957);
            builder.AddComponentParameter(958, StringTable.챹(), Typo.h4);
            builder.AddAttribute(959, StringTable.찫(), new RenderFragment(RenderPeriodSelect));
            builder.CloseComponent();
        }

        private void RenderPeriodSelect(RenderTreeBuilder builder)
        {
            // Created per render with this page as receiver, so selecting a period re-renders the
            // page once SetPeriod has run.
            var periodChanged = EventCallback.Factory.Create<string>(this, SetPeriod);
            // Lazily filled the same way as the year options, but in its own
            // FragmentCache.PeriodItems slot, so the two lists never share a cached fragment.
            var options = FragmentCache.PeriodItems ?? (FragmentCache.PeriodItems = new RenderFragment(FragmentCache.ItemRenderers.Periods));
            global::TypeInference.ComponentFactory.RenderSelect<string>(builder, 960, 961, Period, 962, periodChanged, 963, options);
        }

        /// <summary>
        /// Assigns the selected period unchanged, with no validation.
        /// </summary>
        private void SetPeriod(string value)
        {
            Period = value;
        }

        /// <summary>
        /// Same empty-label-column arrangement as RenderPeriodItems, here holding the cost center
        /// section.
        /// </summary>
        private void RenderCostcenterItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(1086);
            builder.AddComponentParameter(1087, StringTable.첆(), 5);
            builder.CloseComponent();
            builder.AddMarkupContent(1088, StringTable.챉());
            builder.OpenComponent<MudItem>(1089);
            builder.AddComponentParameter(1090, StringTable.첆(), 7);
            builder.AddAttribute(1091, StringTable.찫(), new RenderFragment(RenderCostcenterSection));
            builder.CloseComponent();
        }

        private void RenderCostcenterSection(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(1092);
            builder.AddComponentParameter(1093, StringTable.챹(), Typo.h4);
            builder.AddAttribute(1094, StringTable.찫(), new RenderFragment(RenderCostcenterGrid));
            builder.CloseComponent();
        }

        private void RenderCostcenterGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(1095);
            builder.AddAttribute(1096, StringTable.찫(), new RenderFragment(RenderCostcenterRow));
            builder.CloseComponent();
        }

        /// <summary>
        /// Same row shape as the year and period rows; only the label and input fragments differ.
        /// </summary>
        private void RenderCostcenterRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(1097);
            builder.AddComponentParameter(1098, StringTable.첆(), 5);
            builder.AddAttribute(1099, StringTable.찫(), new RenderFragment(RenderCostcenterLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(1104, StringTable.챞());
            builder.OpenComponent<MudItem>(1105);
            builder.AddComponentParameter(1106, StringTable.첆(), 7);
            builder.AddAttribute(1107, StringTable.찫(), new RenderFragment(RenderCostcenterInput));
            builder.CloseComponent();
        }

        private void RenderCostcenterLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(1100);
            builder.AddComponentParameter(1101, StringTable.챹(), Typo.body1);
            builder.AddAttribute(1102, StringTable.찫(), new RenderFragment(RenderCostcenterLabelText));
            builder.CloseComponent();
        }

        private void RenderCostcenterLabelText(RenderTreeBuilder builder)
        {
            // This key is also the one PickCostcenterAsync passes to SearchDimensionsByType, so
            // renaming it affects both the label and the search.
            builder.AddContent(1103, Translate(StringTable.첐찠()));
        }

        /// <summary>
        /// Puts the button and the text field in one MudPaper so they render together in the input
        /// column. StringTable.첕() is set from StringTable.찢() and StringTable.찲() is set to 0.
        /// </summary>
        private void RenderCostcenterInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(1108);
            builder.AddComponentParameter(1109, StringTable.첕(), StringTable.찢());
            builder.AddComponentParameter(1110, StringTable.찲(), 0);
            builder.AddAttribute(1111, StringTable.찫(), new RenderFragment(RenderCostcenterField));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits the button first, then markup from StringTable.첐챷(), then the text field. The
        /// value can change by either route: the button runs PickCostcenterAsync, and editing the
        /// field runs SetCostcenter.
        /// </summary>
        private void RenderCostcenterField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(1112);
            builder.AddComponentParameter(1113, StringTable.챝(), StringTable.챜());
            builder.AddComponentParameter(1114, StringTable.챿(), Color.Primary);
            // The click callback has this page as receiver, so the page re-renders around the
            // asynchronous pick.
            builder.AddComponentParameter(1115, StringTable.첂(), EventCallback.Factory.Create<MouseEventArgs>(this, PickCostcenterAsync));
            builder.CloseComponent();
            builder.AddMarkupContent(1116, StringTable.첐챷());
            var costcenterChanged = EventCallback.Factory.Create<string>(this, SetCostcenter);
            // Passes Variant.Outlined, Margin.Dense, a true flag, the current Costcenter and the
            // change callback. These three settings are identical in the project and extra fields.
            global::TypeInference.ComponentFactory.CreateDimensionField<string>(builder, 1117, 1118, Variant.Outlined, 1119, Margin.Dense, 1120, true, 1121, Costcenter, 1122, costcenterChanged);
        }

        /// <summary>
        /// Returns the Task from SearchDimensionsByType without awaiting it. The EventCallback
        /// awaits it and re-renders when it completes, and a failure in the search surfaces through
        /// that callback.
        /// </summary>
        private Task PickCostcenterAsync()
        {
            return SearchDimensionsByType(StringTable.첐찠());
        }

        /// <summary>
        /// Assigns the edited text as is; an empty string or null is stored without complaint.
        /// </summary>
        private void SetCostcenter(string value)
        {
            Costcenter = value;
        }

        /// <summary>
        /// Same spacer, StringTable.챉() markup and 7 item pattern as the period and cost center
        /// entries, with the project section as content.
        /// </summary>
        private void RenderProjectItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(1126);
            builder.AddComponentParameter(1127, StringTable.첆(), 5);
            builder.CloseComponent();
            builder.AddMarkupContent(1128, StringTable.챉());
            builder.OpenComponent<MudItem>(1129);
            builder.AddComponentParameter(1130, StringTable.첆(), 7);
            builder.AddAttribute(1131, StringTable.찫(), new RenderFragment(RenderProjectSection));
            builder.CloseComponent();
        }

        private void RenderProjectSection(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(1132);
            builder.AddComponentParameter(1133, StringTable.챹(), Typo.h4);
            builder.AddAttribute(1134, StringTable.찫(), new RenderFragment(RenderProjectGrid));
            builder.CloseComponent();
        }

        private void RenderProjectGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(1135);
            builder.AddAttribute(1136, StringTable.찫(), new RenderFragment(RenderProjectRow));
            builder.CloseComponent();
        }

        /// <summary>
        /// Label/input row for the project dimension, with the same 5/7 split and StringTable.챞()
        /// separator.
        /// </summary>
        private void RenderProjectRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(1137);
            builder.AddComponentParameter(1138, StringTable.첆(), 5);
            builder.AddAttribute(1139, StringTable.찫(), new RenderFragment(RenderProjectLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(1144, StringTable.챞());
            builder.OpenComponent<MudItem>(1145);
            builder.AddComponentParameter(1146, StringTable.첆(), 7);
            builder.AddAttribute(1147, StringTable.찫(), new RenderFragment(RenderProjectInput));
            builder.CloseComponent();
        }

        private void RenderProjectLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(1140);
            builder.AddComponentParameter(1141, StringTable.챹(), Typo.body1);
            builder.AddAttribute(1142, StringTable.찫(), new RenderFragment(RenderProjectLabelText));
            builder.CloseComponent();
        }

        private void RenderProjectLabelText(RenderTreeBuilder builder)
        {
            // Shares the StringTable.첐찙() key with PickProjectAsync, so the label and the searched
            // dimension type stay tied together.
            builder.AddContent(1143, Translate(StringTable.첐찙()));
        }

        /// <summary>
        /// Same MudPaper settings as the cost center input, so both fields look alike.
        /// </summary>
        private void RenderProjectInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(1148);
            builder.AddComponentParameter(1149, StringTable.첕(), StringTable.찢());
            builder.AddComponentParameter(1150, StringTable.찲(), 0);
            builder.AddAttribute(1151, StringTable.찫(), new RenderFragment(RenderProjectField));
            builder.CloseComponent();
        }

        /// <summary>
        /// Same button, markup, field order as RenderCostcenterField, bound to Project and its own
        /// picker.
        /// </summary>
        private void RenderProjectField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(1152);
            builder.AddComponentParameter(1153, StringTable.챝(), StringTable.챜());
            builder.AddComponentParameter(1154, StringTable.챿(), Color.Primary);
            builder.AddComponentParameter(1155, StringTable.첂(), EventCallback.Factory.Create<MouseEventArgs>(this, PickProjectAsync));
            builder.CloseComponent();
            builder.AddMarkupContent(1156, StringTable.첐챷());
            var projectChanged = EventCallback.Factory.Create<string>(this, SetProject);
            // The field shows the current Project; edits flow back through SetProject, and the
            // page re-renders because the callback's receiver is this component.
            global::TypeInference.ComponentFactory.CreateDimensionField<string>(builder, 1157, 1158, Variant.Outlined, 1159, Margin.Dense, 1160, true, 1161, Project, 1162, projectChanged);
        }

        /// <summary>
        /// Searches with the project key; the returned Task goes back to the click callback
        /// unawaited here.
        /// </summary>
        private Task PickProjectAsync()
        {
            return SearchDimensionsByType(StringTable.첐찙());
        }

        /// <summary>
        /// Stores the project text unchanged.
        /// </summary>
        private void SetProject(string value)
        {
            Project = value;
        }

        /// <summary>
        /// Fifth entry following the spacer pattern, holding the extra dimension section.
        /// </summary>
        private void RenderExtraItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(1166);
            builder.AddComponentParameter(1167, StringTable.첆(), 5);
            builder.CloseComponent();
            builder.AddMarkupContent(1168, StringTable.챉());
            builder.OpenComponent<MudItem>(1169);
            builder.AddComponentParameter(1170, StringTable.첆(), 7);
            builder.AddAttribute(1171, StringTable.찫(), new RenderFragment(RenderExtraSection));
            builder.CloseComponent();
        }

        private void RenderExtraSection(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(1172);
            builder.AddComponentParameter(1173, StringTable.챹(), Typo.h4);
            builder.AddAttribute(1174, StringTable.찫(), new RenderFragment(RenderExtraGrid));
            builder.CloseComponent();
        }

        private void RenderExtraGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(1175);
            builder.AddAttribute(1176, StringTable.찫(), new RenderFragment(RenderExtraRow));
            builder.CloseComponent();
        }

        /// <summary>
        /// Row for the extra dimension, laid out like every other row in this file.
        /// </summary>
        private void RenderExtraRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(1177);
            builder.AddComponentParameter(1178, StringTable.첆(), 5);
            builder.AddAttribute(1179, StringTable.찫(), new RenderFragment(RenderExtraLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(1184, StringTable.챞());
            builder.OpenComponent<MudItem>(1185);
            builder.AddComponentParameter(1186, StringTable.첆(), 7);
            builder.AddAttribute(1187, StringTable.찫(), new RenderFragment(RenderExtraInput));
            builder.CloseComponent();
        }

        private void RenderExtraLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(1180);
            builder.AddComponentParameter(1181, StringTable.챹(), Typo.body1);
            builder.AddAttribute(1182, StringTable.찫(), new RenderFragment(RenderExtraLabelText));
            builder.CloseComponent();
        }

        private void RenderExtraLabelText(RenderTreeBuilder builder)
        {
            // Shares the StringTable.첐챹() key with PickExtraAsync, so the label and the search
            // type come from one value.
            builder.AddContent(1183, Translate(StringTable.첐챹()));
        }

        private void RenderExtraInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(1188);
            builder.AddComponentParameter(1189, StringTable.첕(), StringTable.찢());
            builder.AddComponentParameter(1190, StringTable.찲(), 0);
            builder.AddAttribute(1191, StringTable.찫(), new RenderFragment(RenderExtraField));
            builder.CloseComponent();
        }

        /// <summary>
        /// Same layout as the other dimension fields, bound to Extra. The icon comes from
        /// StringTable.챜() and the color is Color.Primary, as on the other two buttons.
        /// </summary>
        private void RenderExtraField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(1192);
            builder.AddComponentParameter(1193, StringTable.챝(), StringTable.챜());
            builder.AddComponentParameter(1194, StringTable.챿(), Color.Primary);
            builder.AddComponentParameter(1195, StringTable.첂(), EventCallback.Factory.Create<MouseEventArgs>(this, PickExtraAsync));
            builder.CloseComponent();
            builder.AddMarkupContent(1196, StringTable.첐챷());
            var extraChanged = EventCallback.Factory.Create<string>(this, SetExtra);
            // Sequence numbers 1197 to 1202 are distinct from the matching calls in the cost
            // center and project fields, so the three fields are diffed independently.
            global::TypeInference.ComponentFactory.CreateDimensionField<string>(builder, 1197, 1198, Variant.Outlined, 1199, Margin.Dense, 1200, true, 1201, Extra, 1202, extraChanged);
        }

        /// <summary>
        /// Searches with the extra key; completion is awaited by the click callback, not here.
        /// </summary>
        private Task PickExtraAsync()
        {
            return SearchDimensionsByType(StringTable.첐챹());
        }

        /// <summary>
        /// Stores the extra text unchanged.
        /// </summary>
        private void SetExtra(string value)
        {
            Extra = value;
        }

        /// <summary>
        /// Builds the closing row. The header and license pair is rendered only when showAdvanced
        /// is true, with StringTable.챯() between its two items. The status and actions pair follows
        /// in both cases, with StringTable.챉() between them. Because each block keeps fixed
        /// sequence numbers, toggling showAdvanced only adds or removes the first pair when the
        /// renderer diffs.
        /// </summary>
        private void RenderLicenseStatusAndActions(RenderTreeBuilder builder)
        {
            if (showAdvanced)
            {
                builder.OpenComponent<MudItem>(1206);
                builder.AddComponentParameter(1207, StringTable.첆(), 5);
                builder.AddAttribute(1208, StringTable.찫(), new RenderFragment(RenderHeader));
                builder.CloseComponent();
                builder.AddMarkupContent(1213, StringTable.챯());
                builder.OpenComponent<MudItem>(1214);
                builder.AddComponentParameter(1215, StringTable.첆(), 7);
                builder.AddAttribute(1216, StringTable.찫(), new RenderFragment(RenderLicenseField));
                builder.CloseComponent();
            }
            // Rendered whether or not showAdvanced is set, so status and actions are always
            // present.
            builder.OpenComponent<MudItem>(1229);
            builder.AddComponentParameter(1230, StringTable.첆(), 5);
            builder.AddAttribute(1231, StringTable.찫(), new RenderFragment(RenderStatus));
            builder.CloseComponent();
            builder.AddMarkupContent(1252, StringTable.챉());
            builder.OpenComponent<MudItem>(1253);
            builder.AddComponentParameter(1254, StringTable.첆(), 7);
            builder.AddAttribute(1255, StringTable.찫(), new RenderFragment(RenderActions));
            builder.CloseComponent();
        }
    }
}
