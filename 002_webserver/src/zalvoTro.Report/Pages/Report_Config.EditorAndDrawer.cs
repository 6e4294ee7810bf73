/*
 * Builds, without Razor markup, the render-tree pieces of the report configuration page: a mapping
 * text editor, a panel listing downloadable template files, a loading indicator, and a side drawer
 * that shows report cells as colored chips with help panels and action buttons. Each render method
 * writes components into a RenderTreeBuilder and nests child content by passing another method as
 * a RenderFragment, so the tree is built top-down through chains such as RenderDrawerContent,
 * RenderDrawerBody, RenderCellChips and RenderCellChip. Data comes from shared fields of the
 * partial class: _reportDefinitions, formatOptions, rawFormats, currentSettings and statusText.
 * User actions return through event callbacks that update the mapping text or flip the
 * openUploadDialog and cellsDrawerOpen flags.
 */
#pragma warning disable CS8618, CS0219, CS0169, CS0162, CS8602, CS8600, CS1998, CS1030
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using zalvoTro.Report.Helpers;
using static AlriTec.ReportGenerator;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using PluginSettings;
using zalvoTro.Report.Models;
using zalvoTro.Report.Services;
namespace zalvoTro.Report.Pages;

public partial class Report_Config
{
    /// <summary>
    /// Each of the four mapping column headers writes one localized string. The fixed sequence
    /// number lets Blazor's diff match this frame across renders, so it must stay a constant
    /// literal and not be computed.
    /// </summary>
    private void RenderMappingColumn1Header(RenderTreeBuilder builder)
    {
        builder.AddContent(622, Localize(LanguageKeys.cp_mapping_col_1));
    }

    private void RenderMappingColumn2Header(RenderTreeBuilder builder)
    {
        builder.AddContent(626, Localize(LanguageKeys.cp_mapping_col_2));
    }

    private void RenderMappingColumn3Header(RenderTreeBuilder builder)
    {
        builder.AddContent(630, Localize(LanguageKeys.cp_mapping_col_3));
    }

    private void RenderMappingColumn4Header(RenderTreeBuilder builder)
    {
        builder.AddContent(634, Localize(LanguageKeys.cp_mapping_col_4));
    }

    /// <summary>
    /// Renders nothing when _reportDefinitions or its reportDefinition list is null. Otherwise it
    /// makes one chip for each cell whose KD3 is neither null nor empty, in list order.
    /// </summary>
    private void RenderCellChips(RenderTreeBuilder builder)
    {
        if (_reportDefinitions?.reportDefinition != null)
        {
            // Cells with an empty KD3 are skipped, so the drawer shows only cells that have a KD3
            // code and therefore a color from Kd3ColorHelper.
            foreach (var cell in _reportDefinitions.reportDefinition.Where(x => !string.IsNullOrEmpty(x.KD3)))
            {
                string cellText = cell.CELL.ToString();
                // For example, CELL 12 with Description "Total" gives the value "12" and the label
                // "12 - Total". A null Description concatenates as empty, giving "12 - ".
                string cellLabel = cellText + " - " + cell.Description;
                string cellColor = Kd3ColorHelper.GetKd3Color(cell.KD3);
                // Every loop pass reuses the same sequence numbers and sets no key. Blazor
                // therefore matches chips by position, and a reordered list updates chips in place
                // instead of moving them.
                builder.OpenComponent<MudChip<string>>(646);
                builder.AddComponentParameter(647, nameof(MudChip<string>.Value), cellText);
                // The lambda captures cellLabel and cellColor, which are declared inside the loop
                // body. Each chip keeps its own text and color when its fragment runs later during
                // rendering.
                builder.AddComponentParameter(648, nameof(MudChip<string>.ChildContent), (RenderFragment)(chip => RenderCellChip(chip, cellLabel, cellColor)));
                builder.CloseComponent();
            }
        }
    }

    /// <summary>
    /// Adds one select item for each entry of formatOptions. The entry's Key becomes the selected
    /// value and the whole entry goes to RenderFormatOptionText for display. An empty collection
    /// yields a select with no items.
    /// </summary>
    private void RenderFormatOptions(RenderTreeBuilder builder)
    {
        foreach (var option in formatOptions)
        {
            builder.OpenComponent<MudSelectItem<string>>(673);
            builder.AddComponentParameter(674, nameof(MudSelectItem<string>.Value), option.Key);
            builder.AddComponentParameter(675, nameof(MudSelectItem<string>.Class), "format-option");
            builder.AddComponentParameter(676, nameof(MudSelectItem<string>.ChildContent), (RenderFragment)(item => RenderFormatOptionText(item, option)));
            builder.CloseComponent();
        }
    }

    private void SetSelectedXml(string value)
    {
        // Only stores the value. Null or empty input is assigned as-is, without checking.
        selectedCell = value;
    }

    private void RenderSelectFileText(RenderTreeBuilder builder)
    {
        builder.AddContent(753, Localize(LanguageKeys.Select_a_File));
    }

    private void RenderConfigInstructionsText(RenderTreeBuilder builder)
    {
        builder.AddContent(761, Localize(LanguageKeys.Config_Instructions));
    }

    private void RenderNoSpreadsheetsText(RenderTreeBuilder builder)
    {
        builder.AddContent(769, Localize(LanguageKeys.No_Spreadsheets_Loaded));
    }

    /// <summary>
    /// Draws a title row, then an outlined five-line text field whose content comes from
    /// GetMappingText on every render. The field keeps no value of its own, so what it shows after
    /// an edit is whatever GetMappingText returns once UpdateMappingText has run.
    /// </summary>
    private void RenderMappingEditor(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(775);
        builder.AddComponentParameter(776, nameof(MudText.Typo), Typo.subtitle1);
        builder.AddComponentParameter(777, nameof(MudText.Style), "display: flex; align-items: center;");
        builder.AddComponentParameter(778, nameof(MudText.Class), "mb-2");
        builder.AddAttribute(779, nameof(MudText.ChildContent), (RenderFragment)RenderMappingEditorTitle);
        builder.CloseComponent();
        // These newline and space markup frames reproduce the whitespace between elements. They
        // affect inline spacing in the output, not behavior.
        builder.AddMarkupContent(786, "\n");
        builder.OpenComponent<MudTextField<string>>(787);
        builder.AddComponentParameter(788, nameof(MudTextField<string>.Label), Localize(LanguageKeys.cp_mapping_label));
        builder.AddComponentParameter(789, nameof(MudTextField<string>.Variant), Variant.Outlined);
        builder.AddComponentParameter(790, nameof(MudTextField<string>.Lines), 5);
        builder.AddComponentParameter(791, nameof(MudTextField<string>.Placeholder), Localize(LanguageKeys.cp_mapping_placeholder));
        // With Immediate set, ValueChanged fires on each keystroke instead of when focus leaves.
        // Every keystroke therefore runs UpdateMappingText.
        builder.AddComponentParameter(792, nameof(MudTextField<string>.Immediate), true);
        builder.AddComponentParameter(793, nameof(MudTextField<string>.Value), GetMappingText());
        // The callback is created with this component as receiver, so Blazor re-renders the
        // component after the handler returns and the field picks up the updated mapping text.
        builder.AddComponentParameter(794, nameof(MudTextField<string>.ValueChanged), EventCallback.Factory.Create<string>(this, OnMappingTextChanged));
        builder.CloseComponent();
    }

    private void RenderMappingEditorTitle(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudIcon>(780);
        builder.AddComponentParameter(781, nameof(MudIcon.Icon), Icons.Material.Filled.Description);
        builder.AddComponentParameter(782, nameof(MudIcon.Size), Size.Small);
        builder.AddComponentParameter(783, nameof(MudIcon.Class), "mr-1 mb-n1");
        builder.CloseComponent();
        builder.AddMarkupContent(784, " ");
        builder.AddContent(785, Localize(LanguageKeys.cp_mapping_title));
    }

    private void OnMappingTextChanged(string value)
    {
        // Passes the raw editor text through unchanged. Any parsing or validation of the mapping
        // happens in UpdateMappingText.
        UpdateMappingText(value);
    }

    private void RenderTemplatesPanel(RenderTreeBuilder builder)
    {
        // Wraps the template list in a paper with top margin. All of the panel's content is
        // delegated to RenderTemplatesPanelContent.
        builder.OpenComponent<MudPaper>(799);
        builder.AddComponentParameter(800, nameof(MudPaper.Class), "mt-5");
        builder.AddAttribute(801, nameof(MudPaper.ChildContent), (RenderFragment)RenderTemplatesPanelContent);
        builder.CloseComponent();
    }

    private void RenderTemplatesPanelContent(RenderTreeBuilder builder)
    {
        // The flex row places the title on the left and the close button on the right. The table
        // and the count line follow below it.
        builder.OpenElement(802, "div");
        builder.AddAttribute(803, "class", "d-flex align-center justify-space-between");
        builder.OpenComponent<MudText>(804);
        builder.AddComponentParameter(805, nameof(MudText.Typo), Typo.h6);
        builder.AddAttribute(806, nameof(MudText.ChildContent), (RenderFragment)RenderTemplatesTitle);
        builder.CloseComponent();
        builder.AddMarkupContent(808, "\n");
        builder.OpenComponent<MudIconButton>(809);
        builder.AddComponentParameter(810, nameof(MudIconButton.Icon), Icons.Material.Filled.Close);
        builder.AddComponentParameter(811, nameof(MudIconButton.Size), Size.Small);
        // The close button calls CloseUploadDialog, which only clears openUploadDialog. The
        // receiver-bound callback then re-renders the component so the flag change takes effect.
        builder.AddComponentParameter(812, nameof(MudIconButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, CloseUploadDialog));
        builder.AddComponentParameter(813, "Title", Localize(LanguageKeys.cp_close));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(814, "\n");
        builder.OpenComponent<MudTable<ReportRawFormat>>(815);
        // Binds the table to rawFormats as-is. The count line further down reads the same
        // collection, so both reflect one list.
        builder.AddComponentParameter(816, nameof(MudTable<ReportRawFormat>.Items), rawFormats);
        // The grid look comes from currentSettings.Config. currentSettings and its Config must be
        // non-null before this panel renders, or the property reads throw.
        builder.AddComponentParameter(817, nameof(MudTable<ReportRawFormat>.Hover), currentSettings.Config.GridHover);
        builder.AddComponentParameter(818, nameof(MudTable<ReportRawFormat>.Dense), currentSettings.Config.GridDense);
        builder.AddComponentParameter(819, nameof(MudTable<ReportRawFormat>.Bordered), currentSettings.Config.GridBordered);
        builder.AddComponentParameter(820, nameof(MudTable<ReportRawFormat>.Striped), currentSettings.Config.GridStriped);
        // The fixed header with a 200px height keeps the column titles visible while the rows
        // scroll inside the table.
        builder.AddComponentParameter(821, nameof(MudTable<ReportRawFormat>.FixedHeader), true);
        builder.AddComponentParameter(822, nameof(MudTable<ReportRawFormat>.Height), "200px");
        builder.AddComponentParameter(823, nameof(MudTable<ReportRawFormat>.HeaderContent), (RenderFragment)RenderTemplatesTableHeader);
        // RenderRawFormatRow runs once per item to produce a row. The sequence numbers jump from
        // 823 to 847 because 824–846 are used by the header cells built in
        // RenderTemplatesTableHeader.
        builder.AddComponentParameter(847, nameof(MudTable<ReportRawFormat>.RowTemplate), (RenderFragment<ReportRawFormat>)RenderRawFormatRow);
        builder.CloseComponent();
        builder.AddMarkupContent(871, "\n");
        builder.OpenComponent<MudText>(872);
        builder.AddComponentParameter(873, nameof(MudText.Typo), Typo.button);
        builder.AddComponentParameter(874, nameof(MudText.Class), "mt-1 text-muted");
        builder.AddAttribute(875, nameof(MudText.ChildContent), (RenderFragment)RenderTemplatesCount);
        builder.CloseComponent();
    }

    private void RenderTemplatesTitle(RenderTreeBuilder builder)
    {
        builder.AddContent(807, Localize(LanguageKeys.Download_Template_Files));
    }

    /// <summary>
    /// Only resets the flag. It does not touch rawFormats or any other panel state.
    /// </summary>
    private void CloseUploadDialog()
    {
        openUploadDialog = false;
    }

    /// <summary>
    /// Emits six header cells in the order: order, name, extension, source file and two extra
    /// columns. This order must stay aligned with the cells RenderRawFormatRow writes for each row.
    /// </summary>
    private void RenderTemplatesTableHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(824);
        builder.AddAttribute(825, nameof(MudTh.ChildContent), (RenderFragment)RenderOrderHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(827, " ");
        builder.OpenComponent<MudTh>(828);
        builder.AddAttribute(829, nameof(MudTh.ChildContent), (RenderFragment)RenderNameHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(831, " ");
        builder.OpenComponent<MudTh>(832);
        builder.AddAttribute(833, nameof(MudTh.ChildContent), (RenderFragment)RenderExtensionHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(835, " ");
        builder.OpenComponent<MudTh>(836);
        builder.AddAttribute(837, nameof(MudTh.ChildContent), (RenderFragment)RenderSourceFileHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(839, " ");
        builder.OpenComponent<MudTh>(840);
        builder.AddAttribute(841, nameof(MudTh.ChildContent), (RenderFragment)RenderFifthHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(843, " ");
        builder.OpenComponent<MudTh>(844);
        builder.AddAttribute(845, nameof(MudTh.ChildContent), (RenderFragment)RenderSixthHeader);
        builder.CloseComponent();
    }

    private void RenderOrderHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(826, Localize(LanguageKeys.cp_table_col_order));
    }

    private void RenderNameHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(830, Localize(LanguageKeys.cp_table_col_name));
    }

    private void RenderExtensionHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(834, Localize(LanguageKeys.cp_table_col_extension));
    }

    private void RenderSourceFileHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(838, Localize(LanguageKeys.cp_table_col_source_file));
    }

    private void RenderFifthHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(842, Localize(LanguageKeys.cp_table_col_extra_1));
    }

    private void RenderSixthHeader(RenderTreeBuilder builder)
    {
        builder.AddContent(846, Localize(LanguageKeys.cp_table_col_extra_2));
    }

    private void RenderTemplatesCount(RenderTreeBuilder builder)
    {
        // Fills the localized text by replacing the literal "{0}" with rawFormats.Count. For
        // example, "{0} templates found" with three items becomes "3 templates found". Using
        // Replace instead of string.Format means stray braces cannot throw, and a text without
        // "{0}" appears unchanged.
        builder.AddContent(876, Localize(LanguageKeys.cp_templates_found_format).Replace("{0}", rawFormats.Count.ToString()));
    }

    /// <summary>
    /// Shows a padded paper holding a small indeterminate spinner above the current statusText. The
    /// spinner is indeterminate, so it shows activity but no progress amount.
    /// </summary>
    private void RenderLoadingPaper(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(884);
        builder.AddComponentParameter(885, nameof(MudPaper.Class), "pa-6");
        builder.AddAttribute(886, nameof(MudPaper.ChildContent), (RenderFragment)RenderLoadingContent);
        builder.CloseComponent();
    }

    private void RenderLoadingContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudProgressCircular>(887);
        builder.AddComponentParameter(888, nameof(MudProgressCircular.Color), Color.Primary);
        builder.AddComponentParameter(889, nameof(MudProgressCircular.Indeterminate), true);
        builder.AddComponentParameter(890, nameof(MudProgressCircular.Size), Size.Small);
        builder.AddComponentParameter(891, nameof(MudProgressCircular.StrokeWidth), 4);
        builder.AddComponentParameter(892, nameof(MudProgressCircular.Class), "mb-4");
        builder.CloseComponent();
        builder.AddMarkupContent(893, "\n");
        builder.OpenComponent<MudText>(894);
        builder.AddComponentParameter(895, nameof(MudText.Typo), Typo.subtitle2);
        builder.AddComponentParameter(896, nameof(MudText.Class), "mt-2");
        builder.AddAttribute(897, nameof(MudText.ChildContent), (RenderFragment)RenderLoadingMessage);
        builder.CloseComponent();
    }

    private void RenderLoadingMessage(RenderTreeBuilder builder)
    {
        // Reads statusText at render time. A new status appears only after the component
        // re-renders.
        builder.AddContent(898, statusText);
    }

    private void SetDrawerOpen(bool value)
    {
        // Only assigns cellsDrawerOpen. The drawer's visibility follows the flag on the next
        // render.
        cellsDrawerOpen = value;
    }

    private void RenderDrawerContent(RenderTreeBuilder builder)
    {
        // The drawer has a header carrying an icon and the localized page title, followed by a
        // full-height container that holds the body.
        builder.OpenComponent<MudDrawerHeader>(922);
        builder.AddAttribute(923, nameof(MudDrawerHeader.ChildContent), (RenderFragment)RenderDrawerHeader);
        builder.CloseComponent();
        builder.AddMarkupContent(932, "\n");
        builder.OpenComponent<MudContainer>(933);
        builder.AddComponentParameter(934, nameof(MudContainer.Class), "mt-5");
        builder.AddComponentParameter(935, nameof(MudContainer.Style), "height: 100%;");
        builder.AddAttribute(936, nameof(MudContainer.ChildContent), (RenderFragment)RenderDrawerBody);
        builder.CloseComponent();
    }

    private void RenderDrawerHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(924);
        builder.AddComponentParameter(925, nameof(MudText.Typo), Typo.h6);
        builder.AddAttribute(926, nameof(MudText.ChildContent), (RenderFragment)RenderDrawerTitle);
        builder.CloseComponent();
    }

    private void RenderDrawerTitle(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudIcon>(927);
        builder.AddComponentParameter(928, nameof(MudIcon.Icon), Icons.Material.Filled.AccountBalance);
        builder.AddComponentParameter(929, nameof(MudIcon.Class), "mr3 mb-n1");
        builder.CloseComponent();
        builder.AddMarkupContent(930, " ");
        builder.AddContent(931, Localize(LanguageKeys.cp_title));
    }

    private void RenderDrawerBody(RenderTreeBuilder builder)
    {
        // The body runs top to bottom: heading, KD3 color legend text, cell chips, help panels,
        // divider, info alert, clear button and close button. Moving these blocks changes the
        // visual order and should keep the ascending sequence numbers in step.
        builder.OpenComponent<MudText>(937);
        builder.AddComponentParameter(938, nameof(MudText.Typo), Typo.h6);
        builder.AddComponentParameter(939, nameof(MudText.Class), "mb-2");
        builder.AddAttribute(940, nameof(MudText.ChildContent), (RenderFragment)RenderAvailableCellsText);
        builder.CloseComponent();
        builder.AddMarkupContent(942, "\n");
        builder.OpenComponent<MudText>(943);
        builder.AddComponentParameter(944, nameof(MudText.Class), "mb-4");
        builder.AddAttribute(945, nameof(MudText.ChildContent), (RenderFragment)RenderColorsCodeText);
        builder.CloseComponent();
        // The chips are inserted inline as a fragment, so they sit directly in the container with
        // no wrapping chip set.
        builder.AddContent(946, (RenderFragment)RenderCellChips);
        builder.AddMarkupContent(947, "\n");
        builder.OpenComponent<MudExpansionPanels>(948);
        builder.AddAttribute(949, nameof(MudExpansionPanels.ChildContent), (RenderFragment)RenderHelpPanels);
        builder.CloseComponent();
        builder.AddMarkupContent(978, "\n");
        builder.OpenComponent<MudDivider>(979);
        builder.AddComponentParameter(980, nameof(MudDivider.Class), "my-4");
        builder.CloseComponent();
        builder.AddMarkupContent(981, "\n");
        builder.OpenComponent<MudAlert>(982);
        builder.AddComponentParameter(983, nameof(MudAlert.Severity), Severity.Info);
        builder.AddComponentParameter(984, nameof(MudAlert.Dense), true);
        builder.AddAttribute(985, nameof(MudAlert.ChildContent), (RenderFragment)RenderHelpAlert);
        builder.CloseComponent();
        builder.AddMarkupContent(994, "\n");
        builder.OpenComponent<MudButton>(995);
        builder.AddComponentParameter(996, nameof(MudButton.StartIcon), Icons.Material.Filled.Delete);
        builder.AddComponentParameter(997, nameof(MudButton.Color), Color.Error);
        builder.AddComponentParameter(998, nameof(MudButton.Variant), Variant.Outlined);
        builder.AddComponentParameter(999, nameof(MudButton.FullWidth), true);
        builder.AddComponentParameter(1000, nameof(MudButton.Class), "mt-2");
        // The full-width, error-colored button runs ClearMappingAsync on click. Its icon and label
        // come from RenderClearButtonContent.
        builder.AddComponentParameter(1001, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, ClearMappingAsync));
        builder.AddAttribute(1002, nameof(MudButton.ChildContent), (RenderFragment)RenderClearButtonContent);
        builder.CloseComponent();
        builder.AddMarkupContent(1004, "\n");
        builder.OpenComponent<MudButton>(1005);
        // This primary button calls CloseDrawer. Its text is supplied by FirstCloseButtonText.
        builder.AddComponentParameter(1006, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, CloseDrawer));
        builder.AddComponentParameter(1007, nameof(MudButton.Color), Color.Primary);
        builder.AddComponentParameter(1008, nameof(MudButton.Variant), Variant.Filled);
        builder.AddComponentParameter(1009, nameof(MudButton.FullWidth), true);
        builder.AddComponentParameter(1010, nameof(MudButton.Class), "mt-2");
        builder.AddAttribute(1011, nameof(MudButton.ChildContent), (RenderFragment)FirstCloseButtonText);
        builder.CloseComponent();
    }

    private void RenderAvailableCellsText(RenderTreeBuilder builder)
    {
        builder.AddContent(941, Localize(LanguageKeys.Available_Cells));
    }

    private void RenderColorsCodeText(RenderTreeBuilder builder)
    {
        // Writes the localized heading that explains the KD3 color coding of the chips rendered
        // just after it.
        builder.AddContent(946, Localize(LanguageKeys.Colors_Code_KD3_Cells));
    }

    private void RenderHelpPanels(RenderTreeBuilder builder)
    {
        // Builds four expansion panels. Each title comes from the matching cp_help_N_title key and
        // each body from its RenderHelpPanelN method, so adding a panel means adding a key pair
        // and a pair of methods.
        builder.OpenComponent<MudExpansionPanel>(950);
        builder.AddComponentParameter(951, nameof(MudExpansionPanel.Text), Localize(LanguageKeys.cp_help_1_title));
        builder.AddAttribute(952, nameof(MudExpansionPanel.ChildContent), (RenderFragment)RenderHelpPanel1);
        builder.CloseComponent();
        builder.AddMarkupContent(956, "\n");
        builder.OpenComponent<MudExpansionPanel>(957);
        builder.AddComponentParameter(958, nameof(MudExpansionPanel.Text), Localize(LanguageKeys.cp_help_2_title));
        builder.AddAttribute(959, nameof(MudExpansionPanel.ChildContent), (RenderFragment)RenderHelpPanel2);
        builder.CloseComponent();
        builder.AddMarkupContent(964, "\n");
        builder.OpenComponent<MudExpansionPanel>(965);
        builder.AddComponentParameter(966, nameof(MudExpansionPanel.Text), Localize(LanguageKeys.cp_help_3_title));
        builder.AddAttribute(967, nameof(MudExpansionPanel.ChildContent), (RenderFragment)RenderHelpPanel3);
        builder.CloseComponent();
        builder.AddMarkupContent(971, "\n");
        builder.OpenComponent<MudExpansionPanel>(972);
        builder.AddComponentParameter(973, nameof(MudExpansionPanel.Text), Localize(LanguageKeys.cp_help_4_title));
        builder.AddAttribute(974, nameof(MudExpansionPanel.ChildContent), (RenderFragment)RenderHelpPanel4);
        builder.CloseComponent();
    }

    private void RenderHelpPanel1(RenderTreeBuilder builder)
    {
        // Each help panel body is a MudText holding one localized paragraph.
        builder.OpenComponent<MudText>(953);
        builder.AddAttribute(954, nameof(MudText.ChildContent), (RenderFragment)RenderHelpPanel1Text);
        builder.CloseComponent();
    }

    private void RenderHelpPanel1Text(RenderTreeBuilder builder)
    {
        builder.AddContent(955, Localize(LanguageKeys.cp_help_1_text));
    }

    private void RenderHelpPanel2(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(960);
        // Panel 2 alone adds a bottom margin to its text. The other panels use the default
        // spacing.
        builder.AddComponentParameter(961, nameof(MudText.Class), "mb-2");
        builder.AddAttribute(962, nameof(MudText.ChildContent), (RenderFragment)RenderHelpPanel2Text);
        builder.CloseComponent();
    }

    private void RenderHelpPanel2Text(RenderTreeBuilder builder)
    {
        builder.AddContent(963, Localize(LanguageKeys.cp_help_2_text));
    }

    private void RenderHelpPanel3(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(968);
        builder.AddAttribute(969, nameof(MudText.ChildContent), (RenderFragment)RenderHelpPanel3Text);
        builder.CloseComponent();
    }

    private void RenderHelpPanel3Text(RenderTreeBuilder builder)
    {
        builder.AddContent(970, Localize(LanguageKeys.cp_help_3_text));
    }

    private void RenderHelpPanel4(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(975);
        builder.AddAttribute(976, nameof(MudText.ChildContent), (RenderFragment)RenderHelpPanel4Text);
        builder.CloseComponent();
    }

    private void RenderHelpPanel4Text(RenderTreeBuilder builder)
    {
        builder.AddContent(977, Localize(LanguageKeys.cp_help_4_text));
    }

    private void RenderHelpAlert(RenderTreeBuilder builder)
    {
        // The alert's content uses body2 typography, with an info icon ahead of the localized
        // hint.
        builder.OpenComponent<MudText>(986);
        builder.AddComponentParameter(987, nameof(MudText.Typo), Typo.body2);
        builder.AddAttribute(988, nameof(MudText.ChildContent), (RenderFragment)RenderHelpAlertContent);
        builder.CloseComponent();
    }

    private void RenderHelpAlertContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudIcon>(989);
        builder.AddComponentParameter(990, nameof(MudIcon.Icon), Icons.Material.Filled.Info);
        builder.AddComponentParameter(991, nameof(MudIcon.Size), Size.Small);
        builder.CloseComponent();
        // The single space keeps the icon and the hint text from touching.
        builder.AddMarkupContent(992, " ");
        builder.AddContent(993, Localize(LanguageKeys.cp_help_alert));
    }
}
