/*
 * Holds state fields for an authorized Blazor page component that configures reports, including
 * the loaded report definitions and which dialog and extra page are selected for editing.
 */
using System;
using System.Collections.Generic;
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace zalvoTro.Report.Pages
{
    [Authorize]
    public partial class Report_Config : ComponentBase, IDisposable
    {
        private string? _selectedDate;
        
        private ReportInfo? info;
        private bool isLoading;
        private string reportName = "";
        /// <summary>
        /// Starts as an empty list, so it is not null before any definitions are loaded.
        /// </summary>
        private List<AlriTec.ReportGenerator.ReportDefinition> reports = new();

        private AlriTec.ReportGenerator.ReportDialog? _editingDialog { get; set; }
        private int _editingDialogNumber = 0;
        private int _selectedExtraPageIndex = 0;
    }
}
