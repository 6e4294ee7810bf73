/*
 * Builds the PCD management page's UI by hand with a RenderTreeBuilder, with one render method per
 * section: header, license input, status alert, action buttons and the accounts grid.
 * RenderActions wraps RenderActionButtons in a full-width grid item. RenderAccounts hands
 * RenderToolbar, RenderColumns and RenderPager to the data grid as render fragments. All of these
 * read component state held elsewhere in the partial class: status flags, status message, loading
 * flags, search text and paging values. The two-way bindings write user edits back into those
 * fields through inferred event callbacks, so the next render picks up the new values. Each
 * builder call carries a fixed sequence number that Blazor's diff uses to match frames between
 * renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Resources;

namespace zalvoTro.PCD.Pages
{
    public partial class PcdPage : ComponentBase, IDisposable
    {
        /// <summary>
        /// Emits the page title as body text, passing the English phrase through Translate so the
        /// visible label follows the current language.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(1209);
            builder.AddComponentParameter(1210, "Typo", Typo.body1);
            builder.AddAttribute(1211, "ChildContent", new RenderFragment(content => content.AddContent(1212, Translate("Plugin PCD Management"))));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the license input, a static markup block and a hint line beneath it.
        /// </summary>
        private void RenderLicenseField(RenderTreeBuilder builder)
        {
            // Two-way binds Model.License: the current value goes in, and the inferred callback
            // stores each edit back into Model.License. Creating the EventCallback with this as
            // receiver makes the component re-render after the assignment.
            TypeInference.RenderLicenseTextField(builder, 1217, 1218, Variant.Outlined, 1219, Margin.Dense, 1220, true, 1221, true, 1222, Model.License, 1223,
                EventCallback.Factory.Create<string>(this, RuntimeHelpers.CreateInferredEventCallback(this, value => Model.License = value, Model.License)));
            builder.AddMarkupContent(1224, StringTable.LicenseFieldMarkup());
            builder.OpenComponent<MudText>(1225);
            builder.AddComponentParameter(1226, "Typo", Typo.subtitle2);
            // GetLicenseHint is called inside the fragment, so the hint is recomputed on every
            // render rather than captured once.
            builder.AddAttribute(1227, "ChildContent", new RenderFragment(content => content.AddContent(1228, GetLicenseHint())));
            builder.CloseComponent();
        }

        /// <summary>
        /// Chooses one alert from three flags. If hasStatus is false, the validation-failure alert
        /// shows. If it is true, isError is checked before isWarning, so hasStatus=true,
        /// isError=true, isWarning=true yields only the error alert. If hasStatus is true and
        /// neither flag is set, nothing is rendered.
        /// </summary>
        private void RenderStatus(RenderTreeBuilder builder)
        {
            if (hasStatus)
            {
                if (isError)
                {
                    // Error alert text is the translated label, then
                    // StringTable.StatusSeparator(), then statusMessage; the warning and
                    // validation alerts below repeat this three-part layout.
                    builder.OpenComponent<MudAlert>(1232);
                    builder.AddComponentParameter(1233, "Severity", Severity.Error);
                    builder.AddAttribute(1234, "ChildContent", new RenderFragment(content =>
                    {
                        content.AddContent(1235, Translate("LABEL_ERROR"));
                        content.AddContent(1236, StringTable.StatusSeparator());
                        content.AddContent(1237, statusMessage);
                    }));
                    builder.CloseComponent();
                    // Returning here is what stops the warning alert from rendering as well when
                    // both isError and isWarning are set.
                    return;
                }
                if (isWarning)
                {
                    builder.OpenComponent<MudAlert>(1238);
                    builder.AddComponentParameter(1239, "Severity", Severity.Warning);
                    builder.AddComponentParameter(1240, "Variant", Variant.Outlined);
                    builder.AddAttribute(1241, "ChildContent", new RenderFragment(content =>
                    {
                        content.AddContent(1242, Translate("_connectFail"));
                        content.AddContent(1243, StringTable.StatusSeparator());
                        content.AddContent(1244, statusMessage);
                    }));
                    builder.CloseComponent();
                }
            }
            else
            {
                // Any render without a status falls into this branch, so statusMessage is shown
                // after the validation-failure label even if it is empty.
                builder.OpenComponent<MudAlert>(1245);
                builder.AddComponentParameter(1246, "Severity", Severity.Error);
                builder.AddComponentParameter(1247, "Variant", Variant.Outlined);
                builder.AddAttribute(1248, "ChildContent", new RenderFragment(content =>
                {
                    content.AddContent(1249, Translate("_validationFail"));
                    content.AddContent(1250, StringTable.StatusSeparator());
                    content.AddContent(1251, statusMessage);
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Places the action buttons inside a MudGrid with a single item.
        /// </summary>
        private void RenderActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(1256);
            builder.AddAttribute(1257, "ChildContent", new RenderFragment(grid =>
            {
                grid.OpenComponent<MudItem>(1258);
                grid.AddComponentParameter(1259, "xs", 12);
                // xs 12 spans the whole 12-column grid row on every breakpoint; the method group
                // RenderActionButtons is passed directly as that item's content.
                grid.AddAttribute(1260, "ChildContent", new RenderFragment(RenderActionButtons));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderActionButtons(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(1261, StringTable.ActionsMarkup());
            // The full-width primary button appears only when showPrimaryAction is set, and
            // clicking it runs RefreshProperties.
            if (showPrimaryAction)
            {
                builder.OpenComponent<MudButton>(1262);
                builder.AddComponentParameter(1263, "Variant", Variant.Filled);
                builder.AddComponentParameter(1264, "Color", Color.Success);
                builder.AddComponentParameter(1265, "FullWidth", true);
                builder.AddComponentParameter(1266, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshProperties));
                builder.AddComponentParameter(1267, StringTable.ImportButtonAttribute(), StringTable.ImportButtonAttributeValue());
                builder.AddComponentParameter(1268, "StartIcon", Icons.Material.Filled.CloudUpload);
                // Disabled is the negation of hasStatus, the same flag that makes RenderStatus
                // show the validation-failure alert, so the button cannot be clicked while that
                // alert is visible.
                builder.AddComponentParameter(1269, "Disabled", !hasStatus);
                builder.AddAttribute(1270, "ChildContent", new RenderFragment(content => content.AddContent(1271, Translate("PCD Client License"))));
                builder.CloseComponent();
            }
            // showAdvanced adds two more buttons, one wired to ResetToAmountsModeAsync and one to
            // Update, with a line break between them.
            if (showAdvanced)
            {
                builder.OpenComponent<MudButton>(1272);
                builder.AddComponentParameter(1273, "Variant", Variant.Filled);
                builder.AddComponentParameter(1274, "Color", Color.Info);
                builder.AddComponentParameter(1275, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetToAmountsModeAsync));
                builder.AddComponentParameter(1276, "StartIcon", Icons.Material.Filled.Close);
                builder.AddAttribute(1277, "ChildContent", new RenderFragment(content => content.AddContent(1278, Translate("Uninstall"))));
                builder.CloseComponent();
                builder.AddMarkupContent(1279, "<br />");
                builder.OpenComponent<MudButton>(1280);
                builder.AddComponentParameter(1281, "Variant", Variant.Filled);
                builder.AddComponentParameter(1282, "Color", Color.Error);
                builder.AddComponentParameter(1283, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Update));
                builder.AddComponentParameter(1284, "StartIcon", StringTable.UpdateIcon());
                builder.AddAttribute(1285, "ChildContent", new RenderFragment(content => content.AddContent(1286, Translate("Update"))));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Renders the accounts area inside one wrapping div. While isLoading is set, it shows
        /// loadingText with an indeterminate spinner. When not loading and accountList is non-null,
        /// it shows a tooltip refresh icon and the data grid. The Refresh button at the bottom is
        /// emitted in every case, including while loading and when accountList is null.
        /// </summary>
        private void RenderAccounts(RenderTreeBuilder builder)
        {
            builder.OpenElement(1295, "div");
            builder.AddAttribute(1296, StringTable.ContainerAttribute(), StringTable.ContainerAttributeValue());
            if (isLoading)
            {
                builder.OpenComponent<MudText>(1297);
                builder.AddComponentParameter(1298, "Typo", Typo.h6);
                builder.AddAttribute(1299, "ChildContent", new RenderFragment(content => content.AddContent(1300, loadingText)));
                builder.CloseComponent();
                builder.AddMarkupContent(1301, StringTable.SectionMarkup());
                builder.OpenComponent<MudProgressCircular>(1302);
                builder.AddComponentParameter(1303, "Indeterminate", true);
                builder.CloseComponent();
            }
            else if (accountList != null)
            {
                builder.OpenComponent<MudTooltip>(1304);
                builder.AddComponentParameter(1305, "Text", Translate("Refresh"));
                builder.AddAttribute(1306, "ChildContent", new RenderFragment(content =>
                {
                    content.OpenComponent<MudIconButton>(1307);
                    content.AddComponentParameter(1308, "Icon", Icons.Material.Filled.Refresh);
                    content.AddComponentParameter(1309, "Color", Color.Default);
                    content.AddComponentParameter(1310, "Size", Size.Small);
                    content.AddComponentParameter(1311, "aria-label", "Refresh");
                    content.AddComponentParameter(1312, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Refresh));
                    content.CloseComponent();
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(1313, StringTable.SectionMarkup());
                // The branch is entered on accountList being non-null, while the grid's rows come
                // from the accounts field.
                builder.OpenComponent<MudDataGrid<AccountDto>>(1314);
                builder.AddComponentParameter(1315, "Items", accounts);
                builder.AddComponentParameter(1316, StringTable.GridOption1(), true);
                builder.AddComponentParameter(1317, StringTable.GridOption2(), true);
                builder.AddComponentParameter(1318, StringTable.GridOption3(), true);
                builder.AddComponentParameter(1319, StringTable.GridOption4(), true);
                builder.AddComponentParameter(1320, StringTable.GridOption5(), true);
                builder.AddComponentParameter(1321, "ColumnResizeMode", ResizeMode.Container);
                builder.AddComponentParameter(1322, StringTable.GridOption6(), true);
                builder.AddComponentParameter(1323, StringTable.GridOption7(), true);
                builder.AddComponentParameter(1324, StringTable.GridOption8(), false);
                builder.AddComponentParameter(1325, "FilterMode", DataGridFilterMode.Simple);
                builder.AddComponentParameter(1326, StringTable.GridOption9(), true);
                // GetQuickFilter is evaluated on each render, so the filter handed to the grid
                // tracks state changed since the last render, such as searchText.
                builder.AddComponentParameter(1327, "QuickFilter", GetQuickFilter());
                // The jumps in sequence numbers between these fragment attributes (1328, 1345,
                // 1378) leave the numbers in each gap to the frames that RenderToolbar,
                // RenderColumns and RenderPager emit.
                builder.AddAttribute(1328, "ToolBarContent", new RenderFragment(RenderToolbar));
                builder.AddAttribute(1345, "Columns", new RenderFragment(RenderColumns));
                builder.AddAttribute(1378, "PagerContent", new RenderFragment(RenderPager));
                builder.AddComponentParameter(1383, "RowsPerPage", pageSize);
                // Binds RowsPerPage both ways. Picking 20 in the pager's size options stores 20 in
                // pageSize, and the next render passes 20 back to the grid.
                builder.AddComponentParameter(1384, "RowsPerPageChanged", RuntimeHelpers.CreateInferredEventCallback(this, value => pageSize = value, pageSize));
                builder.AddComponentParameter(1385, "CurrentPage", currentPage);
                // currentPage is bound the same way, so the page the user moves to survives
                // re-renders instead of being reset to the field's old value.
                builder.AddComponentParameter(1386, "CurrentPageChanged", RuntimeHelpers.CreateInferredEventCallback(this, value => currentPage = value, currentPage));
                // dataGrid is assigned only when this branch renders the grid; before the first
                // such render it keeps whatever value the field already had.
                builder.AddComponentReferenceCapture(1387, reference => dataGrid = (MudDataGrid<AccountDto>)reference);
                builder.CloseComponent();
            }
            builder.OpenComponent<MudButton>(1388);
            builder.AddComponentParameter(1389, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Refresh));
            builder.AddComponentParameter(1390, StringTable.RefreshButtonAttribute(), StringTable.RefreshButtonAttributeValue());
            builder.AddComponentParameter(1391, "Color", Color.Error);
            builder.AddComponentParameter(1392, "Variant", Variant.Filled);
            builder.AddComponentParameter(1393, "StartIcon", Icons.Material.Filled.Refresh);
            builder.AddAttribute(1394, "ChildContent", new RenderFragment(content => content.AddContent(1395, Translate("Refresh"))));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Toolbar layout is a title, a MudSpacer that pushes the search box to the right, and the
        /// search box itself.
        /// </summary>
        private void RenderToolbar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudText>(1329);
            builder.AddComponentParameter(1330, "Typo", Typo.h6);
            builder.AddAttribute(1331, "ChildContent", new RenderFragment(content => content.AddContent(1332, titleText)));
            builder.CloseComponent();
            builder.AddMarkupContent(1333, StringTable.Spacing());
            builder.OpenComponent<MudSpacer>(1334);
            builder.CloseComponent();
            builder.AddMarkupContent(1335, StringTable.Spacing());
            // The search box binds searchText both ways. Each edit assigns the field and triggers
            // a re-render, which in turn re-evaluates GetQuickFilter for the grid.
            TypeInference.RenderSearchTextField(builder, 1336, 1337, Translate("Search"), 1338, Adornment.Start, 1339, true, 1340, Icons.Material.Filled.Search, 1341, Size.Medium, 1342, "mt-0", 1343, searchText, 1344,
                EventCallback.Factory.Create<string>(this, RuntimeHelpers.CreateInferredEventCallback(this, value => searchText = value, searchText)));
        }

        /// <summary>
        /// The order of these calls sets the column order left to right. Each column binds one
        /// string property of AccountDto, and its header comes from Translate applied to a short
        /// key.
        /// </summary>
        private void RenderColumns(RenderTreeBuilder builder)
        {
            TypeInference.RenderPropertyColumn<AccountDto, string>(builder, 1346, default!, 1347, x => x.AccountNumber, 1348, Translate("KTO"));
            builder.AddMarkupContent(1349, StringTable.Spacing());
            TypeInference.RenderPropertyColumn<AccountDto, string>(builder, 1350, default!, 1351, x => x.Name, 1352, Translate("TX1"));
            builder.AddMarkupContent(1353, StringTable.Spacing());
            TypeInference.RenderPropertyColumn<AccountDto, string>(builder, 1354, default!, 1355, x => x.Period2, 1356, Translate("PNC"));
            builder.AddMarkupContent(1357, StringTable.Spacing());
            TypeInference.RenderPropertyColumn<AccountDto, string>(builder, 1358, default!, 1359, x => x.Date, 1360, Translate("DAT"));
            builder.AddMarkupContent(1361, StringTable.Spacing());
            TypeInference.RenderPropertyColumn<AccountDto, string>(builder, 1362, default!, 1363, x => x.Amount, 1364, Translate("BEL"));
            builder.AddMarkupContent(1366, StringTable.Spacing());
            TypeInference.RenderPropertyColumn<AccountDto, string>(builder, 1367, default!, 1368, x => x.CostCenter, 1369, Translate("KST"));
            builder.AddMarkupContent(1370, StringTable.Spacing());
            TypeInference.RenderPropertyColumn<AccountDto, string>(builder, 1371, default!, 1372, x => x.Project2, 1373, Translate("PRO"));
            builder.AddMarkupContent(1374, StringTable.Spacing());
            TypeInference.RenderPropertyColumn<AccountDto, string>(builder, 1375, default!, 1376, x => x.Extra2, 1377, Translate("EXT"));
        }

        /// <summary>
        /// Pager shown under the grid; RowsPerPage and CurrentPage changes it makes flow through
        /// the bindings in RenderAccounts.
        /// </summary>
        private void RenderPager(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDataGridPager<AccountDto>>(1379);
            // MudBlazor substitutes the placeholders, so with 57 rows, page size 10 and the second
            // page, the text reads 11-20 / 57. The format goes through Translate so its wording
            // can differ per language.
            builder.AddComponentParameter(1380, "InfoFormat", Translate("{first_item}-{last_item} / {all_items}"));
            builder.AddComponentParameter(1381, "RowsPerPageString", Translate("RowsPerPageString"));
            // These are the only page sizes the user can pick; a choice is written to pageSize
            // through the RowsPerPageChanged binding.
            builder.AddComponentParameter(1382, "PageSizeOptions", new int[] { 5, 10, 20, 50, 100 });
            builder.CloseComponent();
        }
    }
}
