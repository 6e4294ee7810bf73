/*
 * Handles tree-node selection and a few toolbar actions for the report configuration page.
 * Selecting a node loads its children once, merges them into the existing tree, re-sorts them and
 * marks the node as loaded, with the loading flag and status text set around the fetch. Other
 * handlers download a registry file through JavaScript interop, remove a file entry from the
 * stored reports and save them, and reset dialog answers to their defaults after a confirmation.
 */
namespace zalvoTro.Report.Pages;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using MudBlazor;
using System.Linq;
using Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using static AlriTec.ReportGenerator;

using static ReportConfigStrings;


public partial class Report_Config : ComponentBase
{
    async Task OnNodeSelected(ReportNode node)
    {
        Console.WriteLine(TreeStrings.NodeSelected + node.NodeId + TreeStrings.Space + node.Name + TreeStrings.ParentStart + node.ParentId + TreeStrings.ParentEnd);

        // The two root nodes are ignored entirely, so the current selection stays as it was.
        if (node.NodeId.Equals(TreeStrings.DataSetsRootId) || node.NodeId.Equals(TreeStrings.AllReportsRootId))
        {
            return;
        }

        // The selection is recorded before the loaded check, so choosing an already loaded node
        // only re-renders.
        this._selectedNode = this.selectedTreeNode = node;
        this.selectedReport = null;

        if (node.ChildrenLoaded)
        {
            await this.InvokeAsync(this.StateHasChanged);
            return;
        }

        // The loading state is rendered before the fetch is awaited so the indicator shows during
        // the request.
        this.SetLoading(true);
        statusText = Translate(TreeStrings.LoadingKey);
        await this.InvokeAsync(this.StateHasChanged);

        if (node.NodeId.StartsWith(TreeStrings.HashPrefix) || node.NodeId.StartsWith(TreeStrings.TildePrefix))
        {
            // Nodes whose id starts with either prefix load through their parent from menus, so
            // the merge and the ChildrenLoaded flag below apply to that parent.
            node = this.GetNode(menus, node.ParentId);
        }

        var loadedNodes = await this.LoadChildrenAsync(node.NodeId);
        var loadedList = loadedNodes.ToList();

        // Report children act as containers: a loaded entry whose Id matches a report inside one
        // replaces it in place and takes that container as parent, and other entries join node
        // unless a child with the same Id and FileName exists.
        var reportParents = node.Children.Where(child => child.IsReport).ToList();

        if (reportParents.Any())
        {
            foreach (var loaded in loadedList)
            {
                bool replaced = false;
                foreach (var parent in reportParents)
                {
                    var existing = parent.Children.FirstOrDefault(child => child.IsReport && child.Id == loaded.Id);
                    if (existing != null)
                    {
                        var index = parent.Children.IndexOf(existing);
                        parent.Children[index] = loaded;
                        loaded.ParentId = parent.NodeId;
                        replaced = true;
                        this.SortNode(parent);
                        // A loaded entry replaces a report in the first matching container only.
                        break;
                    }
                }

                if (!replaced && !node.Children.Any(child => child.Id == loaded.Id && child.FileName == loaded.FileName))
                {
                    node.Children.Add(loaded);
                    this.SortNode(node);
                }
            }

            foreach (var parent in reportParents)
            {
                // After merging, containers keep only report children.
                parent.Children.RemoveAll(child => !child.IsReport);
            }
            
            // Keys pair each contained report's Id, and its NodeId when set, with its FileName
            // (null becomes empty). For example, a report with Id "5" and no file name gives ("5",
            // ""), so a non-report child of node with Id "5" and no file name is removed below.
            var reportKeys = new HashSet<(string, string)>();
            foreach (var parent in reportParents)
            {
                foreach (var report in parent.Children.Where(child => child.IsReport))
                {
                    reportKeys.Add((report.Id, report.FileName ?? string.Empty));
                    if (!string.IsNullOrEmpty(report.NodeId))
                    {
                        reportKeys.Add((report.NodeId, report.FileName ?? string.Empty));
                    }
                }
            }

            node.Children.RemoveAll(child => !child.IsReport && reportKeys.Contains((child.Id, child.FileName ?? string.Empty)));

            foreach (var parent in reportParents)
            {
                // The first key is ChildId, else Id parsed as an integer, else int.MaxValue: Id
                // "12" sorts as 12 and Id "abc" goes last. Non-reports come before reports because
                // false sorts before true.
                parent.Children = parent.Children
                   .OrderBy(child => child.ChildId ?? (int.TryParse(child.Id, out var id) ? id : int.MaxValue))
                   .ThenBy(child => child.IsReport)
                   .ThenBy(child => child.ASP_ID ?? int.MaxValue)
                   .ThenBy(child => child.Id)
                   .ThenBy(child => child.Order)
                   .ToList();
            }
            
            node.Children = node.Children
                   .OrderBy(child => child.ChildId ?? (int.TryParse(child.Id, out var id) ? id : int.MaxValue))
                   .ThenBy(child => child.IsReport)
                   .ThenBy(child => child.ASP_ID ?? int.MaxValue)
                   .ThenBy(child => child.Id)
                   .ThenBy(child => child.Order)
                   .ToList();
        }
        else
        {
            foreach (var loaded in loadedList)
            {
                if (!node.Children.Any(child => child.Id == loaded.Id && child.FileName == loaded.FileName))
                {
                    node.Children.Add(loaded);
                }
            }

            // With no report containers, config folders follow other children that share the first
            // key, and Order is compared before Id.
            node.Children = node.Children
                .OrderBy(child => child.ChildId ?? (int.TryParse(child.Id, out var id) ? id : int.MaxValue))
                .ThenBy(child => child.Type == ReportNode.TYPE_CONFIG_FOLDER)
                .ThenBy(child => child.Order)
                .ThenBy(child => child.Id)
                .ThenBy(child => child.ASP_ID ?? int.MaxValue)
                .ToList();
        }

        // The flag makes later selections of this node skip the reload.
        node.ChildrenLoaded = true;
        this.SetLoading(false);
        statusText = NoStatusText();
        await this.InvokeAsync(this.StateHasChanged);

    }


    async Task OpenMapInFile()
    {
        // The plugin path and registry file name are combined and fetched through the HTTP client.
        string filePath = Path.Combine(AppHelper.PluginPath, RegistryFile);

        try
        {
            var bytes = await _httpClient.GetByteArrayAsync(filePath);

            if (bytes != null && bytes.Length > 0)
            {
                // The bytes go to the JavaScript download function as base64. Empty content raises
                // a warning, and any exception shows its message as an error.
                string base64 = Convert.ToBase64String(bytes);
                await JSRuntime.InvokeVoidAsync(DownloadBase64Function, base64, RegistryDownloadName);
            }
            else
            {
                SnackbarRef.Add(this.Translate(TextKeys.NoFile), Severity.Warning);
            }
        }
        catch (Exception ex)
        {
            SnackbarRef.Add(ex.Message, Severity.Error);
        }
    }


    public async Task HandleImageclick()
    {
        try
        {
            // Any exception from the script call is caught and ignored.
            await JSRuntime.InvokeVoidAsync(OpenFileFunction);
        }
        catch
        {
        }
    }

    async Task DeleteMapConfig(string filePath, ReportNode node)
    {
        // The stored reports are reloaded, and the entry is looked up by the node's ParentId. The
        // file with a matching path is removed, and the whole report goes once it has no files
        // left.
        var wrapper = await LoadReportsAsync();

        string parentId = node.ParentId;
        if (wrapper.Reports.TryGetValue(parentId, out var report))
        {
            var entry = report.Files.FirstOrDefault(file => file.Path == filePath);
            if (entry != null)
            {
                report.Files.Remove(entry);
                if (report.Files.Count == 0)
                {
                    wrapper.Reports.Remove(parentId);
                }
            }
        }

        // The wrapper is saved and the report list rebuilt by name even when nothing matched.
        await SaveReportsAsync(wrapper);
        
        this._reports = wrapper.Reports.Values.OrderBy(info => info.Name).ToList();
    }

    async Task ResetAnswers()
    {
        // Only an explicit true from the message box proceeds. A false or null result leaves every
        // answer unchanged.
        if (await DialogService.ShowMessageBox(this.Translate(TextKeys.ResetAnswersTitle), (MarkupString)this.Translate(TextKeys.ResetAnswersQuestion), this.Translate(TextKeys.Yes), this.Translate(TextKeys.No), null, new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.Large }) == true)
        {
            foreach (var dialog in _reportModel.Dialog)
            {
                // Locked questions and questions without a stored default keep their current
                // answer.
                if (!IsAnswerLocked(dialog.Question) && _defaultAnswers.TryGetValue(dialog.Question, out var answer))
                {
                    dialog.Answer = answer;
                }
            }

            await this.InvokeAsync(this.StateHasChanged);
            SnackbarRef.Add(this.Translate(TextKeys.ResetAnswersDone), Severity.Info);
        }
    }
}
