/*
 * Builds part of a settings page's UI by hand on a RenderTreeBuilder: an installer section with a
 * consent intro, download and install buttons and a notice; a row of dialog actions; and a terms
 * drawer with eight expandable panels. Each method emits one layer of components and passes the
 * next layer down as a RenderFragment method group in ChildContent, so the markup's nesting is
 * spread over a chain of small methods. Apart from SetShowTerms, state is only read here:
 * downloading and installing switch button content and disable buttons, IsPersonalScope decides
 * whether Reset appears, and showTerms is written by the drawer's close button. Clicks go to
 * DownloadAsync, SaveAsync, DeleteAsync, ResetAsync and ClearAndNavigateAsync.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace zalvoTro.Report.Pages;

public partial class Report_Settings : ComponentBase
{
    /// <summary>
    /// Lays out three full-width MudItem cells (xs 12 of a 12-column grid): intro, buttons, notice.
    /// The sequence numbers in every builder call are what Blazor's diff uses to match frames
    /// between renders, so they must stay fixed literals. They run on across the child fragments:
    /// 647–649 here, 650–660 in RenderIntroItem, and 661 resumes here. This keeps each number
    /// unique when the whole layout is read as one.
    /// </summary>
    private void RenderInstallerSection(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(647);
        builder.AddComponentParameter(648, "xs", 12);
        builder.AddAttribute(649, "ChildContent", (RenderFragment)RenderIntroItem);
        builder.CloseComponent();
        // The "\n" markup frames reproduce the whitespace between sibling tags and carry no
        // content of their own.
        builder.AddMarkupContent(661, "\n");
        builder.OpenComponent<MudItem>(662);
        builder.AddComponentParameter(663, "xs", 12);
        builder.AddAttribute(664, "ChildContent", (RenderFragment)RenderActionStack);
        builder.CloseComponent();
        builder.AddMarkupContent(700, "\n");
        builder.OpenComponent<MudItem>(701);
        builder.AddComponentParameter(702, "xs", 12);
        // Only the notice cell gets the mt-4 top margin, which separates it from the button row.
        builder.AddComponentParameter(703, "Class", "mt-4");
        builder.AddAttribute(704, "ChildContent", (RenderFragment)RenderNoticeItem);
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits a subtitle1 heading with mb-2 spacing, then body2 text with the larger mb-4 gap before
    /// the buttons.
    /// </summary>
    private void RenderIntroItem(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(650);
        builder.AddComponentParameter(651, "Typo", Typo.subtitle1);
        builder.AddComponentParameter(652, "Class", "mb-2");
        builder.AddAttribute(653, "ChildContent", (RenderFragment)RenderIntroTitle);
        builder.CloseComponent();
        builder.AddMarkupContent(655, "\n");
        builder.OpenComponent<MudText>(656);
        builder.AddComponentParameter(657, "Typo", Typo.body2);
        builder.AddComponentParameter(658, "Class", "mb-4");
        builder.AddAttribute(659, "ChildContent", (RenderFragment)RenderIntroBody);
        builder.CloseComponent();
    }

    private void RenderIntroTitle(RenderTreeBuilder builder)
    {
        // Same text as RenderTermsTitle; each call goes through Localize on its own, so a change
        // to one is not picked up by the other.
        builder.AddContent(654, Localize("反 インターネット アクセス制限"));
    }

    private void RenderIntroBody(RenderTreeBuilder builder)
    {
        // This consent text is repeated verbatim in RenderTermsIntro and must be edited in both
        // places to stay consistent.
        builder.AddContent(660, Localize("あなたは、Memonaギアーズ（以下「サービス」といいます。）における『反 インターネット アクセス制限』をダウンロードしていただくために、以下のMemonaギアーズ（以下「本規約」といいます。）へ同意いただく必要がございます。"));
    }

    /// <summary>
    /// Row true lays the two buttons out horizontally instead of stacking them, with spacing 2
    /// between them.
    /// </summary>
    private void RenderActionStack(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(665);
        builder.AddComponentParameter(666, "Row", true);
        builder.AddComponentParameter(667, "Spacing", 2);
        builder.AddAttribute(668, "ChildContent", (RenderFragment)RenderActionButtons);
        builder.CloseComponent();
    }

    private void RenderActionButtons(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(669);
        builder.AddComponentParameter(670, "Variant", Variant.Filled);
        builder.AddComponentParameter(671, "Color", Color.Primary);
        builder.AddComponentParameter(672, "StartIcon", Icons.Material.Filled.Download);
        // Because the callback is created with this as receiver, ComponentBase handles the event
        // and re-renders after DownloadAsync completes, which is how a change to downloading
        // becomes visible.
        builder.AddComponentParameter(673, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadAsync));
        // While downloading is true the button is disabled, so a second click cannot start a
        // parallel download. The same flag selects the spinner in RenderDownloadButtonContent.
        builder.AddComponentParameter(674, "Disabled", downloading);
        builder.AddAttribute(675, "ChildContent", (RenderFragment)RenderDownloadButtonContent);
        builder.CloseComponent();
        builder.AddMarkupContent(684, "\n");
        builder.OpenComponent<MudButton>(685);
        builder.AddComponentParameter(686, "Variant", Variant.Filled);
        builder.AddComponentParameter(687, "Color", Color.Secondary);
        builder.AddComponentParameter(688, "StartIcon", Icons.Material.Filled.InstallDesktop);
        builder.AddComponentParameter(689, "HtmlTag", "label"); // opens the hidden InputFile whose OnChange is InstallAsync
        // The for value has to match the id of the file input, otherwise clicking this label opens
        // no file picker.
        builder.AddAttribute(689, "for", "settings-zip");
        // Disabled follows installing in the same way that the download button follows
        // downloading.
        builder.AddComponentParameter(690, "Disabled", installing);
        builder.AddAttribute(691, "ChildContent", (RenderFragment)RenderInstallButtonContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// While downloading, renders a small indeterminate spinner, then a span with an ms-2 left
    /// margin holding the in-progress text. Otherwise it renders only the plain label. The early
    /// return keeps the two branches exclusive: with downloading true, frames 676–682 are emitted;
    /// with it false, only frame 683 is.
    /// </summary>
    private void RenderDownloadButtonContent(RenderTreeBuilder builder)
    {
        if (downloading)
        {
            builder.OpenComponent<MudProgressCircular>(676);
            builder.AddComponentParameter(677, "Size", Size.Small);
            builder.AddComponentParameter(678, "Indeterminate", true);
            builder.CloseComponent();
            builder.AddMarkupContent(679, "\n");
            builder.OpenElement(680, "span");
            builder.AddAttribute(681, "class", "ms-2");
            builder.AddContent(682, Localize("ダウンロード中です"));
            builder.CloseElement();
            return;
        }
        builder.AddContent(683, Localize("ダウンロード"));
    }

    /// <summary>
    /// Mirrors RenderDownloadButtonContent but keys on installing, with its own sequence range
    /// 692–699 so the two buttons' frames never collide.
    /// </summary>
    private void RenderInstallButtonContent(RenderTreeBuilder builder)
    {
        if (installing)
        {
            builder.OpenComponent<MudProgressCircular>(692);
            builder.AddComponentParameter(693, "Size", Size.Small);
            builder.AddComponentParameter(694, "Indeterminate", true);
            builder.CloseComponent();
            builder.AddMarkupContent(695, "\n");
            builder.OpenElement(696, "span");
            builder.AddAttribute(697, "class", "ms-2");
            builder.AddContent(698, Localize("インストール中です"));
            builder.CloseElement();
            return;
        }
        builder.AddContent(699, Localize("インストール"));
    }

    /// <summary>
    /// Wraps the notice text in a dense, info-severity alert.
    /// </summary>
    private void RenderNoticeItem(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAlert>(705);
        builder.AddComponentParameter(706, "Severity", Severity.Info);
        builder.AddComponentParameter(707, "Dense", true);
        builder.AddAttribute(708, "ChildContent", (RenderFragment)RenderNoticeText);
        builder.CloseComponent();
    }

    private void RenderNoticeText(RenderTreeBuilder builder)
    {
        builder.AddContent(709, Localize("※サービスは、利用者の利便性向上のために、予告なく本規約の変更を行うことがあります。"));
    }

    /// <summary>
    /// Save and Delete are always rendered. Reset appears only when IsPersonalScope() returns true
    /// at render time. MudSpacer grows to fill the free space in the flex row, pushing Reset to the
    /// far end. Because that block is conditional, its distinct sequence numbers 730–737 let the
    /// diff insert or remove just those frames when the scope changes.
    /// </summary>
    private void RenderDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(715);
        builder.AddComponentParameter(716, "Variant", Variant.Filled);
        builder.AddComponentParameter(717, "Color", Color.Primary);
        builder.AddComponentParameter(718, "StartIcon", Icons.Material.Filled.Save);
        builder.AddComponentParameter(719, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        builder.AddAttribute(720, "ChildContent", (RenderFragment)RenderSaveLabel);
        builder.CloseComponent();
        builder.AddMarkupContent(722, "\n");
        builder.OpenComponent<MudButton>(723);
        builder.AddComponentParameter(724, "Variant", Variant.Filled);
        builder.AddComponentParameter(725, "Color", Color.Error);
        builder.AddComponentParameter(726, "StartIcon", Icons.Material.Filled.Delete);
        builder.AddComponentParameter(727, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteAsync));
        builder.AddAttribute(728, "ChildContent", (RenderFragment)RenderDeleteLabel);
        builder.CloseComponent();
        if (IsPersonalScope())
        {
            builder.OpenComponent<MudSpacer>(730);
            builder.CloseComponent();
            builder.OpenComponent<MudButton>(731);
            builder.AddComponentParameter(732, "Variant", Variant.Filled);
            builder.AddComponentParameter(733, "Color", Color.Warning);
            builder.AddComponentParameter(734, "StartIcon", Icons.Material.Filled.RestartAlt);
            builder.AddComponentParameter(735, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetAsync));
            builder.AddAttribute(736, "ChildContent", (RenderFragment)RenderResetLabel);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Each label method localizes one fixed string for its button; the sequence number sits in the
    /// gap its parent button left for it.
    /// </summary>
    private void RenderSaveLabel(RenderTreeBuilder builder)
    {
        builder.AddContent(721, Localize("保存"));
    }

    private void RenderDeleteLabel(RenderTreeBuilder builder)
    {
        builder.AddContent(729, Localize("削除"));
    }

    private void RenderResetLabel(RenderTreeBuilder builder)
    {
        builder.AddContent(737, Localize("リセット"));
    }

    /// <summary>
    /// Sets the flag only; the re-render that follows the close button's EventCallback applies the
    /// new showTerms value to the drawer.
    /// </summary>
    private void SetShowTerms(bool value)
    {
        showTerms = value;
    }

    /// <summary>
    /// Renders a header, then the terms body in a padded container. overflow-y auto makes long
    /// terms scroll inside the container instead of stretching the drawer.
    /// </summary>
    private void RenderTermsDrawer(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDrawerHeader>(746);
        builder.AddAttribute(747, "ChildContent", (RenderFragment)RenderDrawerHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(756, "\n");
        builder.OpenComponent<MudContainer>(757);
        builder.AddComponentParameter(758, "Class", "pa-4");
        builder.AddComponentParameter(759, "Style", "overflow-y: auto;");
        builder.AddAttribute(760, "ChildContent", (RenderFragment)RenderTermsContent);
        builder.CloseComponent();
    }

    private void RenderDrawerHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(748);
        builder.AddComponentParameter(749, "Typo", Typo.h6);
        builder.AddAttribute(750, "ChildContent", (RenderFragment)RenderDrawerTitle);
        builder.CloseComponent();
    }

    /// <summary>
    /// The icon carries an me-2 right margin, and the single-space markup frame also separates it
    /// from the localized title text.
    /// </summary>
    private void RenderDrawerTitle(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudIcon>(751);
        builder.AddComponentParameter(752, "Icon", Icons.Material.Filled.Description);
        builder.AddComponentParameter(753, "Class", "me-2");
        builder.CloseComponent();
        builder.AddMarkupContent(754, " ");
        builder.AddContent(755, Localize("利用規約"));
    }

    /// <summary>
    /// Renders in this order: title, intro, the eight expansion panels, a divider, an info alert,
    /// then two full-width buttons. Sequence numbers jump from 773 to 833 because 774–825 are taken
    /// by the panel fragments rendered inside MudExpansionPanels.
    /// </summary>
    private void RenderTermsContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(761);
        builder.AddComponentParameter(762, "Typo", Typo.h6);
        builder.AddComponentParameter(763, "Class", "mb-2");
        builder.AddAttribute(764, "ChildContent", (RenderFragment)RenderTermsTitle);
        builder.CloseComponent();
        builder.AddMarkupContent(766, "\n");
        builder.OpenComponent<MudText>(767);
        builder.AddComponentParameter(768, "Class", "mb-4");
        builder.AddAttribute(769, "ChildContent", (RenderFragment)RenderTermsIntro);
        builder.CloseComponent();
        builder.AddMarkupContent(771, "\n");
        builder.OpenComponent<MudExpansionPanels>(772);
        builder.AddAttribute(773, "ChildContent", (RenderFragment)RenderTermsPanels);
        builder.CloseComponent();
        builder.AddMarkupContent(833, "\n");
        builder.OpenComponent<MudDivider>(834);
        builder.AddComponentParameter(835, "Class", "my-2");
        builder.CloseComponent();
        builder.AddMarkupContent(836, "\n");
        builder.OpenComponent<MudAlert>(837);
        builder.AddComponentParameter(838, "Severity", Severity.Info);
        builder.AddComponentParameter(839, "Dense", true);
        builder.AddAttribute(840, "ChildContent", (RenderFragment)RenderTermsNotice);
        builder.CloseComponent();
        builder.AddMarkupContent(849, "\n");
        builder.OpenComponent<MudButton>(850);
        builder.AddComponentParameter(851, "StartIcon", Icons.Material.Filled.CloudDownload);
        builder.AddComponentParameter(852, "Color", Color.Error);
        builder.AddComponentParameter(853, "Variant", Variant.Outlined);
        builder.AddComponentParameter(854, "FullWidth", true);
        builder.AddComponentParameter(855, "Class", "mt-2");
        // The outlined, error-coloured button sends clicks to ClearAndNavigateAsync.
        builder.AddComponentParameter(856, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAndNavigateAsync));
        builder.AddAttribute(857, "ChildContent", (RenderFragment)RenderClearLabel);
        builder.CloseComponent();
        builder.AddMarkupContent(859, "\n");
        builder.OpenComponent<MudButton>(860);
        // The lambda passes false to SetShowTerms. A new delegate is created on every render, and
        // the component re-renders after it runs, which closes the drawer.
        builder.AddComponentParameter(861, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetShowTerms(false)));
        builder.AddComponentParameter(862, "Color", Color.Primary);
        builder.AddComponentParameter(863, "Variant", Variant.Filled);
        builder.AddComponentParameter(864, "FullWidth", true);
        builder.AddComponentParameter(865, "Class", "mt-2");
        builder.AddAttribute(866, "ChildContent", (RenderFragment)RenderCloseLabel);
        builder.CloseComponent();
    }

    private void RenderTermsTitle(RenderTreeBuilder builder)
    {
        builder.AddContent(765, Localize("反 インターネット アクセス制限"));
    }

    private void RenderTermsIntro(RenderTreeBuilder builder)
    {
        builder.AddContent(770, Localize("あなたは、Memonaギアーズ（以下「サービス」といいます。）における『反 インターネット アクセス制限』をダウンロードしていただくために、以下のMemonaギアーズ（以下「本規約」といいます。）へ同意いただく必要がございます。"));
    }

    /// <summary>
    /// Emits eight panels whose headings are localized at render time. Panels one to five take
    /// their body from the RenderTermsPanelN wrappers. Panels six to eight pass FirstTextFragment,
    /// SecondTextFragment and ThirdTextFragment directly as ChildContent.
    /// </summary>
    private void RenderTermsPanels(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudExpansionPanel>(774);
        builder.AddComponentParameter(775, "Text", Localize("1. 規約への同意"));
        builder.AddAttribute(776, "ChildContent", (RenderFragment)RenderTermsPanel1);
        builder.CloseComponent();
        builder.AddMarkupContent(780, "\n");
        builder.OpenComponent<MudExpansionPanel>(781);
        builder.AddComponentParameter(782, "Text", Localize("2. 規約への同意"));
        builder.AddAttribute(783, "ChildContent", (RenderFragment)RenderTermsPanel2);
        builder.CloseComponent();
        builder.AddMarkupContent(787, "\n");
        builder.OpenComponent<MudExpansionPanel>(788);
        builder.AddComponentParameter(789, "Text", Localize("3. 規約への同意"));
        builder.AddAttribute(790, "ChildContent", (RenderFragment)RenderTermsPanel3);
        builder.CloseComponent();
        builder.AddMarkupContent(794, "\n");
        builder.OpenComponent<MudExpansionPanel>(795);
        builder.AddComponentParameter(796, "Text", Localize("4. 規約への同意"));
        builder.AddAttribute(797, "ChildContent", (RenderFragment)RenderTermsPanel4);
        builder.CloseComponent();
        builder.AddMarkupContent(801, "\n");
        builder.OpenComponent<MudExpansionPanel>(802);
        builder.AddComponentParameter(803, "Text", Localize("5. 規約への同意"));
        builder.AddAttribute(804, "ChildContent", (RenderFragment)RenderTermsPanel5);
        builder.CloseComponent();
        builder.AddMarkupContent(808, "\n");
        builder.OpenComponent<MudExpansionPanel>(809);
        builder.AddComponentParameter(810, "Text", Localize("6. 規約への同意"));
        builder.AddAttribute(811, "ChildContent", (RenderFragment)FirstTextFragment);
        builder.CloseComponent();
        builder.AddMarkupContent(815, "\n");
        builder.OpenComponent<MudExpansionPanel>(816);
        builder.AddComponentParameter(817, "Text", Localize("7. 規約への同意"));
        builder.AddAttribute(818, "ChildContent", (RenderFragment)SecondTextFragment);
        builder.CloseComponent();
        builder.AddMarkupContent(822, "\n");
        builder.OpenComponent<MudExpansionPanel>(823);
        builder.AddComponentParameter(824, "Text", Localize("8. 規約への同意"));
        builder.AddAttribute(825, "ChildContent", (RenderFragment)ThirdTextFragment);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each RenderTermsPanelN wraps a MudText around a matching Text method. That method hands
    /// Localize a key-style string such as HELP_SETTINGS_PANEL1 rather than literal display text.
    /// </summary>
    private void RenderTermsPanel1(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(777);
        builder.AddAttribute(778, "ChildContent", (RenderFragment)RenderTermsPanel1Text);
        builder.CloseComponent();
    }

    private void RenderTermsPanel1Text(RenderTreeBuilder builder)
    {
        builder.AddContent(779, Localize("HELP_SETTINGS_PANEL1"));
    }

    /// <summary>
    /// Same wrapper pattern as panel one, with its own sequence range 784–786.
    /// </summary>
    private void RenderTermsPanel2(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(784);
        builder.AddAttribute(785, "ChildContent", (RenderFragment)RenderTermsPanel2Text);
        builder.CloseComponent();
    }

    private void RenderTermsPanel2Text(RenderTreeBuilder builder)
    {
        builder.AddContent(786, Localize("HELP_SETTINGS_PANEL2"));
    }

    /// <summary>
    /// Same wrapper pattern, using sequence numbers 791–793.
    /// </summary>
    private void RenderTermsPanel3(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(791);
        builder.AddAttribute(792, "ChildContent", (RenderFragment)RenderTermsPanel3Text);
        builder.CloseComponent();
    }

    private void RenderTermsPanel3Text(RenderTreeBuilder builder)
    {
        builder.AddContent(793, Localize("HELP_SETTINGS_PANEL3"));
    }

    /// <summary>
    /// Same wrapper pattern, using sequence numbers 798–800.
    /// </summary>
    private void RenderTermsPanel4(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(798);
        builder.AddAttribute(799, "ChildContent", (RenderFragment)RenderTermsPanel4Text);
        builder.CloseComponent();
    }

    private void RenderTermsPanel4Text(RenderTreeBuilder builder)
    {
        builder.AddContent(800, Localize("HELP_SETTINGS_PANEL4"));
    }

    /// <summary>
    /// Same pattern as panels one to four: wraps RenderTermsPanel5Text in a MudText, using sequence
    /// numbers 805–806.
    /// </summary>
    private void RenderTermsPanel5(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(805);
        builder.AddAttribute(806, "ChildContent", (RenderFragment)RenderTermsPanel5Text);
        builder.CloseComponent();
    }
}
