/*
 * Builds the asset section of a balance-sheet form by writing Blazor render-tree frames by hand,
 * plus a card that holds a header and a content area. RenderAssetGrids lays out six MudGrid rows
 * in a fixed order. Each row's content runs through a chain of RenderFragment methods: row, then
 * label and paper, then text or field. Each of the five editable rows pairs an info icon button
 * with a text field bound to a string on Model. The button calls SearchAccountsByLine with the
 * row's label key, and the field's change callback writes the typed text back to Model. All rows
 * read the shared flags IsDisabled, IsDense, IsOutlined and UseLargeTypo, and the total row also
 * reads Placeholder.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Resources;

namespace zalvoTro.PCD.Pages
{
    public partial class PcdPage : ComponentBase, IDisposable
    {
        #region # 1. Layout
        /// <summary>
        /// Each grid gets its content from one row method, and the grids are separated by spacing
        /// markup. The sequence numbers here jump, for example from 27 to 58. The row chain for
        /// each grid uses the numbers in the gap (28 to 57 for liquid funds), so every literal in
        /// these methods is unique. Within any one method the numbers rise. Keep them as fixed
        /// literals when editing, because Blazor's diff matches frames between renders by sequence
        /// number.
        /// </summary>
        private void RenderAssetGrids(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(26);
            // Wrapping the method in a RenderFragment defers it. RenderLiquidFundsRow runs when
            // the MudGrid renders its child content, not during this call.
            builder.AddAttribute(27, StringTable.ChildContentName(), new RenderFragment(RenderLiquidFundsRow));
            builder.CloseComponent();
            builder.AddMarkupContent(58, StringTable.GridSpacing());
            builder.OpenComponent<MudGrid>(59);
            builder.AddAttribute(60, StringTable.ChildContentName(), new RenderFragment(RenderReceivablesRow));
            builder.CloseComponent();
            builder.AddMarkupContent(91, StringTable.GridSpacing());
            builder.OpenComponent<MudGrid>(92);
            builder.AddAttribute(93, StringTable.ChildContentName(), new RenderFragment(RenderStocksRow));
            builder.CloseComponent();
            builder.AddMarkupContent(124, StringTable.GridSpacing());
            builder.OpenComponent<MudGrid>(125);
            builder.AddAttribute(126, StringTable.ChildContentName(), new RenderFragment(RenderOngoingWorkRow));
            builder.CloseComponent();
            builder.AddMarkupContent(157, StringTable.GridSpacing());
            builder.OpenComponent<MudGrid>(158);
            builder.AddAttribute(159, StringTable.ChildContentName(), new RenderFragment(RenderFixedAssetsRow));
            builder.CloseComponent();
            builder.AddMarkupContent(190, StringTable.GridSpacing());
            builder.OpenComponent<MudGrid>(191);
            // The total row comes last and has a different shape from the five editable rows above
            // it.
            builder.AddAttribute(192, StringTable.ChildContentName(), new RenderFragment(RenderTotalAssetsRow));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sets up the two-column shape that each editable row repeats. A label item of width 5
        /// sits beside an item of width 7 that holds the input panel. Together the two widths make
        /// 12.
        /// </summary>
        private void RenderLiquidFundsRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(28);
            builder.AddComponentParameter(29, StringTable.ItemColumnsName(), 5);
            builder.AddAttribute(30, StringTable.ChildContentName(), new RenderFragment(RenderLiquidFundsLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(35, StringTable.ItemSpacing());
            builder.OpenComponent<MudItem>(36);
            builder.AddComponentParameter(37, StringTable.ItemColumnsName(), 7);
            builder.AddAttribute(38, StringTable.ChildContentName(), new RenderFragment(RenderLiquidFundsPaper));
            builder.CloseComponent();
        }

        /// <summary>
        /// Puts the translated row label inside a MudText with body1 typography.
        /// </summary>
        private void RenderLiquidFundsLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(31);
            builder.AddComponentParameter(32, StringTable.TypoName(), Typo.body1);
            builder.AddAttribute(33, StringTable.ChildContentName(), new RenderFragment(RenderLiquidFundsLabelText));
            builder.CloseComponent();
        }

        private void RenderLiquidFundsLabelText(RenderTreeBuilder builder)
        {
            // The untranslated value from StringTable.LiquidFundsLabel() is also the argument that
            // OnLiquidFundsFocusAsync passes to SearchAccountsByLine. Changing this key changes
            // both the label and the search.
            builder.AddContent(34, Translate(StringTable.LiquidFundsLabel()));
        }

        /// <summary>
        /// The input panel is a MudPaper with the panel class and elevation 0, so it is drawn flat
        /// with no shadow.
        /// </summary>
        private void RenderLiquidFundsPaper(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(39);
            builder.AddComponentParameter(40, StringTable.ClassName(), StringTable.PanelClass());
            builder.AddComponentParameter(41, StringTable.ElevationName(), 0);
            builder.AddAttribute(42, StringTable.ChildContentName(), new RenderFragment(RenderLiquidFundsField));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the info button, spacing markup, then the amount text field, in that order
        /// inside the paper.
        /// </summary>
        private void RenderLiquidFundsField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(43);
            builder.AddComponentParameter(44, StringTable.IconName(), StringTable.InfoIcon());
            builder.AddComponentParameter(45, StringTable.ColorName(), Color.Primary);
            builder.AddComponentParameter(46, StringTable.OnClickName(), EventCallback.Factory.Create<MouseEventArgs>(this, OnLiquidFundsFocusAsync));
            // IsDisabled is passed to the button here. The text field call below is not given this
            // flag.
            builder.AddComponentParameter(47, StringTable.DisabledName(), IsDisabled);
            builder.CloseComponent();
            builder.AddMarkupContent(48, StringTable.FieldSpacing());
            // After builder, the helper takes one sequence number (49), then number/value pairs
            // (50 with the label, 51 with the variant, and so on). The typography choice reads
            // UseLargeTypo as it stands: true picks Typo.body1 and false picks Typo.h5. The field
            // shows Model.LiquidFounds, and each change goes through OnLiquidFundsChange, which
            // writes the value back to the same property.
            TypeInference.RenderTextField<string>(builder, 49, 50, StringTable.AmountLabel(), 51, Variant.Outlined, 52, Margin.Dense, 53, IsDense, 54, IsOutlined, 55, UseLargeTypo ? Typo.body1 : Typo.h5, 56, Model.LiquidFounds, 57, EventCallback.Factory.Create<string>(this, OnLiquidFundsChange));
        }

        /// <summary>
        /// Same layout as the liquid funds row, using sequence numbers 61 to 90.
        /// </summary>
        private void RenderReceivablesRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(61);
            builder.AddComponentParameter(62, StringTable.ItemColumnsName(), 5);
            builder.AddAttribute(63, StringTable.ChildContentName(), new RenderFragment(RenderReceivablesLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(68, StringTable.ItemSpacing());
            builder.OpenComponent<MudItem>(69);
            builder.AddComponentParameter(70, StringTable.ItemColumnsName(), 7);
            builder.AddAttribute(71, StringTable.ChildContentName(), new RenderFragment(RenderReceivablesPaper));
            builder.CloseComponent();
        }

        /// <summary>
        /// Label for the receivables row. Its text key is shared with OnReceivablesFocusAsync.
        /// </summary>
        private void RenderReceivablesLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(64);
            builder.AddComponentParameter(65, StringTable.TypoName(), Typo.body1);
            builder.AddAttribute(66, StringTable.ChildContentName(), new RenderFragment(RenderReceivablesLabelText));
            builder.CloseComponent();
        }

        private void RenderReceivablesLabelText(RenderTreeBuilder builder)
        {
            // Translates the key returned by StringTable.ReceivablesLabel(); the focus handler
            // sends the same key untranslated.
            builder.AddContent(67, Translate(StringTable.ReceivablesLabel()));
        }

        /// <summary>
        /// Flat panel (elevation 0) holding the receivables button and field.
        /// </summary>
        private void RenderReceivablesPaper(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(72);
            builder.AddComponentParameter(73, StringTable.ClassName(), StringTable.PanelClass());
            builder.AddComponentParameter(74, StringTable.ElevationName(), 0);
            builder.AddAttribute(75, StringTable.ChildContentName(), new RenderFragment(RenderReceivablesField));
            builder.CloseComponent();
        }

        /// <summary>
        /// The info button runs OnReceivablesFocusAsync, which starts an account search keyed by
        /// the receivables label.
        /// </summary>
        private void RenderReceivablesField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(76);
            builder.AddComponentParameter(77, StringTable.IconName(), StringTable.InfoIcon());
            builder.AddComponentParameter(78, StringTable.ColorName(), Color.Primary);
            builder.AddComponentParameter(79, StringTable.OnClickName(), EventCallback.Factory.Create<MouseEventArgs>(this, OnReceivablesFocusAsync));
            builder.AddComponentParameter(80, StringTable.DisabledName(), IsDisabled);
            builder.CloseComponent();
            builder.AddMarkupContent(81, StringTable.FieldSpacing());
            // Binds Model.Receivables in both directions: the value is shown from the model, and
            // OnReceivablesChange stores edits back into it.
            TypeInference.RenderTextField<string>(builder, 82, 83, StringTable.AmountLabel(), 84, Variant.Outlined, 85, Margin.Dense, 86, IsDense, 87, IsOutlined, 88, UseLargeTypo ? Typo.body1 : Typo.h5, 89, Model.Receivables, 90, EventCallback.Factory.Create<string>(this, OnReceivablesChange));
        }

        /// <summary>
        /// Stocks row, same shape as the liquid funds row, using sequence numbers 94 to 123.
        /// </summary>
        private void RenderStocksRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(94);
            builder.AddComponentParameter(95, StringTable.ItemColumnsName(), 5);
            builder.AddAttribute(96, StringTable.ChildContentName(), new RenderFragment(RenderStocksLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(101, StringTable.ItemSpacing());
            builder.OpenComponent<MudItem>(102);
            builder.AddComponentParameter(103, StringTable.ItemColumnsName(), 7);
            builder.AddAttribute(104, StringTable.ChildContentName(), new RenderFragment(RenderStocksPaper));
            builder.CloseComponent();
        }

        /// <summary>
        /// Label for the stocks row, shown in body1 text.
        /// </summary>
        private void RenderStocksLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(97);
            builder.AddComponentParameter(98, StringTable.TypoName(), Typo.body1);
            builder.AddAttribute(99, StringTable.ChildContentName(), new RenderFragment(RenderStocksLabelText));
            builder.CloseComponent();
        }

        private void RenderStocksLabelText(RenderTreeBuilder builder)
        {
            // The key from StringTable.StocksLabel() is the one OnStocksFocusAsync passes to the
            // search.
            builder.AddContent(100, Translate(StringTable.StocksLabel()));
        }

        private void RenderStocksPaper(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(105);
            builder.AddComponentParameter(106, StringTable.ClassName(), StringTable.PanelClass());
            builder.AddComponentParameter(107, StringTable.ElevationName(), 0);
            builder.AddAttribute(108, StringTable.ChildContentName(), new RenderFragment(RenderStocksField));
            builder.CloseComponent();
        }

        /// <summary>
        /// The info button searches by the stocks label and is turned off while IsDisabled is true.
        /// </summary>
        private void RenderStocksField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(109);
            builder.AddComponentParameter(110, StringTable.IconName(), StringTable.InfoIcon());
            builder.AddComponentParameter(111, StringTable.ColorName(), Color.Primary);
            builder.AddComponentParameter(112, StringTable.OnClickName(), EventCallback.Factory.Create<MouseEventArgs>(this, OnStocksFocusAsync));
            builder.AddComponentParameter(113, StringTable.DisabledName(), IsDisabled);
            builder.CloseComponent();
            builder.AddMarkupContent(114, StringTable.FieldSpacing());
            // Shows Model.Stocks, and OnStocksChange writes each edit back to it.
            TypeInference.RenderTextField<string>(builder, 115, 116, StringTable.AmountLabel(), 117, Variant.Outlined, 118, Margin.Dense, 119, IsDense, 120, IsOutlined, 121, UseLargeTypo ? Typo.body1 : Typo.h5, 122, Model.Stocks, 123, EventCallback.Factory.Create<string>(this, OnStocksChange));
        }

        /// <summary>
        /// Ongoing-work row, same shape as the liquid funds row, using sequence numbers 127 to 156.
        /// </summary>
        private void RenderOngoingWorkRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(127);
            builder.AddComponentParameter(128, StringTable.ItemColumnsName(), 5);
            builder.AddAttribute(129, StringTable.ChildContentName(), new RenderFragment(RenderOngoingWorkLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(134, StringTable.ItemSpacing());
            builder.OpenComponent<MudItem>(135);
            builder.AddComponentParameter(136, StringTable.ItemColumnsName(), 7);
            builder.AddAttribute(137, StringTable.ChildContentName(), new RenderFragment(RenderOngoingWorkPaper));
            builder.CloseComponent();
        }

        private void RenderOngoingWorkLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(130);
            builder.AddComponentParameter(131, StringTable.TypoName(), Typo.body1);
            builder.AddAttribute(132, StringTable.ChildContentName(), new RenderFragment(RenderOngoingWorkLabelText));
            builder.CloseComponent();
        }

        private void RenderOngoingWorkLabelText(RenderTreeBuilder builder)
        {
            // The same key drives the account search in OnOngoingWorkFocusAsync.
            builder.AddContent(133, Translate(StringTable.OngoingWorkLabel()));
        }

        private void RenderOngoingWorkPaper(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(138);
            builder.AddComponentParameter(139, StringTable.ClassName(), StringTable.PanelClass());
            builder.AddComponentParameter(140, StringTable.ElevationName(), 0);
            builder.AddAttribute(141, StringTable.ChildContentName(), new RenderFragment(RenderOngoingWorkField));
            builder.CloseComponent();
        }

        /// <summary>
        /// The button triggers OnOngoingWorkFocusAsync, and the field below is bound to
        /// Model.OngoingWork.
        /// </summary>
        private void RenderOngoingWorkField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(142);
            builder.AddComponentParameter(143, StringTable.IconName(), StringTable.InfoIcon());
            builder.AddComponentParameter(144, StringTable.ColorName(), Color.Primary);
            builder.AddComponentParameter(145, StringTable.OnClickName(), EventCallback.Factory.Create<MouseEventArgs>(this, OnOngoingWorkFocusAsync));
            builder.AddComponentParameter(146, StringTable.DisabledName(), IsDisabled);
            builder.CloseComponent();
            builder.AddMarkupContent(147, StringTable.FieldSpacing());
            // Edits reach Model.OngoingWork through OnOngoingWorkChange.
            TypeInference.RenderTextField<string>(builder, 148, 149, StringTable.AmountLabel(), 150, Variant.Outlined, 151, Margin.Dense, 152, IsDense, 153, IsOutlined, 154, UseLargeTypo ? Typo.body1 : Typo.h5, 155, Model.OngoingWork, 156, EventCallback.Factory.Create<string>(this, OnOngoingWorkChange));
        }

        /// <summary>
        /// Fixed-assets row, the last editable row, using sequence numbers 160 to 189.
        /// </summary>
        private void RenderFixedAssetsRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(160);
            builder.AddComponentParameter(161, StringTable.ItemColumnsName(), 5);
            builder.AddAttribute(162, StringTable.ChildContentName(), new RenderFragment(RenderFixedAssetsLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(167, StringTable.ItemSpacing());
            builder.OpenComponent<MudItem>(168);
            builder.AddComponentParameter(169, StringTable.ItemColumnsName(), 7);
            builder.AddAttribute(170, StringTable.ChildContentName(), new RenderFragment(RenderFixedAssetsPaper));
            builder.CloseComponent();
        }

        private void RenderFixedAssetsLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(163);
            builder.AddComponentParameter(164, StringTable.TypoName(), Typo.body1);
            builder.AddAttribute(165, StringTable.ChildContentName(), new RenderFragment(RenderFixedAssetsLabelText));
            builder.CloseComponent();
        }

        private void RenderFixedAssetsLabelText(RenderTreeBuilder builder)
        {
            // The key from StringTable.FixedAssetsLabel() is shared with OnFixedAssetsFocusAsync.
            builder.AddContent(166, Translate(StringTable.FixedAssetsLabel()));
        }

        private void RenderFixedAssetsPaper(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(171);
            builder.AddComponentParameter(172, StringTable.ClassName(), StringTable.PanelClass());
            builder.AddComponentParameter(173, StringTable.ElevationName(), 0);
            builder.AddAttribute(174, StringTable.ChildContentName(), new RenderFragment(RenderFixedAssetsField));
            builder.CloseComponent();
        }

        /// <summary>
        /// The info button calls OnFixedAssetsFocusAsync, and the text field is bound to
        /// Model.FixedAssets.
        /// </summary>
        private void RenderFixedAssetsField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIconButton>(175);
            builder.AddComponentParameter(176, StringTable.IconName(), StringTable.InfoIcon());
            builder.AddComponentParameter(177, StringTable.ColorName(), Color.Primary);
            builder.AddComponentParameter(178, StringTable.OnClickName(), EventCallback.Factory.Create<MouseEventArgs>(this, OnFixedAssetsFocusAsync));
            builder.AddComponentParameter(179, StringTable.DisabledName(), IsDisabled);
            builder.CloseComponent();
            builder.AddMarkupContent(180, StringTable.FieldSpacing());
            // Edits reach Model.FixedAssets through OnFixedAssetsChange.
            TypeInference.RenderTextField<string>(builder, 181, 182, StringTable.AmountLabel(), 183, Variant.Outlined, 184, Margin.Dense, 185, IsDense, 186, IsOutlined, 187, UseLargeTypo ? Typo.body1 : Typo.h5, 188, Model.FixedAssets, 189, EventCallback.Factory.Create<string>(this, OnFixedAssetsChange));
        }

        /// <summary>
        /// Keeps the 5 and 7 column split. The right column holds h4 text instead of a paper panel,
        /// and it has no info button, so this row offers no account search.
        /// </summary>
        private void RenderTotalAssetsRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(193);
            builder.AddComponentParameter(194, StringTable.ItemColumnsName(), 5);
            builder.AddAttribute(195, StringTable.ChildContentName(), new RenderFragment(RenderTotalAssetsLabel));
            builder.CloseComponent();
            builder.AddMarkupContent(200, StringTable.ItemSpacing());
            builder.OpenComponent<MudItem>(201);
            builder.AddComponentParameter(202, StringTable.ItemColumnsName(), 7);
            builder.AddAttribute(203, StringTable.ChildContentName(), new RenderFragment(RenderTotalAssetsText));
            builder.CloseComponent();
        }

        private void RenderTotalAssetsLabel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(196);
            builder.AddComponentParameter(197, StringTable.TypoName(), Typo.body1);
            builder.AddAttribute(198, StringTable.ChildContentName(), new RenderFragment(RenderTotalAssetsLabelText));
            builder.CloseComponent();
        }

        private void RenderTotalAssetsLabelText(RenderTreeBuilder builder)
        {
            builder.AddContent(199, Translate(StringTable.TotalAssetsLabel()));
        }

        /// <summary>
        /// Wraps the total field in MudText with Typo.h4. This is the only row whose input sits in
        /// larger heading typography rather than in a panel.
        /// </summary>
        private void RenderTotalAssetsText(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(204);
            builder.AddComponentParameter(205, StringTable.TypoName(), Typo.h4);
            builder.AddAttribute(206, StringTable.ChildContentName(), new RenderFragment(RenderTotalAssetsField));
            builder.CloseComponent();
        }

        private void RenderTotalAssetsField(RenderTreeBuilder builder)
        {
            // Uses the adorned helper, which takes different pairs from the other rows. These
            // include Placeholder, a literal true, IsOutlined, a start adornment with
            // StringTable.AdornmentText() in Color.Info, and the value Model.TotalAssets. The
            // methods here write TotalAssets only through OnTotalAssetsChange. None of them sums
            // the other rows into it.
            TypeInference.RenderAdornedTextField<string>(builder, 207, 208, StringTable.AmountLabel(), 209, Variant.Outlined, 210, Margin.Dense, 211, Placeholder, 212, true, 213, IsOutlined, 214, Adornment.Start, 215, StringTable.AdornmentText(), 216, Color.Info, 217, Model.TotalAssets, 218, EventCallback.Factory.Create<string>(this, OnTotalAssetsChange));
        }

        /// <summary>
        /// A single MudCard whose body comes from RenderBalanceSheetCardBody. It uses sequence
        /// numbers 223 onward, after the grid rows.
        /// </summary>
        private void RenderBalanceSheetCard(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCard>(223);
            builder.AddAttribute(224, StringTable.ChildContentName(), new RenderFragment(RenderBalanceSheetCardBody));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the header before the content, separated by spacing markup. The header uses the
        /// same panel class as the asset panels.
        /// </summary>
        private void RenderBalanceSheetCardBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCardHeader>(225);
            // Passes a header attribute whose name and value both come from StringTable.
            builder.AddComponentParameter(226, StringTable.HeaderAttributeName(), StringTable.HeaderAttributeValue());
            builder.AddComponentParameter(227, StringTable.ClassName(), StringTable.PanelClass());
            builder.AddAttribute(228, StringTable.ChildContentName(), new RenderFragment(RenderCardHeader));
            builder.CloseComponent();
            builder.AddMarkupContent(233, StringTable.CardSpacing());
            builder.OpenComponent<MudCardContent>(234);
            // The card content is delegated entirely to RenderExistingBalanceSheet.
            builder.AddAttribute(235, StringTable.ChildContentName(), new RenderFragment(RenderExistingBalanceSheet));
            builder.CloseComponent();
        }

        /// <summary>
        /// The header title is rendered as Typo.h6 text.
        /// </summary>
        private void RenderCardHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(229);
            builder.AddComponentParameter(230, StringTable.TypoName(), Typo.h6);
            builder.AddAttribute(231, StringTable.ChildContentName(), new RenderFragment(RenderBalanceSheetCardTitle));
            builder.CloseComponent();
        }

        private void RenderBalanceSheetCardTitle(RenderTreeBuilder builder)
        {
            // The title is translated at render time, so it follows whatever Translate returns for
            // the key on each render.
            builder.AddContent(232, Translate(StringTable.CardTitle()));
        }
        #endregion
        #region # 2. Event Handlers
        /// <summary>
        /// Each focus handler passes its row's raw StringTable label key, not the translated text,
        /// to SearchAccountsByLine and returns that call's task. Because the callbacks are created
        /// with this as receiver, the page re-renders after the task finishes.
        /// </summary>
        private Task OnLiquidFundsFocusAsync() => SearchAccountsByLine(StringTable.LiquidFundsLabel());
        private Task OnReceivablesFocusAsync() => SearchAccountsByLine(StringTable.ReceivablesLabel());
        private Task OnStocksFocusAsync() => SearchAccountsByLine(StringTable.StocksLabel());
        private Task OnOngoingWorkFocusAsync() => SearchAccountsByLine(StringTable.OngoingWorkLabel());
        private Task OnFixedAssetsFocusAsync() => SearchAccountsByLine(StringTable.FixedAssetsLabel());
        #endregion
        #region # 6. Form Methods
        /// <summary>
        /// Stores the field text as given, with no parsing or validation, so empty or non-numeric
        /// input lands in the model as is. The EventCallback targets this component, so the
        /// component re-renders after each change and the field shows the stored value.
        /// </summary>
        private void OnLiquidFundsChange(string value) => Model.LiquidFounds = value;
        private void OnReceivablesChange(string value) => Model.Receivables = value;
        private void OnStocksChange(string value) => Model.Stocks = value;
        private void OnOngoingWorkChange(string value) => Model.OngoingWork = value;
        private void OnFixedAssetsChange(string value) => Model.FixedAssets = value;
        /// <summary>
        /// TotalAssets is set from its own field the same way as the editable rows, through this
        /// direct assignment.
        /// </summary>
        private void OnTotalAssetsChange(string value) => Model.TotalAssets = value;
        #endregion
    }
}
