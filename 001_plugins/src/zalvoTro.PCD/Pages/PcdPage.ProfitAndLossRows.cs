/*
 * Renders the profit-and-loss block of PcdPage directly through RenderTreeBuilder calls.
 * RenderAmountRows stacks one MudGrid per statement line, and each grid gets a row method as its
 * child content. The five amount rows each pair a translated label with a flat paper. That paper
 * holds an info icon button, which passes the line's key to SearchAccountsByLine, and a string
 * field. The field's change callback writes straight into the matching Model property, and the
 * next render feeds that property back into the field. The result row replaces the paper and
 * button with a MudText around an adorned field.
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
		/// Emits ten MudGrid rows in a fixed order, with a separator between each pair of
		/// consecutive grids and none after the last. The order of these blocks is the order on
		/// screen, so moving a block moves its row.
		/// </summary>
		private void RenderAmountRows(RenderTreeBuilder builder)
		{
			// Sequence numbers let Blazor's diff match frames between renders, so they must be
			// constant literals. The revenue row's nested fragments use 444 to 473, which fall
			// between this grid's 443 and the separator's 474. New frames must take unused numbers
			// in the right range rather than reuse one.
			builder.OpenComponent<MudGrid>(442);
			builder.AddAttribute(443, StringTable.ChildContentName(), (RenderFragment)RenderRevenueRow);
			builder.CloseComponent();
			// AddMarkupContent inserts the separator as raw markup, so it is not HTML-encoded the
			// way AddContent text is.
			builder.AddMarkupContent(474, StringTable.GridSeparatorMarkup());
			builder.OpenComponent<MudGrid>(475);
			builder.AddAttribute(476, StringTable.ChildContentName(), (RenderFragment)RenderCostsOfGoodsRow);
			builder.CloseComponent();
			builder.AddMarkupContent(507, StringTable.GridSeparatorMarkup());
			builder.OpenComponent<MudGrid>(508);
			builder.AddAttribute(509, StringTable.ChildContentName(), (RenderFragment)RenderPersonnelCostsRow);
			builder.CloseComponent();
			builder.AddMarkupContent(540, StringTable.GridSeparatorMarkup());
			builder.OpenComponent<MudGrid>(541);
			builder.AddAttribute(542, StringTable.ChildContentName(), (RenderFragment)RenderOtherExpensesRow);
			builder.CloseComponent();
			builder.AddMarkupContent(573, StringTable.GridSeparatorMarkup());
			builder.OpenComponent<MudGrid>(574);
			builder.AddAttribute(575, StringTable.ChildContentName(), (RenderFragment)RenderDepreciationRow);
			builder.CloseComponent();
			builder.AddMarkupContent(606, StringTable.GridSeparatorMarkup());
			builder.OpenComponent<MudGrid>(607);
			builder.AddAttribute(608, StringTable.ChildContentName(), (RenderFragment)RenderResultRow);
			builder.CloseComponent();
			builder.AddMarkupContent(635, StringTable.GridSeparatorMarkup());
			builder.OpenComponent<MudGrid>(636);
			builder.AddAttribute(637, StringTable.ChildContentName(), (RenderFragment)RenderNetFinancialRow);
			builder.CloseComponent();
			builder.AddMarkupContent(668, StringTable.GridSeparatorMarkup());
			builder.OpenComponent<MudGrid>(669);
			builder.AddAttribute(670, StringTable.ChildContentName(), (RenderFragment)RenderResultsAfterNetFinancialRow);
			builder.CloseComponent();
			builder.AddMarkupContent(697, StringTable.GridSeparatorMarkup());
			builder.OpenComponent<MudGrid>(698);
			builder.AddAttribute(699, StringTable.ChildContentName(), (RenderFragment)RenderOtherRow);
			builder.CloseComponent();
			builder.AddMarkupContent(733, StringTable.GridSeparatorMarkup());
			// The last grid is not followed by a separator, so the block ends on the results row.
			builder.OpenComponent<MudGrid>(734);
			builder.AddAttribute(735, StringTable.ChildContentName(), (RenderFragment)RenderResultsRow);
			builder.CloseComponent();
		}

		// Revenue

		private void RenderRevenueRow(RenderTreeBuilder builder)
		{
			// A row is two MudItems sized 5 and 7 through the parameter named by
			// StringTable.ItemSizeName(): the label cell, then the input cell. Together they add
			// up to MudGrid's twelve columns.
			builder.OpenComponent<MudItem>(444);
			builder.AddComponentParameter(445, StringTable.ItemSizeName(), 5);
			builder.AddAttribute(446, StringTable.ChildContentName(), (RenderFragment)RenderRevenueLabel);
			builder.CloseComponent();
			builder.AddMarkupContent(451, StringTable.ItemSeparatorMarkup());
			builder.OpenComponent<MudItem>(452);
			builder.AddComponentParameter(453, StringTable.ItemSizeName(), 7);
			builder.AddAttribute(454, StringTable.ChildContentName(), (RenderFragment)RenderRevenuePaper);
			builder.CloseComponent();
		}

		private void RenderRevenueLabel(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudText>(447);
			builder.AddComponentParameter(448, StringTable.TypoName(), Typo.body1);
			builder.AddAttribute(449, StringTable.ChildContentName(), (RenderFragment)RenderRevenueLabelText);
			builder.CloseComponent();
		}

		private void RenderRevenueLabelText(RenderTreeBuilder builder)
		{
			// Translate receives the same key that OnRevenueHelpClicked later gives to
			// SearchAccountsByLine, so the visible label and the account search share one key per
			// line.
			builder.AddContent(450, Translate(StringTable.RevenueKey()));
		}

		private void RenderRevenuePaper(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudPaper>(455);
			builder.AddComponentParameter(456, StringTable.PaperAttributeName(), StringTable.PaperAttributeValue());
			// Elevation 0 gives a flat paper that only groups the help button and the field.
			builder.AddComponentParameter(457, StringTable.ElevationName(), 0);
			builder.AddAttribute(458, StringTable.ChildContentName(), (RenderFragment)RenderRevenueInput);
			builder.CloseComponent();
		}

		private void RenderRevenueInput(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudIconButton>(459);
			builder.AddComponentParameter(460, StringTable.IconName(), StringTable.InfoIcon());
			builder.AddComponentParameter(461, StringTable.ColorName(), Color.Primary);
			// Create binds this component as the receiver, so the page re-renders after the
			// handler's task completes. The handler takes no arguments, so the mouse event data is
			// dropped.
			builder.AddComponentParameter(462, StringTable.OnClickName(), EventCallback.Factory.Create<MouseEventArgs>(this, OnRevenueHelpClicked));
			// IsDisabled is read on every render and goes only to the help button; the field call
			// below receives no disabled value.
			builder.AddComponentParameter(463, StringTable.DisabledName(), IsDisabled);
			builder.CloseComponent();
			builder.AddMarkupContent(464, StringTable.ButtonSeparatorMarkup());
			// The factory takes a sequence number before each argument, 465 through 473 here.
			// UseLargeTypo set to true gives Typo.body1, and false gives Typo.h5. Model.Revenue
			// supplies the shown value and SetRevenue receives edits, which forms a two-way
			// binding on a plain string.
			global::TypeInference.ComponentFactory.CreateRevenueField<string>(builder, 465, 466, StringTable.FieldLabel(), 467, Variant.Outlined, 468, Margin.Dense, 469, IsDense, 470, IsOutlined, 471, UseLargeTypo ? Typo.body1 : Typo.h5, 472, Model.Revenue, 473, EventCallback.Factory.Create<string>(this, SetRevenue));
		}

		private Task OnRevenueHelpClicked()
		{
			// Returns the task instead of awaiting it, so the event callback waits on
			// SearchAccountsByLine before it re-renders.
			return SearchAccountsByLine(StringTable.RevenueKey());
		}

		private void SetRevenue(string value)
		{
			// Stores the string exactly as the field delivers it, with no parsing; the next render
			// hands it back to the field through Model.Revenue.
			Model.Revenue = value;
		}

		// Costs of goods

		private void RenderCostsOfGoodsRow(RenderTreeBuilder builder)
		{
			// Uses the same label and input layout as the revenue row, numbered 477 to 506 so that
			// it sits between the grid's 476 and the separator's 507.
			builder.OpenComponent<MudItem>(477);
			builder.AddComponentParameter(478, StringTable.ItemSizeName(), 5);
			builder.AddAttribute(479, StringTable.ChildContentName(), (RenderFragment)RenderCostsOfGoodsLabel);
			builder.CloseComponent();
			builder.AddMarkupContent(484, StringTable.ItemSeparatorMarkup());
			builder.OpenComponent<MudItem>(485);
			builder.AddComponentParameter(486, StringTable.ItemSizeName(), 7);
			builder.AddAttribute(487, StringTable.ChildContentName(), (RenderFragment)RenderCostsOfGoodsPaper);
			builder.CloseComponent();
		}

		private void RenderCostsOfGoodsLabel(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudText>(480);
			builder.AddComponentParameter(481, StringTable.TypoName(), Typo.body1);
			builder.AddAttribute(482, StringTable.ChildContentName(), (RenderFragment)RenderCostsOfGoodsLabelText);
			builder.CloseComponent();
		}

		private void RenderCostsOfGoodsLabelText(RenderTreeBuilder builder)
		{
			// CostsOfGoodsKey is used both here and in OnCostsOfGoodsHelpClicked. Changing only
			// one of them would detach the label from its account search.
			builder.AddContent(483, Translate(StringTable.CostsOfGoodsKey()));
		}

		private void RenderCostsOfGoodsPaper(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudPaper>(488);
			builder.AddComponentParameter(489, StringTable.PaperAttributeName(), StringTable.PaperAttributeValue());
			builder.AddComponentParameter(490, StringTable.ElevationName(), 0);
			builder.AddAttribute(491, StringTable.ChildContentName(), (RenderFragment)RenderCostsOfGoodsInput);
			builder.CloseComponent();
		}

		private void RenderCostsOfGoodsInput(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudIconButton>(492);
			builder.AddComponentParameter(493, StringTable.IconName(), StringTable.InfoIcon());
			builder.AddComponentParameter(494, StringTable.ColorName(), Color.Primary);
			builder.AddComponentParameter(495, StringTable.OnClickName(), EventCallback.Factory.Create<MouseEventArgs>(this, OnCostsOfGoodsHelpClicked));
			builder.AddComponentParameter(496, StringTable.DisabledName(), IsDisabled);
			builder.CloseComponent();
			builder.AddMarkupContent(497, StringTable.ButtonSeparatorMarkup());
			// Differs from the revenue field only in its sequence numbers (498 to 506), its Model
			// property and its setter.
			global::TypeInference.ComponentFactory.CreateCostsOfGoodsField<string>(builder, 498, 499, StringTable.FieldLabel(), 500, Variant.Outlined, 501, Margin.Dense, 502, IsDense, 503, IsOutlined, 504, UseLargeTypo ? Typo.body1 : Typo.h5, 505, Model.CostsOfGoods, 506, EventCallback.Factory.Create<string>(this, SetCostsOfGoods));
		}

		private Task OnCostsOfGoodsHelpClicked()
		{
			return SearchAccountsByLine(StringTable.CostsOfGoodsKey());
		}

		private void SetCostsOfGoods(string value)
		{
			Model.CostsOfGoods = value;
		}

		// Personnel costs

		private void RenderPersonnelCostsRow(RenderTreeBuilder builder)
		{
			// This row is numbered 510 to 539, between the grid's 509 and the separator's 540.
			builder.OpenComponent<MudItem>(510);
			builder.AddComponentParameter(511, StringTable.ItemSizeName(), 5);
			builder.AddAttribute(512, StringTable.ChildContentName(), (RenderFragment)RenderPersonnelCostsLabel);
			builder.CloseComponent();
			builder.AddMarkupContent(517, StringTable.ItemSeparatorMarkup());
			builder.OpenComponent<MudItem>(518);
			builder.AddComponentParameter(519, StringTable.ItemSizeName(), 7);
			builder.AddAttribute(520, StringTable.ChildContentName(), (RenderFragment)RenderPersonnelCostsPaper);
			builder.CloseComponent();
		}

		private void RenderPersonnelCostsLabel(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudText>(513);
			builder.AddComponentParameter(514, StringTable.TypoName(), Typo.body1);
			builder.AddAttribute(515, StringTable.ChildContentName(), (RenderFragment)RenderPersonnelCostsLabelText);
			builder.CloseComponent();
		}

		private void RenderPersonnelCostsLabelText(RenderTreeBuilder builder)
		{
			// PersonnelCostsKey matches the key that OnPersonnelCostsHelpClicked sends to
			// SearchAccountsByLine.
			builder.AddContent(516, Translate(StringTable.PersonnelCostsKey()));
		}

		private void RenderPersonnelCostsPaper(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudPaper>(521);
			builder.AddComponentParameter(522, StringTable.PaperAttributeName(), StringTable.PaperAttributeValue());
			builder.AddComponentParameter(523, StringTable.ElevationName(), 0);
			builder.AddAttribute(524, StringTable.ChildContentName(), (RenderFragment)RenderPersonnelCostsInput);
			builder.CloseComponent();
		}

		private void RenderPersonnelCostsInput(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudIconButton>(525);
			builder.AddComponentParameter(526, StringTable.IconName(), StringTable.InfoIcon());
			builder.AddComponentParameter(527, StringTable.ColorName(), Color.Primary);
			builder.AddComponentParameter(528, StringTable.OnClickName(), EventCallback.Factory.Create<MouseEventArgs>(this, OnPersonnelCostsHelpClicked));
			builder.AddComponentParameter(529, StringTable.DisabledName(), IsDisabled);
			builder.CloseComponent();
			builder.AddMarkupContent(530, StringTable.ButtonSeparatorMarkup());
			// Model.PersonnelCosts is read here on every render and written only by
			// SetPersonnelCosts, which keeps the binding loop closed.
			global::TypeInference.ComponentFactory.CreatePersonnelCostsField<string>(builder, 531, 532, StringTable.FieldLabel(), 533, Variant.Outlined, 534, Margin.Dense, 535, IsDense, 536, IsOutlined, 537, UseLargeTypo ? Typo.body1 : Typo.h5, 538, Model.PersonnelCosts, 539, EventCallback.Factory.Create<string>(this, SetPersonnelCosts));
		}

		private Task OnPersonnelCostsHelpClicked()
		{
			return SearchAccountsByLine(StringTable.PersonnelCostsKey());
		}

		private void SetPersonnelCosts(string value)
		{
			Model.PersonnelCosts = value;
		}

		// Other expenses

		private void RenderOtherExpensesRow(RenderTreeBuilder builder)
		{
			// This row is numbered 543 to 572, between the grid's 542 and the separator's 573.
			builder.OpenComponent<MudItem>(543);
			builder.AddComponentParameter(544, StringTable.ItemSizeName(), 5);
			builder.AddAttribute(545, StringTable.ChildContentName(), (RenderFragment)RenderOtherExpensesLabel);
			builder.CloseComponent();
			builder.AddMarkupContent(550, StringTable.ItemSeparatorMarkup());
			builder.OpenComponent<MudItem>(551);
			builder.AddComponentParameter(552, StringTable.ItemSizeName(), 7);
			builder.AddAttribute(553, StringTable.ChildContentName(), (RenderFragment)RenderOtherExpensesPaper);
			builder.CloseComponent();
		}

		private void RenderOtherExpensesLabel(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudText>(546);
			builder.AddComponentParameter(547, StringTable.TypoName(), Typo.body1);
			builder.AddAttribute(548, StringTable.ChildContentName(), (RenderFragment)RenderOtherExpensesLabelText);
			builder.CloseComponent();
		}

		private void RenderOtherExpensesLabelText(RenderTreeBuilder builder)
		{
			// The label comes from OtherExpensesKey, the same key used by this row's help button.
			builder.AddContent(549, Translate(StringTable.OtherExpensesKey()));
		}

		private void RenderOtherExpensesPaper(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudPaper>(554);
			builder.AddComponentParameter(555, StringTable.PaperAttributeName(), StringTable.PaperAttributeValue());
			builder.AddComponentParameter(556, StringTable.ElevationName(), 0);
			builder.AddAttribute(557, StringTable.ChildContentName(), (RenderFragment)RenderOtherExpensesInput);
			builder.CloseComponent();
		}

		private void RenderOtherExpensesInput(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudIconButton>(558);
			builder.AddComponentParameter(559, StringTable.IconName(), StringTable.InfoIcon());
			builder.AddComponentParameter(560, StringTable.ColorName(), Color.Primary);
			builder.AddComponentParameter(561, StringTable.OnClickName(), EventCallback.Factory.Create<MouseEventArgs>(this, OnOtherExpensesHelpClicked));
			builder.AddComponentParameter(562, StringTable.DisabledName(), IsDisabled);
			builder.CloseComponent();
			builder.AddMarkupContent(563, StringTable.ButtonSeparatorMarkup());
			// Uses the same argument layout as the revenue field, with sequence numbers 564 to 572
			// and the setter SetOtherExpenses.
			global::TypeInference.ComponentFactory.CreateOtherExpensesField<string>(builder, 564, 565, StringTable.FieldLabel(), 566, Variant.Outlined, 567, Margin.Dense, 568, IsDense, 569, IsOutlined, 570, UseLargeTypo ? Typo.body1 : Typo.h5, 571, Model.OtherExpenses, 572, EventCallback.Factory.Create<string>(this, SetOtherExpenses));
		}

		private Task OnOtherExpensesHelpClicked()
		{
			return SearchAccountsByLine(StringTable.OtherExpensesKey());
		}

		private void SetOtherExpenses(string value)
		{
			Model.OtherExpenses = value;
		}

		// Depreciation

		private void RenderDepreciationRow(RenderTreeBuilder builder)
		{
			// This row is numbered 576 to 605, between the grid's 575 and the separator's 606.
			builder.OpenComponent<MudItem>(576);
			builder.AddComponentParameter(577, StringTable.ItemSizeName(), 5);
			builder.AddAttribute(578, StringTable.ChildContentName(), (RenderFragment)RenderDepreciationLabel);
			builder.CloseComponent();
			builder.AddMarkupContent(583, StringTable.ItemSeparatorMarkup());
			builder.OpenComponent<MudItem>(584);
			builder.AddComponentParameter(585, StringTable.ItemSizeName(), 7);
			builder.AddAttribute(586, StringTable.ChildContentName(), (RenderFragment)RenderDepreciationPaper);
			builder.CloseComponent();
		}

		private void RenderDepreciationLabel(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudText>(579);
			builder.AddComponentParameter(580, StringTable.TypoName(), Typo.body1);
			builder.AddAttribute(581, StringTable.ChildContentName(), (RenderFragment)RenderDepreciationLabelText);
			builder.CloseComponent();
		}

		private void RenderDepreciationLabelText(RenderTreeBuilder builder)
		{
			builder.AddContent(582, Translate(StringTable.DepreciationKey()));
		}

		private void RenderDepreciationPaper(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudPaper>(587);
			builder.AddComponentParameter(588, StringTable.PaperAttributeName(), StringTable.PaperAttributeValue());
			builder.AddComponentParameter(589, StringTable.ElevationName(), 0);
			builder.AddAttribute(590, StringTable.ChildContentName(), (RenderFragment)RenderDepreciationInput);
			builder.CloseComponent();
		}

		private void RenderDepreciationInput(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudIconButton>(591);
			builder.AddComponentParameter(592, StringTable.IconName(), StringTable.InfoIcon());
			builder.AddComponentParameter(593, StringTable.ColorName(), Color.Primary);
			builder.AddComponentParameter(594, StringTable.OnClickName(), EventCallback.Factory.Create<MouseEventArgs>(this, OnDepreciationHelpClicked));
			builder.AddComponentParameter(595, StringTable.DisabledName(), IsDisabled);
			builder.CloseComponent();
			builder.AddMarkupContent(596, StringTable.ButtonSeparatorMarkup());
			// Uses sequence numbers 597 to 605 and binds Model.Depreciation through
			// SetDepreciation, following the same pattern as the other amount fields.
			global::TypeInference.ComponentFactory.CreateDepreciationField<string>(builder, 597, 598, StringTable.FieldLabel(), 599, Variant.Outlined, 600, Margin.Dense, 601, IsDense, 602, IsOutlined, 603, UseLargeTypo ? Typo.body1 : Typo.h5, 604, Model.Depreciation, 605, EventCallback.Factory.Create<string>(this, SetDepreciation));
		}

		private Task OnDepreciationHelpClicked()
		{
			return SearchAccountsByLine(StringTable.DepreciationKey());
		}

		private void SetDepreciation(string value)
		{
			Model.Depreciation = value;
		}

		// Results before net financial items

		private void RenderResultRow(RenderTreeBuilder builder)
		{
			// In this row the right-hand cell holds a MudText instead of a paper, and there is no
			// help button. Numbering runs from 609 to 634.
			builder.OpenComponent<MudItem>(609);
			builder.AddComponentParameter(610, StringTable.ItemSizeName(), 5);
			builder.AddAttribute(611, StringTable.ChildContentName(), (RenderFragment)RenderResultLabel);
			builder.CloseComponent();
			builder.AddMarkupContent(616, StringTable.ItemSeparatorMarkup());
			builder.OpenComponent<MudItem>(617);
			builder.AddComponentParameter(618, StringTable.ItemSizeName(), 7);
			builder.AddAttribute(619, StringTable.ChildContentName(), (RenderFragment)RenderResultValue);
			builder.CloseComponent();
		}

		private void RenderResultLabel(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudText>(612);
			builder.AddComponentParameter(613, StringTable.TypoName(), Typo.body1);
			builder.AddAttribute(614, StringTable.ChildContentName(), (RenderFragment)RenderResultLabelText);
			builder.CloseComponent();
		}

		private void RenderResultLabelText(RenderTreeBuilder builder)
		{
			builder.AddContent(615, Translate(StringTable.ResultKey()));
		}

		private void RenderResultValue(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudText>(620);
			// Typo.h4 is fixed here and is not chosen by UseLargeTypo, unlike the amount fields.
			builder.AddComponentParameter(621, StringTable.TypoName(), Typo.h4);
			builder.AddAttribute(622, StringTable.ChildContentName(), (RenderFragment)RenderResultField);
			builder.CloseComponent();
		}

		private void RenderResultField(RenderTreeBuilder builder)
		{
			// This call passes Placeholder and a literal true where the amount fields pass IsDense
			// and IsOutlined. It then adds a start adornment using
			// StringTable.AdornmentIconValue() in Color.Info, with sequence numbers 623 to 634.
			global::TypeInference.ComponentFactory.CreateResultField<string>(builder, 623, 624, StringTable.FieldLabel(), 625, Variant.Outlined, 626, Margin.Dense, 627, Placeholder, 628, true, 629, IsOutlined, 630, Adornment.Start, 631, StringTable.AdornmentIconValue(), 632, Color.Info, 633, Model.ResultsBeforeNetFinancial, 634, EventCallback.Factory.Create<string>(this, SetResultsBeforeNetFinancial));
		}

		private void SetResultsBeforeNetFinancial(string value)
		{
			// Writes the field's string back, so anything typed here replaces the current value of
			// Model.ResultsBeforeNetFinancial.
			Model.ResultsBeforeNetFinancial = value;
		}
	}
}
