using zalvoTro.Report.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Text.Json;
namespace zalvoTro.Report.Pages;

public partial class Report_Settings : ComponentBase
{
}
