using AlriTec.ReportGenerator;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Text.Json;
using System.Text.Json.Serialization;
using zalvoTro.Report.Models;

namespace zalvoTro.Report.Pages
{
    [Route("/Report")]
    public partial class Report
    {
    }
}
