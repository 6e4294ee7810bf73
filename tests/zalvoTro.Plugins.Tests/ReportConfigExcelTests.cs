/*
 * Builds a small definition workbook in memory with ClosedXML, uploads it through the
 * configuration page's second file input and checks the mapping rows it becomes. It uses
 * OpenAsync, SelectReportAsync and Rows from the other parts of ReportConfigTests, and it needs a
 * selected report because the mapping table is shown only then.
 */
using Bunit;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Components.Forms;
using Xunit;

namespace zalvoTro.Plugins.Tests;

/// <summary>The configuration page's "Rows from Excel definitions": a definition workbook becomes mapping rows.</summary>
public partial class ReportConfigTests
{
    [Fact]
    public async Task LoadsMappingRowsFromAnExcelDefinitionWorkbook()
    {
        var page = await OpenAsync();
        await SelectReportAsync(page, "01-KTL");   // the mapping table shows with a selected report
        // Rows already present are counted so the checks below look only at rows added by the
        // upload.
        var before = Rows(page).Count;
        using var workbook = new XLWorkbook();
        var sheet = workbook.AddWorksheet("Report");
        // Three definitions: a cell with a value, a cell whose comment becomes its description,
        // and a merged range C6:D6 that becomes one row.
        sheet.Cell("B3").Value = "01-PF";
        sheet.Cell("A6").Value = "Account";
        sheet.Cell("A6").GetComment().AddText("Account number");
        sheet.Cell("C6").Value = "Name";
        sheet.Range("C6:D6").Merge();
        using var bytes = new MemoryStream();
        workbook.SaveAs(bytes);

        // The page has more than one InputFile, and index 1 is the Excel picker; reordering the
        // inputs in the markup changes this index.
        var excel = page.FindComponents<InputFile>()[1];   // the picker behind "Rows from Excel definitions"
        await page.InvokeAsync(() => excel.UploadFiles(InputFileContent.CreateFromBinary(bytes.ToArray(), "definitions.xlsx")));

        // The upload is handled asynchronously, so the test polls for up to ten seconds until the
        // three new rows appear after the existing ones.
        await page.WaitForAssertionAsync(() => Assert.Equal(before + 3, Rows(page).Count), TimeSpan.FromSeconds(10));
        var rows = Rows(page).Skip(before).ToList();
        // The merged range is listed as both of its cells, and its last cell D6 is kept in
        // RangeMax.
        Assert.Equal(["B3", "A6", "C6,D6"], rows.Select(r => r.CELL));
        // A cell with a comment takes the comment as its description, while the others take the
        // cell value.
        Assert.Equal(["01-PF", "Account number", "Name"], rows.Select(r => r.Description));
        Assert.Equal("D6", rows[2].RangeMax);
        Assert.All(rows, r => Assert.Equal("definitions.xlsx", r.Source));
        // The new description must also reach a rendered input value, not just the row objects.
        page.WaitForAssertion(() => Assert.Contains("value=\"Account number\"", page.Markup));
    }
}
