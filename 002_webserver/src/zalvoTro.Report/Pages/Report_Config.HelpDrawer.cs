/*
 * Builds the help drawer of the report configuration page as hand-written Blazor render-tree code,
 * plus a few small setters for the page's open/close flags. HelpDrawerContent is the entry
 * fragment: it opens a MudDrawerHeader and a MudContainer and gives each a RenderFragment made
 * from a method group, and those fragments nest further fragments down to leaf methods that emit
 * translated text. Every visible string passes through Translate with an a.ho key at render time,
 * so text is resolved again on each render. The two buttons send clicks to ClearMappingAsync and
 * CloseHelp, and the setters write the shared booleans helpDrawerOpen, cellsDrawerOpen and
 * dialogEditorOpen.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Net.Http.Json;
using System.Text.Json;

namespace zalvoTro.Report.Pages;

/// <summary>
/// 보고서 양식 설정
/// 
/// URL: /report.config
/// </summary>
[Authorize]
public partial class Report_Config : ComponentBase, IDisposable
{
    // 첫 번째 버튼 문구
    private void FirstActionButtonText(RenderTreeBuilder c)
    {
        // Sequence 1003 identifies this text frame for Blazor's diff and must stay the same across
        // renders. The key 잕쟆 is also used by ActionButtonText, so both fragments show the same
        // translated text under different sequence numbers.
        c.AddContent(1003, Translate(a.ho.잕쟆()));
    }

    private void CloseDrawer()
    {
        // Clearing the flag only takes effect on the next render. When an EventCallback created
        // with this component as receiver invokes the method, ComponentBase re-renders after it
        // returns.
        cellsDrawerOpen = false;
    }

    // 첫 번째 닫기 버튼 문구
    private void FirstCloseButtonText(RenderTreeBuilder c)
    {
        // Uses the same key 잕잺 as CloseHelpButtonText, with its own sequence number 1012.
        c.AddContent(1012, Translate(a.ho.잕잺()));
    }

    private void SetHelpOpen(bool c)
    {
        // Stores the requested state as given, so true opens and false closes. Apart from
        // CloseHelp, this is the only method in this file that writes helpDrawerOpen.
        helpDrawerOpen = c;
    }

    // 도움말 드로어 내용
    private void HelpDrawerContent(RenderTreeBuilder c)
    {
        // Each OpenComponent is paired with a CloseComponent before the next sibling frame.
        // Without that pairing, the following frames would nest inside the wrong component.
        c.OpenComponent<MudDrawerHeader>(1022);
        // The header content is passed as a delegate, so HelpDrawerHeader does not run here. It
        // runs only when MudDrawerHeader renders its content.
        c.AddAttribute(1023, a.ho.쟄(), (RenderFragment)HelpDrawerHeader);
        c.CloseComponent();
        // The sequence jumps from 1023 to 1032 because HelpDrawerHeader and HelpDrawerTitle use
        // 1024 to 1031. The numbers ascend through the nested fragments in source order.
        c.AddMarkupContent(1032, a.ho.잕잠());
        c.OpenComponent<MudContainer>(1033);
        c.AddComponentParameter(1034, a.ho.쟉(), a.ho.잼());
        c.AddComponentParameter(1035, a.ho.쟓(), a.ho.잕쟞());
        c.AddAttribute(1036, a.ho.쟄(), (RenderFragment)HelpContainerContent);
        c.CloseComponent();
    }

    private void HelpDrawerHeader(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1024);
        // Typo.h6 sets the typography of the title line that HelpDrawerTitle fills.
        c.AddComponentParameter(1025, a.ho.쟴쟄(), Typo.h6);
        c.AddAttribute(1026, a.ho.쟄(), (RenderFragment)HelpDrawerTitle);
        c.CloseComponent();
    }

    private void HelpDrawerTitle(RenderTreeBuilder c)
    {
        // Inside the title, the icon comes first, then the markup string at 1030, then the
        // translated title at 1031.
        c.OpenComponent<MudIcon>(1027);
        c.AddComponentParameter(1028, a.ho.쟑(), a.ho.쟴임());
        c.AddComponentParameter(1029, a.ho.쟉(), a.ho.잕잆());
        c.CloseComponent();
        c.AddMarkupContent(1030, a.ho.쟴쟉());
        c.AddContent(1031, Translate(a.ho.잕쟕()));
    }

    /// <summary>
    /// Lays out the container body from top to bottom: heading, intro, the expansion panels,
    /// divider, info alert, action button and close button. Markup strings separate the parts.
    /// </summary>
    private void HelpContainerContent(RenderTreeBuilder c)
    {
        // 제목과 소개
        c.OpenComponent<MudText>(1037);
        c.AddComponentParameter(1038, a.ho.쟴쟄(), Typo.h6);
        // The heading takes 잕쟖 for a.ho.쟉(), and Panel3Body reuses that same value for its own
        // text.
        c.AddComponentParameter(1039, a.ho.쟉(), a.ho.잕쟖());
        c.AddAttribute(1040, a.ho.쟄(), (RenderFragment)HelpHeadingText);
        c.CloseComponent();
        c.AddMarkupContent(1042, a.ho.쟴읺());
        c.OpenComponent<MudText>(1043);
        c.AddComponentParameter(1044, a.ho.쟉(), a.ho.잕쟁());
        c.AddAttribute(1045, a.ho.쟄(), (RenderFragment)HelpIntroText);
        c.CloseComponent();
        c.AddMarkupContent(1047, a.ho.쟴쟓());

        // 항목별 설명
        c.OpenComponent<MudExpansionPanels>(1048);
        // All panels come from the single HelpPanels fragment. HelpPanels and the panel bodies use
        // 1050 to 1173, which is why the next number here is 1174.
        c.AddAttribute(1049, a.ho.쟄(), (RenderFragment)HelpPanels);
        c.CloseComponent();
        c.AddMarkupContent(1174, a.ho.쟴쟓());
        c.OpenComponent<MudDivider>(1175);
        c.AddComponentParameter(1176, a.ho.쟉(), a.ho.잕쟜());
        c.CloseComponent();
        c.AddMarkupContent(1177, a.ho.쟴쟓());

        // 안내
        c.OpenComponent<MudAlert>(1178);
        // Severity.Info sets the alert's style. Its text comes from HelpAlertContent.
        c.AddComponentParameter(1179, a.ho.쟴잗(), Severity.Info);
        // The same a.ho.쟃() parameter is set to true on the list in Panel3Body.
        c.AddComponentParameter(1180, a.ho.쟃(), true);
        c.AddAttribute(1181, a.ho.쟄(), (RenderFragment)HelpAlertContent);
        c.CloseComponent();
        c.AddMarkupContent(1190, a.ho.쟴쟓());

        // 실행 버튼
        c.OpenComponent<MudButton>(1191);
        c.AddComponentParameter(1192, a.ho.쟴잴(), a.ho.잕잝());
        // Color.Error with Variant.Outlined sets this button apart from the filled Color.Primary
        // close button below.
        c.AddComponentParameter(1193, a.ho.쟫(), Color.Error);
        c.AddComponentParameter(1194, a.ho.읺(), Variant.Outlined);
        c.AddComponentParameter(1195, a.ho.읾(), true);
        c.AddComponentParameter(1196, a.ho.쟉(), a.ho.쟗());
        // Because the callback is created with this component as receiver, Blazor awaits the task
        // from ClearMappingAsync and then re-renders this component.
        c.AddComponentParameter(1197, a.ho.쟱(), EventCallback.Factory.Create<MouseEventArgs>(this, ClearMappingAsync));
        c.AddAttribute(1198, a.ho.쟄(), (RenderFragment)ActionButtonText);
        c.CloseComponent();
        c.AddMarkupContent(1200, a.ho.쟴쟓());

        // 닫기 버튼
        c.OpenComponent<MudButton>(1201);
        // The close button calls CloseHelp, which only clears helpDrawerOpen and never sets it.
        c.AddComponentParameter(1202, a.ho.쟱(), EventCallback.Factory.Create<MouseEventArgs>(this, CloseHelp));
        c.AddComponentParameter(1203, a.ho.쟫(), Color.Primary);
        c.AddComponentParameter(1204, a.ho.읺(), Variant.Filled);
        c.AddComponentParameter(1205, a.ho.읾(), true);
        c.AddComponentParameter(1206, a.ho.쟉(), a.ho.잕쟄());
        c.AddAttribute(1207, a.ho.쟄(), (RenderFragment)CloseHelpButtonText);
        c.CloseComponent();
    }

    private void HelpHeadingText(RenderTreeBuilder c)
    {
        c.AddContent(1041, Translate(a.ho.잕쟅()));
    }

    private void HelpIntroText(RenderTreeBuilder c)
    {
        c.AddContent(1046, Translate(a.ho.잕쟘()));
    }

    private void HelpPanels(RenderTreeBuilder c)
    {
        c.OpenComponent<MudExpansionPanel>(1050);
        // The panel title is translated here, during HelpPanels' own render. The body text is
        // translated only when the panel renders its body fragment.
        c.AddComponentParameter(1051, a.ho.쟴잨(), Translate(a.ho.잕일()));
        c.AddAttribute(1052, a.ho.쟄(), (RenderFragment)Panel1Body);
        c.CloseComponent();
        // Each gap in the numbering leaves room for a body's frames. For example, panel 1 opens at
        // 1050, its body uses 1053 to 1055, and this separator follows at 1056.
        c.AddMarkupContent(1056, a.ho.쟴쟚());
        c.OpenComponent<MudExpansionPanel>(1057);
        c.AddComponentParameter(1058, a.ho.쟴잨(), Translate(a.ho.잕잂()));
        c.AddAttribute(1059, a.ho.쟄(), (RenderFragment)Panel2Body);
        c.CloseComponent();
        c.AddMarkupContent(1063, a.ho.쟴쟚());
        // Panel 3 spans 1064 to 1103 because its body holds a text line and a six-item list. That
        // is why its separator is 1104 and panel 4 opens at 1105.
        c.OpenComponent<MudExpansionPanel>(1064);
        c.AddComponentParameter(1065, a.ho.쟴잨(), Translate(a.ho.잕잙()));
        c.AddAttribute(1066, a.ho.쟄(), (RenderFragment)Panel3Body);
        c.CloseComponent();
        c.AddMarkupContent(1104, a.ho.쟴쟚());
        c.OpenComponent<MudExpansionPanel>(1105);
        c.AddComponentParameter(1106, a.ho.쟴잨(), Translate(a.ho.잕잡()));
        c.AddAttribute(1107, a.ho.쟄(), (RenderFragment)Panel4Body);
        c.CloseComponent();
        c.AddMarkupContent(1111, a.ho.쟴쟚());
        c.OpenComponent<MudExpansionPanel>(1112);
        c.AddComponentParameter(1113, a.ho.쟴잨(), Translate(a.ho.잕쟦()));
        c.AddAttribute(1114, a.ho.쟄(), (RenderFragment)Panel5Body);
        c.CloseComponent();
        c.AddMarkupContent(1118, a.ho.쟴쟚());
        c.OpenComponent<MudExpansionPanel>(1119);
        c.AddComponentParameter(1120, a.ho.쟴잨(), Translate(a.ho.잕쟮()));
        c.AddAttribute(1121, a.ho.쟄(), (RenderFragment)Panel6Body);
        c.CloseComponent();
        c.AddMarkupContent(1125, a.ho.쟴쟚());
        c.OpenComponent<MudExpansionPanel>(1126);
        c.AddComponentParameter(1127, a.ho.쟴잨(), Translate(a.ho.잕잣()));
        c.AddAttribute(1128, a.ho.쟄(), (RenderFragment)Panel7Body);
        c.CloseComponent();
        c.AddMarkupContent(1132, a.ho.쟴쟚());
        c.OpenComponent<MudExpansionPanel>(1133);
        c.AddComponentParameter(1134, a.ho.쟴잨(), Translate(a.ho.잕잘()));
        c.AddAttribute(1135, a.ho.쟄(), (RenderFragment)Panel8Body);
        c.CloseComponent();
        c.AddMarkupContent(1139, a.ho.쟴쟚());
        c.OpenComponent<MudExpansionPanel>(1140);
        c.AddComponentParameter(1141, a.ho.쟴잨(), Translate(a.ho.잕잢()));
        c.AddAttribute(1142, a.ho.쟄(), (RenderFragment)Panel9Body);
        c.CloseComponent();
        c.AddMarkupContent(1146, a.ho.쟴쟚());
        c.OpenComponent<MudExpansionPanel>(1147);
        c.AddComponentParameter(1148, a.ho.쟴잨(), Translate(a.ho.잕잾()));
        c.AddAttribute(1149, a.ho.쟄(), (RenderFragment)Panel10Body);
        c.CloseComponent();
        c.AddMarkupContent(1153, a.ho.쟴쟚());
        c.OpenComponent<MudExpansionPanel>(1154);
        c.AddComponentParameter(1155, a.ho.쟴잨(), Translate(a.ho.잕쟨()));
        c.AddAttribute(1156, a.ho.쟄(), (RenderFragment)Panel11Body);
        c.CloseComponent();
        c.AddMarkupContent(1160, a.ho.쟴쟚());
        c.OpenComponent<MudExpansionPanel>(1161);
        c.AddComponentParameter(1162, a.ho.쟴잨(), Translate(a.ho.잕잩()));
        c.AddAttribute(1163, a.ho.쟄(), (RenderFragment)Panel12Body);
        c.CloseComponent();
        c.AddMarkupContent(1167, a.ho.쟴쟚());
        c.OpenComponent<MudExpansionPanel>(1168);
        // The last panel has no separator after it, so the sequence runs straight on to 1174 back
        // in HelpContainerContent.
        c.AddComponentParameter(1169, a.ho.쟴잨(), Translate(a.ho.잕쟳()));
        c.AddAttribute(1170, a.ho.쟄(), (RenderFragment)Panel13Body);
        c.CloseComponent();
    }

    /// <summary>
    /// Panels 1, 2 and 4 to 13 share this shape: one MudText whose content is a single translated
    /// string. Only panel 3 differs.
    /// </summary>
    private void Panel1Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1053);
        c.AddAttribute(1054, a.ho.쟄(), (RenderFragment)Panel1Text);
        c.CloseComponent();
    }

    private void Panel1Text(RenderTreeBuilder c)
    {
        c.AddContent(1055, Translate(a.ho.잕잚()));
    }

    private void Panel2Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1060);
        c.AddAttribute(1061, a.ho.쟄(), (RenderFragment)Panel2Text);
        c.CloseComponent();
    }

    private void Panel2Text(RenderTreeBuilder c)
    {
        c.AddContent(1062, Translate(a.ho.잕쟠()));
    }

    private void Panel3Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1067);
        c.AddComponentParameter(1068, a.ho.쟉(), a.ho.잕쟖());
        c.AddAttribute(1069, a.ho.쟄(), (RenderFragment)Panel3Text);
        c.CloseComponent();
        // The markup string at 1071 separates the introductory text from the list.
        c.AddMarkupContent(1071, a.ho.쟴잙());
        c.OpenComponent<MudList<string>>(1072);
        // The list gets the same a.ho.쟃() parameter set to true that the alert uses.
        c.AddComponentParameter(1073, a.ho.쟃(), true);
        c.AddAttribute(1074, a.ho.쟄(), (RenderFragment)Panel3List);
        c.CloseComponent();
    }

    private void Panel3Text(RenderTreeBuilder c)
    {
        c.AddContent(1070, Translate(a.ho.잕잇()));
    }

    private void Panel3List(RenderTreeBuilder c)
    {
        // Each item is created with null, the shared argument a.ho.잕읿() and its own text fragment.
        // The six calls differ only in their sequence numbers and in which fragment they pass.
        TypeInference.CreateMudListItem<string>(c, 1075, null, 1076, a.ho.잕읿(), 1077, Panel3Item1Text);
        c.AddMarkupContent(1079, a.ho.쟴쟕());
        TypeInference.CreateMudListItem<string>(c, 1080, null, 1081, a.ho.잕읿(), 1082, Panel3Item2Text);
        c.AddMarkupContent(1084, a.ho.쟴쟕());
        TypeInference.CreateMudListItem<string>(c, 1085, null, 1086, a.ho.잕읿(), 1087, Panel3Item3Text);
        c.AddMarkupContent(1089, a.ho.쟴쟕());
        TypeInference.CreateMudListItem<string>(c, 1090, null, 1091, a.ho.잕읿(), 1092, Panel3Item4Text);
        c.AddMarkupContent(1094, a.ho.쟴쟕());
        TypeInference.CreateMudListItem<string>(c, 1095, null, 1096, a.ho.잕읿(), 1097, Panel3Item5Text);
        c.AddMarkupContent(1099, a.ho.쟴쟕());
        // The sixth item has no trailing separator, so the list ends directly at 1103.
        TypeInference.CreateMudListItem<string>(c, 1100, null, 1101, a.ho.잕읿(), 1102, Panel3Item6Text);
    }

    private void Panel3Item1Text(RenderTreeBuilder c)
    {
        // Each list item's text is translated separately, so a missing translation affects only
        // that item.
        c.AddContent(1078, Translate(a.ho.잕잗()));
    }

    private void Panel3Item2Text(RenderTreeBuilder c)
    {
        c.AddContent(1083, Translate(a.ho.잕쟝()));
    }

    private void Panel3Item3Text(RenderTreeBuilder c)
    {
        c.AddContent(1088, Translate(a.ho.잕쟧()));
    }

    private void Panel3Item4Text(RenderTreeBuilder c)
    {
        c.AddContent(1093, Translate(a.ho.잕쟌()));
    }

    private void Panel3Item5Text(RenderTreeBuilder c)
    {
        c.AddContent(1098, Translate(a.ho.잕잪()));
    }

    private void Panel3Item6Text(RenderTreeBuilder c)
    {
        c.AddContent(1103, Translate(a.ho.잕잏()));
    }

    /// <summary>
    /// Like Panel1Body, this wraps a single translated string in a MudText.
    /// </summary>
    private void Panel4Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1108);
        c.AddAttribute(1109, a.ho.쟄(), (RenderFragment)Panel4Text);
        c.CloseComponent();
    }

    private void Panel4Text(RenderTreeBuilder c)
    {
        c.AddContent(1110, Translate(a.ho.잕쟟()));
    }

    private void Panel5Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1115);
        c.AddAttribute(1116, a.ho.쟄(), (RenderFragment)Panel5Text);
        c.CloseComponent();
    }

    private void Panel5Text(RenderTreeBuilder c)
    {
        c.AddContent(1117, Translate(a.ho.잕잟()));
    }

    private void Panel6Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1122);
        c.AddAttribute(1123, a.ho.쟄(), (RenderFragment)Panel6Text);
        c.CloseComponent();
    }

    private void Panel6Text(RenderTreeBuilder c)
    {
        c.AddContent(1124, Translate(a.ho.잕잭()));
    }

    private void Panel7Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1129);
        c.AddAttribute(1130, a.ho.쟄(), (RenderFragment)Panel7Text);
        c.CloseComponent();
    }

    private void Panel7Text(RenderTreeBuilder c)
    {
        c.AddContent(1131, Translate(a.ho.잕쟪()));
    }

    private void Panel8Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1136);
        c.AddAttribute(1137, a.ho.쟄(), (RenderFragment)Panel8Text);
        c.CloseComponent();
    }

    private void Panel8Text(RenderTreeBuilder c)
    {
        c.AddContent(1138, Translate(a.ho.잕쟭()));
    }

    private void Panel9Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1143);
        c.AddAttribute(1144, a.ho.쟄(), (RenderFragment)Panel9Text);
        c.CloseComponent();
    }

    private void Panel9Text(RenderTreeBuilder c)
    {
        c.AddContent(1145, Translate(a.ho.잕잮()));
    }

    private void Panel10Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1150);
        c.AddAttribute(1151, a.ho.쟄(), (RenderFragment)Panel10Text);
        c.CloseComponent();
    }

    private void Panel10Text(RenderTreeBuilder c)
    {
        c.AddContent(1152, Translate(a.ho.잕쟩()));
    }

    private void Panel11Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1157);
        c.AddAttribute(1158, a.ho.쟄(), (RenderFragment)Panel11Text);
        c.CloseComponent();
    }

    private void Panel11Text(RenderTreeBuilder c)
    {
        c.AddContent(1159, Translate(a.ho.잕인()));
    }

    private void Panel12Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1164);
        c.AddAttribute(1165, a.ho.쟄(), (RenderFragment)Panel12Text);
        c.CloseComponent();
    }

    private void Panel12Text(RenderTreeBuilder c)
    {
        c.AddContent(1166, Translate(a.ho.잕잎()));
    }

    private void Panel13Body(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1171);
        c.AddAttribute(1172, a.ho.쟄(), (RenderFragment)Panel13Text);
        c.CloseComponent();
    }

    private void Panel13Text(RenderTreeBuilder c)
    {
        // Sequence 1173 is the highest number used inside HelpPanels. It sits just below 1174 in
        // HelpContainerContent.
        c.AddContent(1173, Translate(a.ho.잕잌()));
    }

    private void HelpAlertContent(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(1182);
        // Typo.body2 gives the alert a smaller text style than the h6 headings above.
        c.AddComponentParameter(1183, a.ho.쟴쟄(), Typo.body2);
        c.AddAttribute(1184, a.ho.쟄(), (RenderFragment)HelpAlertText);
        c.CloseComponent();
    }

    private void HelpAlertText(RenderTreeBuilder c)
    {
        c.OpenComponent<MudIcon>(1185);
        // Size.Small keeps the icon in proportion to the body2 text it precedes.
        c.AddComponentParameter(1186, a.ho.쟑(), a.ho.잕쟷());
        c.AddComponentParameter(1187, a.ho.쟴잱(), Size.Small);
        c.CloseComponent();
        c.AddMarkupContent(1188, a.ho.쟴잙());
        // The icon, the markup string at 1188 and the translated text render in this order within
        // the same MudText.
        c.AddContent(1189, Translate(a.ho.잕장()));
    }

    private void ActionButtonText(RenderTreeBuilder c)
    {
        // Shows the same key 잕쟆 as FirstActionButtonText, at its own sequence number 1199.
        c.AddContent(1199, Translate(a.ho.잕쟆()));
    }

    private void CloseHelp()
    {
        // Clears the flag unconditionally, so repeated clicks have no further effect.
        helpDrawerOpen = false;
    }

    private void CloseHelpButtonText(RenderTreeBuilder c)
    {
        // Shares the key 잕잺 with FirstCloseButtonText at sequence 1208.
        c.AddContent(1208, Translate(a.ho.잕잺()));
    }

    private void SetDialogVisible(bool c)
    {
        // Assigns dialogEditorOpen directly from the argument, so the caller decides whether the
        // dialog is shown or hidden.
        dialogEditorOpen = c;
    }
}
