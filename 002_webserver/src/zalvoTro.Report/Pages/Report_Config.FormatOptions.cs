/*
 * Holds the format choices, base report and generator options used by the Report_Config page.
 * InitReportOptionsAsync turns on bold headers and column aliasing in the shared options object
 * and replaces baseReport with ReportDefinition.Default. Until it runs, baseReport is a freshly
 * constructed definition and options keeps its default settings.
 */
using zalvoTro.Report.Models;
using MudBlazor;
using Microsoft.AspNetCore.Components.Web;
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using zalvoTro.Report.Helpers;
using static AlriTec.ReportGenerator;
using Microsoft.AspNetCore.Components.Forms;

namespace zalvoTro.Report.Pages
{
    [Authorize]
    public partial class Report_Config : IDisposable
    {
        /// <summary>
        /// Each entry pairs a stored Value with help text; Text substitutes custom text, while the
        /// others put a sum of one KD column into the KD3 output columns.
        /// </summary>
        List<FormatOption> _formatOptions = new List<FormatOption>()
        {
            new() { Value = "Text", Description = "Replaces the value in the cell with a custom text in the OUTPUT columns (A, B and C) of the KD3 tab." },
            new() { Value = "Nette", Description = "[Nette] Outputs the SUM of the KD5 values in the OUTPUT columns of KD3." },
            new() { Value = "Brutto", Description = "[Brutto] Outputs the SUM of the KD6 values in the OUTPUT columns of KD3." },
            new() { Value = "Netto Betrag", Description = "[Netto Betrag] Outputs the SUM of the KD9 values in the OUTPUT columns of KD3." },
            new() { Value = "Netto Steuer", Description = "[Netto Steuer] Outputs the SUM of the KD10 values in the OUTPUT columns of KD3." },
            new() { Value = "Brutto Betrag", Description = "[Brutto Betrag] Outputs the SUM of the KD8 values in the OUTPUT columns of KD3." },
            new() { Value = "Brutto Steuer", Description = "[Brutto Steuer] Outputs the SUM of the KD3 values in the OUTPUT columns of KD3." }
        };

        ReportDefinitions report => _reportDefinitions;
        /// <summary>
        /// The initializer only keeps this non-null until InitReportOptionsAsync overwrites it.
        /// </summary>
        ReportDefinition baseReport = new ReportDefinition();

        ReportGeneratorOptions options = new ReportGeneratorOptions();

        /// <summary>
        /// default! silences the nullable warning; the field stays null until a form is assigned to
        /// it.
        /// </summary>
        MudForm form = default!;

        private async Task InitReportOptionsAsync()
        {
            options.BoldHeaders = true;
            options.AliasColumns = true;

            baseReport = ReportDefinition.Default;
        }

        /// <summary>
        /// For example, Combine("Netto", "Sum") returns "Netto (Sum)".
        /// </summary>
        private string Combine(string str1, string str2) => $"{str1} ({str2})";
    }
}
