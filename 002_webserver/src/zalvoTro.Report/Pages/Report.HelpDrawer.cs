using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Plugin.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace zalvoTro.Report.Pages
{
    public partial class Report : ComponentBase, IDisposable
    {
        private sealed partial class RenderScope
        {
            internal void 잖(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(477, 쟔잉.잿("/_content/CustomDataGrid/80.8f8527.png"));
            }
            internal void 잼(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                if (Enumerable.Any<ColumnFilter>((IEnumerable<zalvoTro.Report.Models.ColumnFilter>)쟔잉.extensionDataGridColumnFilter))
                {
                    c.OpenComponent<MudBlazor.MudPaper>(512);
                    c.AddComponentParameter(513, "Class", (object)"d-flex gap-4 pa-4 ma-5");
                    c.AddComponentParameter(514, "Elevation", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(0));
                    c.AddComponentParameter(515, "Style", (object)"flex-wrap: wrap;");
                    c.AddAttribute(516, "ChildContent", (MulticastDelegate)(쟙쟄 ?? (쟙쟄 = new Microsoft.AspNetCore.Components.RenderFragment(잞))));
                    c.CloseComponent();
                }
                global::잿.쟴.잿<Report.DynamicRow>(c, 563, (Report.DynamicRow)null, 564, (object)"Progress", 565, 쟔잉.잿("SubGrid"), 566, 쟔잉.잿("Started"), 567, 쟔잉.pageSizeOptions);
            }
            internal void 잞(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenElement(517, "div");
                c.AddAttribute(518, "class", "flex-column");
                c.OpenComponent<MudBlazor.MudText>(519);
                c.AddComponentParameter(520, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.subtitle2));
                c.AddAttribute(521, "ChildContent", (MulticastDelegate)(쟙쟊 ?? (쟙쟊 = new Microsoft.AspNetCore.Components.RenderFragment(쟗))));
                c.CloseComponent();
                c.AddMarkupContent(523, "\r\n                            ");
                c.OpenComponent<MudBlazor.MudIconButton>(524);
                c.AddComponentParameter(525, "Icon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(쟔잉.isFilterPanelExpanded ? MudBlazor.Icons.Material.Filled.Remove : MudBlazor.Icons.Material.Filled.Add));
                c.AddComponentParameter(526, "Size", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Size>(MudBlazor.Size.Small));
                c.AddComponentParameter(527, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)쟔잉, 쟙자 ?? (쟙자 = new global::System.Action(쟍)))));
                c.CloseComponent();
                c.CloseElement();
                if (쟔잉.isFilterPanelExpanded)
                {
                    c.OpenComponent<MudBlazor.MudList<string>>(528);
                    c.AddAttribute(530, "ChildContent", (MulticastDelegate)(쟙쟫 ?? (쟙쟫 = new Microsoft.AspNetCore.Components.RenderFragment(잰))));
                    c.CloseComponent();
                }
            }
            internal void 쟗(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(522, 쟔잉.잿("Progress"));
            }
            internal void 쟍()
            {
                쟔잉.isFilterPanelExpanded = !쟔잉.isFilterPanelExpanded;
            }
            internal void 잰(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                using (IEnumerator<IGrouping<string, ColumnFilter>> x = Enumerable.GroupBy<ColumnFilter, string>((IEnumerable<zalvoTro.Report.Models.ColumnFilter>)쟔잉.extensionDataGridColumnFilter, Report.dx.쟔읹 ?? (Report.dx.쟔읹 = new Func<ColumnFilter, string>(Report.dx.쟔쟚.잿))).GetEnumerator())
                {
                    while (x.MoveNext())
                    {
                        IGrouping<string, ColumnFilter> z = x.Current;
                        Report.eh zd = new Report.eh();
                        zd.쟍쟎 = this;
                        zd.쟍쟉 = z;
                        if (!쟔잉.columnLogicalOperators.TryGetValue(zd.쟍쟉.Key, out var zz))
                            zz = 1;
                        zd.쟍임 = zz == 1 ? 쟔잉.잿("d-none") : 쟔잉.잿("");
                        global::잿.쟴.jj<string>(c, 531, (string)null, 532, new Microsoft.AspNetCore.Components.RenderFragment(zd.잿));
                    }
                }
            }
            internal void 잿(object c)
            {
                쟔잉.NonMudDataGridRef = (MudBlazor.MudDataGrid<Report.DynamicRow>)c;
            }
            internal void 잿(bool c)
            {
                쟔잉.쟴잹 = c;
            }
            internal void 쟛(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudDrawerHeader>(577);
                c.AddAttribute(578, "ChildContent", (MulticastDelegate)(쟙쟔 ?? (쟙쟔 = new Microsoft.AspNetCore.Components.RenderFragment(잹))));
                c.CloseComponent();
                c.AddMarkupContent(587, "\r\n\r\n    ");
                c.OpenComponent<MudBlazor.MudContainer>(588);
                c.AddComponentParameter(589, "Class", (object)"mt-16 pb-10 pl-1 mr-5 ml-0");
                c.AddComponentParameter(590, "Style", (object)"white-space: initial;");
                c.AddAttribute(591, "ChildContent", (MulticastDelegate)(쟙잲 ?? (쟙잲 = new Microsoft.AspNetCore.Components.RenderFragment(잃))));
                c.CloseComponent();
            }
            internal void 잹(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(579);
                c.AddComponentParameter(580, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.h6));
                c.AddAttribute(581, "ChildContent", (MulticastDelegate)(쟙쟓 ?? (쟙쟓 = new Microsoft.AspNetCore.Components.RenderFragment(쟐))));
                c.CloseComponent();
            }
            internal void 쟐(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudIcon>(582);
                c.AddComponentParameter(583, "Icon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(MudBlazor.Icons.Material.Filled.HelpOutline));
                c.AddComponentParameter(584, "Class", (object)"mr-2");
                c.CloseComponent();
                c.AddMarkupContent(585, "\r\n            ");
                c.AddContent(586, 쟔잉.잿("Order no: "));
            }
            internal void 잃(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(592);
                c.AddComponentParameter(593, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.h6));
                c.AddComponentParameter(594, "Class", (object)"mr-3");
                c.AddAttribute(595, "ChildContent", (MulticastDelegate)(쟙쟙 ?? (쟙쟙 = new Microsoft.AspNetCore.Components.RenderFragment(잠))));
                c.CloseComponent();
                c.AddMarkupContent(597, "            ");
                c.OpenComponent<MudBlazor.MudText>(598);
                c.AddComponentParameter(599, "Class", (object)"mr-3");
                c.AddAttribute(600, "ChildContent", (MulticastDelegate)(쟙쟍 ?? (쟙쟍 = new Microsoft.AspNetCore.Components.RenderFragment(쟞))));
                c.CloseComponent();
                c.AddMarkupContent(602, "\r\n        ");
                c.OpenComponent<MudBlazor.MudExpansionPanels>(603);
                c.AddAttribute(604, "ChildContent", (MulticastDelegate)(쟙잁 ?? (쟙잁 = new Microsoft.AspNetCore.Components.RenderFragment(잆))));
                c.CloseComponent();
                c.AddMarkupContent(716, "\r\n        ");
                c.OpenComponent<MudBlazor.MudDivider>(717);
                c.AddComponentParameter(718, "Class", (object)"mb-4");
                c.CloseComponent();
                c.AddMarkupContent(719, "\r\n        ");
                c.OpenComponent<MudBlazor.MudAlert>(720);
                c.AddComponentParameter(721, "Severity", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Severity>(MudBlazor.Severity.Info));
                c.AddComponentParameter(722, "ShowCloseIcon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                c.AddAttribute(723, "ChildContent", (MulticastDelegate)(쟙잤 ?? (쟙잤 = new Microsoft.AspNetCore.Components.RenderFragment(잢))));
                c.CloseComponent();
                c.AddMarkupContent(732, "\r\n        ");
                c.OpenComponent<MudBlazor.MudButton>(733);
                c.AddComponentParameter(734, "Class", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("mb-4 ml-4"));
                c.AddComponentParameter(735, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Error));
                c.AddComponentParameter(736, "Variant", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Outlined));
                c.AddComponentParameter(737, "FullWidth", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                c.AddComponentParameter(738, "Style", (object)"min-width: 250px");
                c.AddComponentParameter(739, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)쟔잉, new Func<Task>(쟔잉.잜))));
                c.AddAttribute(740, "ChildContent", (MulticastDelegate)(쟙쟣 ?? (쟙쟣 = new Microsoft.AspNetCore.Components.RenderFragment(쟨))));
                c.CloseComponent();
                c.AddMarkupContent(742, "\r\n        ");
                c.OpenComponent<MudBlazor.MudButton>(743);
                c.AddComponentParameter(744, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)쟔잉, 쟙잜 ?? (쟙잜 = new global::System.Action(잴)))));
                c.AddComponentParameter(745, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Primary));
                c.AddComponentParameter(746, "Variant", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Filled));
                c.AddComponentParameter(747, "FullWidth", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                c.AddComponentParameter(748, "Style", (object)"min-width: 250px");
                c.AddAttribute(749, "ChildContent", (MulticastDelegate)(쟙쟥 ?? (쟙쟥 = new Microsoft.AspNetCore.Components.RenderFragment(잩))));
                c.CloseComponent();
            }
            internal void 잠(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(596, 쟔잉.잿("Project Plan and Status"));
            }
            internal void 쟞(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(601, 쟔잉.잿("Last updated: {TimestampLogin:dddd, MMMM dd, yyyy hh:mm tt, ddd MMM dd yyyy}"));
            }
            internal void 잆(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudExpansionPanel>(605);
                c.AddComponentParameter(606, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(쟔잉.잿("In progress")));
                c.AddAttribute(607, "ChildContent", (MulticastDelegate)(쟙쟏 ?? (쟙쟏 = new Microsoft.AspNetCore.Components.RenderFragment(쟕))));
                c.CloseComponent();
                c.AddMarkupContent(611, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(612);
                c.AddComponentParameter(613, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(쟔잉.잿("Planned")));
                c.AddAttribute(614, "ChildContent", (MulticastDelegate)(쟙쟑 ?? (쟙쟑 = new Microsoft.AspNetCore.Components.RenderFragment(this.쟜))));
                c.CloseComponent();
                c.AddMarkupContent(637, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(638);
                c.AddComponentParameter(639, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(쟔잉.잿("Up coming")));
                c.AddAttribute(640, "ChildContent", (MulticastDelegate)(쟙읾 ?? (쟙읾 = new Microsoft.AspNetCore.Components.RenderFragment(this.입))));
                c.CloseComponent();
                c.AddMarkupContent(644, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(645);
                c.AddComponentParameter(646, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(쟔잉.잿("Progress")));
                c.AddAttribute(647, "ChildContent", (MulticastDelegate)(쟙쟋 ?? (쟙쟋 = new Microsoft.AspNetCore.Components.RenderFragment(this.잍))));
                c.CloseComponent();
                c.AddMarkupContent(651, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(652);
                c.AddComponentParameter(653, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(쟔잉.잿("Start")));
                c.AddAttribute(654, "ChildContent", (MulticastDelegate)(쟙쟬 ?? (쟙쟬 = new Microsoft.AspNetCore.Components.RenderFragment(this.잷))));
                c.CloseComponent();
                c.AddMarkupContent(658, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(659);
                c.AddComponentParameter(660, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(쟔잉.잿("%OH")));
                c.AddAttribute(661, "ChildContent", (MulticastDelegate)(쟙쟒 ?? (쟙쟒 = new Microsoft.AspNetCore.Components.RenderFragment(this.쟷))));
                c.CloseComponent();
                c.AddMarkupContent(666, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(667);
                c.AddComponentParameter(668, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(쟔잉.잿("Linked")));
                c.AddAttribute(669, "ChildContent", (MulticastDelegate)(쟙쟡 ?? (쟙쟡 = new Microsoft.AspNetCore.Components.RenderFragment(this.쟆))));
                c.CloseComponent();
                c.AddMarkupContent(673, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(674);
                c.AddComponentParameter(675, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(쟔잉.잿("Planned End")));
                c.AddAttribute(676, "ChildContent", (MulticastDelegate)(쟙읹 ?? (쟙읹 = new Microsoft.AspNetCore.Components.RenderFragment(this.쟅))));
                c.CloseComponent();
                c.AddMarkupContent(680, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(681);
                c.AddComponentParameter(682, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(쟔잉.잿("Projected Finish")));
                c.AddAttribute(683, "ChildContent", (MulticastDelegate)(쟙잦 ?? (쟙잦 = new Microsoft.AspNetCore.Components.RenderFragment(this.일))));
                c.CloseComponent();
                c.AddMarkupContent(687, "\r\n            ");
                c.OpenComponent<MudBlazor.MudExpansionPanel>(688);
                c.AddComponentParameter(689, "Text", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(쟔잉.잿("Finish")));
                c.AddAttribute(690, "ChildContent", (MulticastDelegate)(쟙잫 ?? (쟙잫 = new Microsoft.AspNetCore.Components.RenderFragment(this.잙))));
                c.CloseComponent();
            }
            internal void 쟕(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(608);
                c.AddAttribute(609, "ChildContent", (MulticastDelegate)(쟙잴 ?? (쟙잴 = new Microsoft.AspNetCore.Components.RenderFragment(쟁))));
                c.CloseComponent();
            }
            internal void 쟁(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(610, 쟔잉.잿("In progress"));
            }
            internal void 쟜(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(615);
                c.AddComponentParameter(616, "Class", (object)"mr-3");
                c.AddAttribute(617, "ChildContent", (MulticastDelegate)(쟙쟉 ?? (쟙쟉 = new Microsoft.AspNetCore.Components.RenderFragment(this.잝))));
                c.CloseComponent();
                c.AddMarkupContent(619, "\r\n                ");
                c.OpenComponent<MudBlazor.MudList<string>>(620);
                c.AddAttribute(622, "ChildContent", (MulticastDelegate)(쟙쟯 ?? (쟙쟯 = new Microsoft.AspNetCore.Components.RenderFragment(this.읻))));
                c.CloseComponent();
            }
            internal void 잝(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(618, 쟔잉.잿("Engineering"));
            }
            internal void 읻(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                global::잿.쟴.잿<string>(c, 623, (string)null, 624, "ED", 625, 쟙임 ?? (쟙임 = new Microsoft.AspNetCore.Components.RenderFragment(this.잧)));
                c.AddMarkupContent(627, "\r\n                        ");
                global::잿.쟴.jj<string>(c, 628, (string)null, 629, "MF", 630, 쟙쟎 ?? (쟙쟎 = new Microsoft.AspNetCore.Components.RenderFragment(this.잉)));
                c.AddMarkupContent(632, "\r\n                        ");
                global::잿.쟴.잕<string>(c, 633, (string)null, 634, "PM", 635, 쟙쟤 ?? (쟙쟤 = new Microsoft.AspNetCore.Components.RenderFragment(this.쟶)));
            }
            internal void 잧(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(626, 쟔잉.잿("Design Eng"));
            }
            internal void 잉(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(631, 쟔잉.잿("Machine Fab"));
            }
            internal void 쟶(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(636, 쟔잉.잿("Mech Assy"));
            }
            internal void 입(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(641);
                c.AddAttribute(642, "ChildContent", (MulticastDelegate)(쟙읺 ?? (쟙읺 = new Microsoft.AspNetCore.Components.RenderFragment(this.있))));
                c.CloseComponent();
            }
            internal void 있(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(643, 쟔잉.잿("PEB"));
            }
            internal void 잍(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(648);
                c.AddAttribute(649, "ChildContent", (MulticastDelegate)(쟙쟱 ?? (쟙쟱 = new Microsoft.AspNetCore.Components.RenderFragment(this.잵))));
                c.CloseComponent();
            }
            internal void 잵(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(650, 쟔잉.잿("TMS-80"));
            }
            internal void 잷(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(655);
                c.AddAttribute(656, "ChildContent", (MulticastDelegate)(쟙쟃 ?? (쟙쟃 = new Microsoft.AspNetCore.Components.RenderFragment(this.쟇))));
                c.CloseComponent();
            }
            internal void 쟇(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(657, 쟔잉.잿("TMS-62"));
            }
            internal void 쟷(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(662);
                c.AddComponentParameter(663, "Class", (object)"mr-3");
                c.AddAttribute(664, "ChildContent", (MulticastDelegate)(쟙쟀 ?? (쟙쟀 = new Microsoft.AspNetCore.Components.RenderFragment(this.장))));
                c.CloseComponent();
            }
            internal void 장(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(665, 쟔잉.잿("_"));
            }
            internal void 쟆(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(670);
                c.AddAttribute(671, "ChildContent", (MulticastDelegate)(쟙쟚 ?? (쟙쟚 = new Microsoft.AspNetCore.Components.RenderFragment(this.잺))));
                c.CloseComponent();
            }
            internal void 잺(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(672, 쟔잉.잿("_"));
            }
            internal void 쟅(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(677);
                c.AddAttribute(678, "ChildContent", (MulticastDelegate)(쟙잛 ?? (쟙잛 = new Microsoft.AspNetCore.Components.RenderFragment(this.쟘))));
                c.CloseComponent();
            }
            internal void 쟘(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(679, 쟔잉.잿("TOTAL"));
            }
            internal void 일(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(684);
                c.AddAttribute(685, "ChildContent", (MulticastDelegate)(쟙잱 ?? (쟙잱 = new Microsoft.AspNetCore.Components.RenderFragment(this.잂))));
                c.CloseComponent();
            }
            internal void 잂(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(686, 쟔잉.잿("Progress"));
            }
            internal void 잙(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(691);
                c.AddComponentParameter(692, "Class", (object)"mr-3");
                c.AddAttribute(693, "ChildContent", (MulticastDelegate)(쟙쟈 ?? (쟙쟈 = new Microsoft.AspNetCore.Components.RenderFragment(this.잡))));
                c.CloseComponent();
                c.AddMarkupContent(695, "\r\n                ");
                c.OpenComponent<MudBlazor.MudList<string>>(696);
                c.AddAttribute(698, "ChildContent", (MulticastDelegate)(쟙쟖 ?? (쟙쟖 = new Microsoft.AspNetCore.Components.RenderFragment(this.쟦))));
                c.CloseComponent();
            }
            internal void 잡(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddContent(694, 쟔잉.잿("0000 - INSTALL/STARTUP PEB, 986 ADV 3, TM2000, & 2250"));
            }
            internal void 쟦(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                global::잿.쟴.쟊<string>(c, 699, (string)null, 700, "LightBlue", 701, 쟙쟂 ?? (쟙쟂 = new Microsoft.AspNetCore.Components.RenderFragment(this.쟮)));
                c.AddMarkupContent(704, "\r\n                        ");
                global::잿.쟴.자<string>(c, 705, (string)null, 706, "", 707, 쟙쟰 ?? (쟙쟰 = new Microsoft.AspNetCore.Components.RenderFragment(this.잣)));
                c.AddMarkupContent(710, "\r\n                        ");
                global::잿.쟴.쟫<string>(c, 711, (string)null, 712, "", 713, 쟙잒 ?? (쟙잒 = new Microsoft.AspNetCore.Components.RenderFragment(잘)));
            }
            internal void 쟮(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddMarkupContent(702, "M<sup>17.5</sup>");
                c.AddContent(703, 쟔잉.잿("Ready to Install"));
            }
            internal void 잣(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddMarkupContent(708, "M<sup>17.6</sup>");
                c.AddContent(709, 쟔잉.잿("Not ready to Install"));
            }
            internal void 잘(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.AddMarkupContent(714, "M<sup>18.0</sup>");
                c.AddContent(715, 쟔잉.잿("Installed"));
            }
            internal void 잢(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder c)
            {
                c.OpenComponent<MudBlazor.MudText>(724);
                c.AddComponentParameter(725, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.body2));
                c.AddAttribute(726, "ChildContent", (MulticastDelegate)(쟙잨 ?? (쟙잨 = new Microsoft.AspNetCore.Components.RenderFragment(잾))));
                c.CloseComponent();
            }
        }
    }
}
