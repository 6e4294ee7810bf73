/*
 * Builds the report page's settings panel by writing Blazor render-tree frames by hand. The panel
 * has a title, range-from and range-to fields, a report date picker, an actions block, one row per
 * dialog question and a submit button. The file also builds two popovers of checkboxes over the
 * same column list, one for selecting columns and one for grouping them. RenderScope methods read
 * their state from the enclosing Report component through Page and write it back through small
 * setter methods. Each setter is wrapped in an EventCallback with Page as receiver, so Page
 * re-renders after every change. Child-content fragments and handlers are cached in fields with
 * ??=, and each call site keeps a fixed sequence number so Blazor's diff can match frames between
 * renders.
 */
using static AlriTec.ReportGenerator;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using zalvoTro.Report.Models;

namespace zalvoTro.Report.Pages;

public partial class Report : ComponentBase, IDisposable
{
	private sealed partial class RenderScope
	{
		/// <summary>
		/// Emits frames strictly in page order. Sequence numbers skip values (for example 39, 61,
		/// 72) because those numbers are used inside the nested fragment methods such as
		/// BuildHeaderText and BuildActionsTitle.
		/// </summary>
		internal void BuildSettingsPanel(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudText>(36);
			builder.AddComponentParameter(37, ReportStrings.TypoParameter(), Typo.h6);
			// The fragment delegate is created on the first render and reused afterwards, so later
			// renders allocate no new delegate; the same ??= pattern recurs for every cached
			// fragment and handler below.
			builder.AddAttribute(38, ReportStrings.ChildContentParameter(), headerTextFragment ??= BuildHeaderText);
			builder.CloseComponent();
			builder.AddMarkupContent(40, ReportStrings.RangeFromMarkup());
			FieldFactory.CreateField<string>(builder, 41, 42, Page.Localize(ReportStrings.RangeFromLabelKey()), 43, Page.reportModel.RangeFrom, 44,
				EventCallback.Factory.Create<string>(Page, setRangeFromHandler ??= SetRangeFrom));
			builder.AddMarkupContent(45, ReportStrings.FieldSpacerMarkup());
			FieldFactory.CreateRangeToField<string>(builder, 46, 47, Page.Localize(ReportStrings.RangeToLabelKey()), 48, Page.reportModel.RangeTo, 49,
				EventCallback.Factory.Create<string>(Page, setRangeToHandler ??= SetRangeTo));
			builder.AddMarkupContent(50, ReportStrings.FieldSpacerMarkup());
			builder.OpenComponent<MudDatePicker>(51);
			builder.AddComponentParameter(52, ReportStrings.LabelParameter(), Page.Localize(ReportStrings.ReportDateLabelKey()));
			// The picker shows whatever Page.GetReportDate returns; changes go through
			// SetReportDate, which hands the value to Page.SetReportDate rather than writing the
			// model directly.
			builder.AddComponentParameter(53, ReportStrings.DateParameter(), Page.GetReportDate());
			builder.AddComponentParameter(54, ReportStrings.DateChangedParameter(),
				EventCallback.Factory.Create<DateTime?>(Page, setReportDateHandler ??= SetReportDate));
			builder.CloseComponent();
			builder.AddMarkupContent(55, ReportStrings.DateSpacerMarkup());

			builder.OpenElement(56, ReportStrings.DivElement());
			builder.AddAttribute(57, ReportStrings.ClassAttribute(), ReportStrings.HeaderSectionClass());
			builder.OpenComponent<MudText>(58);
			builder.AddComponentParameter(59, ReportStrings.TypoParameter(), Typo.h6);
			builder.AddAttribute(60, ReportStrings.ChildContentParameter(), actionsTitleFragment ??= BuildActionsTitle);
			builder.CloseComponent();
			builder.AddMarkupContent(62, ReportStrings.ActionsSpacerMarkup());
			builder.OpenComponent<MudStack>(63);
			builder.AddComponentParameter(64, ReportStrings.RowParameter(), true);
			builder.AddComponentParameter(65, ReportStrings.SpacingParameter(), 1);
			builder.AddAttribute(66, ReportStrings.ChildContentParameter(), reportActionsFragment ??= BuildReportActions);
			builder.CloseComponent();
			builder.CloseElement();

			// With a null model or a null Dialog list, no question rows are rendered, but the
			// closing markup and the submit button below still are.
			if (Page.reportModel?.Dialog != null)
			{
				foreach (ReportDialog dialog in Page.reportModel.Dialog)
				{
					// A new scope per question binds the SetAnswer callbacks to this one item.
					// Because scopes are rebuilt on every render, these callbacks are not cached
					// like the fragments.
					var dialogScope = new DialogItemScope { Parent = this, Item = dialog };
					// The two flags choose one of three layouts: a locked row (read-only date or
					// text plus a lock tooltip), an unlocked date row (editable picker), or a
					// plain editable text field.
					bool isLocked = Page.IsQuestionLocked(dialogScope.Item.Question);
					bool isDate = Page.IsDateQuestion(dialogScope.Item.Question);

					// Every row reuses sequence 98 and no key is set, so Blazor matches rows to
					// the previous render by their position in the Dialog list.
					builder.OpenElement(98, ReportStrings.DivElement());
					builder.AddAttribute(99, ReportStrings.ClassAttribute(), ReportStrings.DialogRowClass());
					if (isLocked)
					{
						builder.OpenComponent<MudIcon>(100);
						builder.AddComponentParameter(101, ReportStrings.IconParameter(), ReportStrings.LockIcon());
						builder.AddComponentParameter(102, ReportStrings.ColorParameter(), Color.Warning);
						builder.AddComponentParameter(103, ReportStrings.SizeParameter(), Size.Small);
						builder.AddComponentParameter(104, ReportStrings.TitleParameter(), Page.Localize(ReportStrings.LockedTitleKey()));
						builder.CloseComponent();
						// A locked date question shows both the lock icon and the date icon before
						// its picker.
						if (isDate)
						{
							builder.OpenComponent<MudIcon>(105);
							builder.AddComponentParameter(106, ReportStrings.IconParameter(), ReportStrings.DateIcon());
							builder.AddComponentParameter(107, ReportStrings.ColorParameter(), Color.Info);
							builder.AddComponentParameter(108, ReportStrings.SizeParameter(), Size.Small);
							builder.AddComponentParameter(109, ReportStrings.TitleParameter(), Page.Localize(ReportStrings.DateQuestionTitleKey()));
							builder.CloseComponent();
							builder.OpenComponent<MudDatePicker>(110);
							// The stored answer is a string; ParseDateAnswer turns it into the
							// picker's date value.
							builder.AddComponentParameter(111, ReportStrings.DateParameter(), Page.ParseDateAnswer(dialogScope.Item.Answer));
							builder.AddComponentParameter(112, ReportStrings.LabelParameter(), dialogScope.Item.Question);
							// No DateChanged callback is attached here, so a locked date answer
							// can only be displayed.
							builder.AddComponentParameter(113, ReportStrings.ReadOnlyParameter(), true);
							builder.AddComponentParameter(114, ReportStrings.ClassParameter(), ReportStrings.DialogFieldClass());
							builder.CloseComponent();
						}
						else
						{
							// This call passes no change callback, unlike the editable text
							// branch, so nothing typed here reaches the item.
							FieldFactory.CreateField<string>(builder, 115, 116, dialogScope.Item.Question, 117, dialogScope.Item.Answer, 118, true, 119, ReportStrings.DialogFieldClass());
						}
						// The lock record supplies both the user name and the date placed into the
						// tooltip text.
						LockedDialogAnswer lockedAnswer = Page.GetLockedAnswer(dialogScope.Item.Question);
						builder.OpenComponent<MudTooltip>(120);
						// Replace swaps every occurrence of each token in the localized template.
						// For example, a template containing the by-token once and the date-token
						// once yields one name and one formatted date; a token missing from the
						// template is simply not replaced.
						builder.AddComponentParameter(121, ReportStrings.TooltipTextParameter(),
							Page.Localize(ReportStrings.LockedTooltipKey())
								.Replace(ReportStrings.LockedByToken(), lockedAnswer.LockedBy)
								.Replace(ReportStrings.LockedDateToken(), lockedAnswer.LockedDate.ToString(ReportStrings.LockedDateFormat())));
						// The tooltip's child content is a shared fragment from StaticFragments
						// that does not depend on this row.
						builder.AddAttribute(122, ReportStrings.ChildContentParameter(), new RenderFragment(StaticFragments.Instance.LockedTooltipContent));
						builder.CloseComponent();
					}
					else if (isDate)
					{
						builder.OpenComponent<MudIcon>(127);
						builder.AddComponentParameter(128, ReportStrings.IconParameter(), ReportStrings.DateIcon());
						builder.AddComponentParameter(129, ReportStrings.ColorParameter(), Color.Info);
						builder.AddComponentParameter(130, ReportStrings.SizeParameter(), Size.Small);
						builder.AddComponentParameter(131, ReportStrings.TitleParameter(), Page.Localize(ReportStrings.DateQuestionTitleKey()));
						builder.CloseComponent();
						builder.OpenComponent<MudDatePicker>(132);
						builder.AddComponentParameter(133, ReportStrings.DateParameter(), Page.ParseDateAnswer(dialogScope.Item.Answer));
						builder.AddComponentParameter(134, ReportStrings.DateChangedParameter(),
							EventCallback.Factory.Create<DateTime?>(Page, new Action<DateTime?>(dialogScope.SetAnswer)));
						builder.AddComponentParameter(135, ReportStrings.LabelParameter(), dialogScope.Item.Question);
						builder.AddComponentParameter(136, ReportStrings.ClassParameter(), ReportStrings.DialogFieldClass());
						builder.CloseComponent();
					}
					else
					{
						builder.AddMarkupContent(137, ReportStrings.DialogFieldMarkup());
						// Unlike the locked call, this overload puts the class before the answer
						// and ends with the string SetAnswer callback.
						FieldFactory.CreateField<string>(builder, 138, 139, dialogScope.Item.Question, 140, ReportStrings.DialogFieldClass(), 141, dialogScope.Item.Answer, 142,
							EventCallback.Factory.Create<string>(Page, new Action<string>(dialogScope.SetAnswer)));
					}
					builder.CloseElement();
				}
			}

			// Emitted unconditionally, so the submit button keeps its place even when there are no
			// dialog rows.
			builder.AddMarkupContent(143, ReportStrings.DialogEndMarkup());
			builder.OpenComponent<MudButton>(144);
			builder.AddComponentParameter(145, ReportStrings.VariantParameter(), Variant.Filled);
			builder.AddComponentParameter(146, ReportStrings.ColorParameter(), Color.Success);
			builder.AddComponentParameter(147, ReportStrings.OnClickParameter(),
				EventCallback.Factory.Create<MouseEventArgs>(Page, Page.SubmitAsync));
			builder.AddAttribute(148, ReportStrings.ChildContentParameter(), submitTextFragment ??= BuildSubmitText);
			builder.CloseComponent();
		}

		internal void BuildHeaderText(RenderTreeBuilder builder)
		{
			builder.AddContent(39, Page.reportTitle);
		}

		internal void SetRangeFrom(string value)
		{
			Page.reportModel.RangeFrom = value;
		}

		internal void SetRangeTo(string value)
		{
			Page.reportModel.RangeTo = value;
		}

		internal void SetReportDate(DateTime? value)
		{
			Page.SetReportDate(value);
		}

		internal void BuildActionsTitle(RenderTreeBuilder builder)
		{
			builder.AddContent(61, Page.Localize(ReportStrings.ActionsTitleKey()));
		}

		/// <summary>
		/// Two buttons are always rendered: the primary action and the restore-last-settings
		/// button. The shared chip and the remove button appear only when the model has a non-empty
		/// Id that is also a key in userDialogAnswers.Reports.
		/// </summary>
		internal void BuildReportActions(RenderTreeBuilder builder)
		{
			// Example: with Id empty, or with an Id absent from Reports, neither the chip nor the
			// remove button is emitted. The same test is repeated below for the remove button.
			if (!string.IsNullOrEmpty(Page.reportModel.Id) && Page.userDialogAnswers.Reports.ContainsKey(Page.reportModel.Id))
			{
				builder.OpenComponent<MudChip<string>>(67);
				builder.AddComponentParameter(68, ReportStrings.ColorParameter(), Color.Info);
				builder.AddComponentParameter(69, ReportStrings.SizeParameter(), Size.Small);
				builder.AddComponentParameter(70, ReportStrings.IconParameter(), ReportStrings.SharedChipIcon());
				builder.AddAttribute(71, ReportStrings.ChildContentParameter(), sharedChipTextFragment ??= BuildSharedChipText);
				builder.CloseComponent();
			}
			builder.OpenComponent<MudButton>(73);
			builder.AddComponentParameter(74, ReportStrings.StartIconParameter(), ReportStrings.PrimaryActionIcon());
			builder.AddComponentParameter(75, ReportStrings.SizeParameter(), Size.Small);
			builder.AddComponentParameter(76, ReportStrings.VariantParameter(), Variant.Outlined);
			builder.AddComponentParameter(77, ReportStrings.ColorParameter(), Color.Primary);
			builder.AddComponentParameter(78, ReportStrings.OnClickParameter(),
				EventCallback.Factory.Create<MouseEventArgs>(Page, Page.PrimaryActionAsync));
			builder.AddAttribute(79, ReportStrings.ChildContentParameter(), primaryActionTextFragment ??= BuildPrimaryActionText);
			builder.CloseComponent();
			builder.AddMarkupContent(81, ReportStrings.ButtonSpacerMarkup());
			builder.OpenComponent<MudButton>(82);
			builder.AddComponentParameter(83, ReportStrings.StartIconParameter(), ReportStrings.SecondaryActionIcon());
			builder.AddComponentParameter(84, ReportStrings.SizeParameter(), Size.Small);
			builder.AddComponentParameter(85, ReportStrings.VariantParameter(), Variant.Outlined);
			builder.AddComponentParameter(86, ReportStrings.ColorParameter(), Color.Secondary);
			builder.AddComponentParameter(87, ReportStrings.OnClickParameter(),
				EventCallback.Factory.Create<MouseEventArgs>(Page, Page.RestoreLastDialogSettings));
			builder.AddAttribute(88, ReportStrings.ChildContentParameter(), secondaryActionTextFragment ??= BuildSecondaryActionText);
			builder.CloseComponent();
			if (!string.IsNullOrEmpty(Page.reportModel.Id) && Page.userDialogAnswers.Reports.ContainsKey(Page.reportModel.Id))
			{
				builder.OpenComponent<MudButton>(90);
				builder.AddComponentParameter(91, ReportStrings.StartIconParameter(), ReportStrings.RemoveActionIcon());
				builder.AddComponentParameter(92, ReportStrings.SizeParameter(), Size.Small);
				builder.AddComponentParameter(93, ReportStrings.VariantParameter(), Variant.Outlined);
				builder.AddComponentParameter(94, ReportStrings.ColorParameter(), Color.Error);
				builder.AddComponentParameter(95, ReportStrings.OnClickParameter(),
					EventCallback.Factory.Create<MouseEventArgs>(Page, Page.DeleteReport));
				builder.AddAttribute(96, ReportStrings.ChildContentParameter(), removeActionTextFragment ??= BuildRemoveActionText);
				builder.CloseComponent();
			}
		}

		internal void BuildSharedChipText(RenderTreeBuilder builder)
		{
			builder.AddContent(72, Page.Localize(ReportStrings.SharedChipKey()));
		}

		internal void BuildPrimaryActionText(RenderTreeBuilder builder)
		{
			builder.AddContent(80, Page.Localize(ReportStrings.PrimaryActionKey()));
		}

		internal void BuildSecondaryActionText(RenderTreeBuilder builder)
		{
			builder.AddContent(89, Page.Localize(ReportStrings.SecondaryActionKey()));
		}

		internal void BuildRemoveActionText(RenderTreeBuilder builder)
		{
			builder.AddContent(97, Page.Localize(ReportStrings.RemoveActionKey()));
		}

		internal void BuildSubmitText(RenderTreeBuilder builder)
		{
			builder.AddContent(149, Page.Localize(ReportStrings.SubmitKey()));
		}

		internal void ClearActiveSelection()
		{
			// Drops the current selection by setting it to null.
			Page.ActiveSelection = null;
		}

		internal bool HideColumnPopover()
		{
			// The assignment expression yields the assigned value, so this method sets the flag
			// and always returns false.
			return Page.ColumnPopoverOpen = false;
		}

		/// <summary>
		/// Wraps the column list in a MudPaper; the inner content fragment is cached after the
		/// first build.
		/// </summary>
		internal void BuildColumnPopover(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudPaper>(163);
			builder.AddComponentParameter(164, ReportStrings.PopoverPaperParameter(), ReportStrings.PopoverPaperValue());
			builder.AddAttribute(165, ReportStrings.ChildContentParameter(), columnPopoverContentFragment ??= BuildColumnPopoverContent);
			builder.CloseComponent();
		}

		internal void BuildColumnPopoverContent(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudTooltip>(166);
			builder.AddComponentParameter(167, ReportStrings.TooltipTextParameter(), Page.Localize(ReportStrings.CloseTooltipKey()));
			builder.AddAttribute(168, ReportStrings.ChildContentParameter(), columnCloseButtonFragment ??= BuildColumnCloseButton);
			builder.CloseComponent();
			// The spacer sits between the close tooltip and the title, so its sequence number
			// follows the close button's numbers 169 to 174.
			builder.AddMarkupContent(175, ReportStrings.PopoverSpacerMarkup());
			builder.OpenComponent<MudText>(176);
			builder.AddComponentParameter(177, ReportStrings.TypoParameter(), Typo.h6);
			builder.AddAttribute(178, ReportStrings.ChildContentParameter(), columnTitleFragment ??= BuildColumnTitle);
			builder.CloseComponent();
			// One checkbox per entry of columnOptions, in list order; its value mirrors
			// IsSelected.
			foreach (ColumnOption column in Page.columnOptions)
			{
				// Each scope captures one column, so ToggleSelectedAsync changes only that column.
				var columnScope = new ColumnSelectionScope { Parent = this, Column = column };
				builder.OpenComponent<MudCheckBox<bool>>(180);
				builder.AddComponentParameter(181, ReportStrings.LabelParameter(), columnScope.Column.Name);
				builder.AddComponentParameter(182, ReportStrings.ValueParameter(), columnScope.Column.IsSelected);
				builder.AddComponentParameter(183, ReportStrings.ValueChangedParameter(),
					EventCallback.Factory.Create<bool>(Page, new Func<bool, Task>(columnScope.ToggleSelectedAsync)));
				builder.CloseComponent();
			}
		}

		internal void BuildColumnCloseButton(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudIconButton>(169);
			builder.AddComponentParameter(170, ReportStrings.IconParameter(), ReportStrings.CloseIcon());
			builder.AddComponentParameter(171, ReportStrings.ColorParameter(), Color.Default);
			builder.AddComponentParameter(172, ReportStrings.SizeParameter(), Size.Small);
			builder.AddComponentParameter(173, ReportStrings.ClassParameter(), ReportStrings.CloseButtonClass());
			builder.AddComponentParameter(174, ReportStrings.OnClickParameter(),
				EventCallback.Factory.Create<MouseEventArgs>(Page, closeColumnPopoverHandler ??= CloseColumnPopover));
			builder.CloseComponent();
		}

		internal void CloseColumnPopover()
		{
			// Has the same effect as HideColumnPopover but returns nothing, which lets it serve as
			// a click handler.
			Page.ColumnPopoverOpen = false;
		}

		internal void BuildColumnTitle(RenderTreeBuilder builder)
		{
			builder.AddContent(179, Page.Localize(ReportStrings.ColumnsTitleKey()));
		}

		internal bool HideGroupPopover()
		{
			// Clears _showColumnsPanel rather than ColumnPopoverOpen, and the assignment makes the
			// method always return false.
			return Page._showColumnsPanel = false;
		}

		/// <summary>
		/// Same paper layout as the column popover, but with its own cached content fragment and
		/// sequence numbers 192 onward.
		/// </summary>
		internal void BuildGroupPopover(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudPaper>(192);
			builder.AddComponentParameter(193, ReportStrings.PopoverPaperParameter(), ReportStrings.PopoverPaperValue());
			builder.AddAttribute(194, ReportStrings.ChildContentParameter(), groupPopoverContentFragment ??= BuildGroupPopoverContent);
			builder.CloseComponent();
		}

		internal void BuildGroupPopoverContent(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudTooltip>(195);
			builder.AddComponentParameter(196, ReportStrings.TooltipTextParameter(), Page.Localize(ReportStrings.CloseTooltipKey()));
			// Uses the columnsPanel close-button and title fragments, each cached separately from
			// the column popover's.
			builder.AddAttribute(197, ReportStrings.ChildContentParameter(), columnsPanelCloseButtonFragment ??= RenderColumnsPanelCloseButton);
			builder.CloseComponent();
			builder.AddMarkupContent(204, ReportStrings.PopoverSpacerMarkup());
			builder.OpenComponent<MudText>(205);
			builder.AddComponentParameter(206, ReportStrings.TypoParameter(), Typo.h6);
			builder.AddAttribute(207, ReportStrings.ChildContentParameter(), columnsPanelTitleFragment ??= RenderColumnsPanelTitle);
			builder.CloseComponent();
			// Walks the same columnOptions list as the selection popover, but binds each checkbox
			// to IsGrouped and toggles it through ToggleGroupedAsync on a per-column scope.
			foreach (ColumnOption column in Page.columnOptions)
			{
				var groupScope = new ColumnGroupingScope { Parent = this, Column = column };
				builder.OpenComponent<MudCheckBox<bool>>(209);
				builder.AddComponentParameter(210, ReportStrings.LabelParameter(), groupScope.Column.Name);
				builder.AddComponentParameter(211, ReportStrings.ValueParameter(), groupScope.Column.IsGrouped);
				builder.AddComponentParameter(212, ReportStrings.ValueChangedParameter(),
					EventCallback.Factory.Create<bool>(Page, new Func<bool, Task>(groupScope.ToggleGroupedAsync)));
				builder.CloseComponent();
			}
		}
	}
}
