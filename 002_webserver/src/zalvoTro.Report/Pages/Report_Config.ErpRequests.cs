/*
 * Loads report data from the backend through short-lived sessions. Each method posts to the
 * session-creation endpoint, opens a GarpSocket with the returned session id and the company id,
 * does its work through a ReportGenerator, a GarpSystem or the socket itself, and then deletes the
 * session. Fetch_Datas fills the folders in menus with group nodes and leaf report ids.
 * LoadReportLayoutAsync stores _reportDefinitions and clears the loading flag. DialogAccessValue
 * fetches a data set for the settings modal. All three write to the shared _sessioninfo field, and
 * each call replaces it.
 */
using System.Net.Http.Json;
using AlriTec;
using Plugin.Shared;
using static AlriTec.ReportGenerator;

namespace zalvoTro.Report.Pages;

public partial class Report_Config
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage
        ("Microsoft.Performance", "CA1814: Avoid jagged arrays.", Justification = "<Pending>")]
    private async Task Fetch_Datas()
    {
        // Starts from an empty DTO, so a failed request leaves an empty SessionId and the check
        // below returns before any socket is opened.
        this._sessioninfo = new SessionDto();

        try
        {
            HttpResponseMessage response = await this.AppPluginService.ApiHttpClient.PostAsync("api/Authentication/CreateSession",
                new StringContent(string.Empty, System.Text.Encoding.UTF8, "application/json"));

            // A non-success status throws here, and the catch logs the message and goes on with
            // the empty DTO.
            response.EnsureSuccessStatusCode();

            if (!response.IsSuccessStatusCode)
            {
                string error = await response.Content.ReadAsStringAsync();
                throw new Exception($"Login failed: {response.StatusCode}, {error}");
            }

            // If the body deserializes to null, the null-conditional check below still ends the
            // method.
            this._sessioninfo = await response.Content.ReadFromJsonAsync<SessionDto>();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Session could not be created: " + ex.Message);
        }

        // Without a session, nothing in menus changes and no re-render is requested.
        if (string.IsNullOrEmpty(this._sessioninfo?.SessionId)) return;

        using (var Socket = new GarpSocket(this.AppPluginService.ApiHttpClient, this._sessioninfo.SessionId, this.AppPluginService.CompanyId))
        {
            ReportGenerator Generator = new ReportGenerator(Socket);
            try
            {
                // The callback is attached before the first group request, so progress from every
                // folder query reaches the page.
                Generator.Callback += this.OnAlriTecProcessCallback;

                ReportNode currchild = new ReportNode();

                List<ReportNode> folderChildren = [];

                foreach (ReportNode rootNode in this.menus)
                {
                    // Data-set roots are recognised by NodeId prefix. Each folder below them is
                    // queried with a filter of the form "{DataSetGroupType}={folder Id}".
                    if (rootNode.NodeId.StartsWith(ReportNode.DataSetId))
                    {
                        foreach (ReportNode folderNode in rootNode.Children)
                        {
                            folderChildren = [];

                            List<ReportGroup> data = this.MyBufferRecordSize == -1
                            ? await Generator.GetReportGroupsAsync($"{ReportGroup.DataSetGroupType}={folderNode.Id}")
                            : await Generator.GetReportGroupsAsync($"{ReportGroup.DataSetGroupType}={folderNode.Id}");

                            // An empty result leaves the folder's existing Children in place
                            // rather than clearing them.
                            if (data.Count > 0)
                            {
                                foreach (ReportGroup reportGroup in data)
                                {
                                    // Groups without an Id are dropped and never appear in the
                                    // tree.
                                    if (string.IsNullOrEmpty(reportGroup.Id)) continue;

                                    currchild = new ReportNode()
                                    {
                                        NodeId = reportGroup.NodeId,
                                        Id = reportGroup.Id,
                                        Name = reportGroup.Name,
                                        ParentId = folderNode.NodeId,
                                        Children = [],
                                        ChildrenLoaded = false,
                                    };

                                    if (reportGroup.Children != null && reportGroup.Children.Count > 0)
                                    {
                                        foreach (string reportId in reportGroup.Children)
                                        {
                                            // Each report id in the group becomes a leaf
                                            // placeholder with Blank NodeId and Name, parented by
                                            // the group's NodeId.
                                            currchild.Children.Add(new ReportNode
                                            {
                                                Id = reportId,
                                                NodeId = Blank,
                                                Name = Blank,
                                                IsLeaf = true,
                                                ParentId = reportGroup.NodeId
                                            });
                                        }
                                    }

                                    folderChildren.Add(currchild);
                                }

                                // Every new node has ChildrenLoaded false, so the first key ties
                                // and the groups end up ordered by report count, then by Name. For
                                // example, A with 3 reports, B with 1 and C with 0 sort as C, B,
                                // A.
                                folderNode.Children = folderChildren
                                    .OrderBy(m => m.ChildrenLoaded)
                                    .ThenBy(m => m.Children.Count)
                                    .ThenBy(m => m.Name)
                                   .ToList();
                            }
                        }
                    }

                    // Group roots go through the same build and sort, but their filter uses
                    // AllGroupType. A root whose NodeId matched both prefixes would be processed
                    // twice.
                    if (rootNode.NodeId.StartsWith(ReportNode.GroupId))
                    {
                        foreach (ReportNode folderNode in rootNode.Children)
                        {
                            folderChildren = [];

                            List<ReportGroup> data = this.MyBufferRecordSize == -1
                            ? await Generator.GetReportGroupsAsync($"{ReportGroup.AllGroupType}={folderNode.Id}")
                            : await Generator.GetReportGroupsAsync($"{ReportGroup.AllGroupType}={folderNode.Id}");

                            if (data.Count > 0)
                            {
                                foreach (ReportGroup reportGroup in data)
                                {
                                    if (string.IsNullOrEmpty(reportGroup.Id)) continue;

                                    currchild = new ReportNode()
                                    {
                                        NodeId = reportGroup.NodeId,
                                        Id = reportGroup.Id,
                                        Name = reportGroup.Name,
                                        ParentId = folderNode.NodeId,
                                        Children = [],
                                        ChildrenLoaded = false,
                                    };

                                    if (reportGroup.Children != null && reportGroup.Children.Count > 0)
                                    {
                                        foreach (string reportId in reportGroup.Children)
                                        {
                                            currchild.Children.Add(new ReportNode
                                            {
                                                Id = reportId,
                                                NodeId = Blank,
                                                Name = Blank,
                                                IsLeaf = true,
                                                ParentId = reportGroup.NodeId
                                            });
                                        }
                                    }

                                    folderChildren.Add(currchild);
                                }

                                folderNode.Children = folderChildren
                                    .OrderBy(m => m.ChildrenLoaded)
                                    .ThenBy(m => m.Children.Count)
                                    .ThenBy(m => m.Name)
                                   .ToList();
                            }
                        }
                    }
                }

                // InvokeAsync runs the re-render on the component's dispatcher after the tree has
                // been rebuilt in place.
                await InvokeAsync(StateHasChanged);

            }
            finally
            {
                // The finally block deletes the session even when a group request throws. The
                // using block then disposes the socket.
                this.DeleteSession(this._sessioninfo);
            }
        }
    }

    private async Task LoadReportLayoutAsync(string data)
    {
        // The same session setup as Fetch_Datas is used here. The difference is that a failure
        // also switches off the loading indicator before returning.
        this._sessioninfo = new SessionDto();

        try
        {
            HttpResponseMessage response = await this.AppPluginService.ApiHttpClient.PostAsync("api/Authentication/CreateSession",
                new StringContent(string.Empty, System.Text.Encoding.UTF8, "application/json"));

            response.EnsureSuccessStatusCode();

            if (!response.IsSuccessStatusCode)
            {
                string error = await response.Content.ReadAsStringAsync();
                throw new Exception($"Login failed: {response.StatusCode}, {error}");
            }

            this._sessioninfo = await response.Content.ReadFromJsonAsync<SessionDto>();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Session could not be created: " + ex.Message);
        }

        if (string.IsNullOrEmpty(this._sessioninfo?.SessionId))
        {
            this.SetLoading(false);
            return;
        }

        var httpClient = this.AppPluginService.ApiHttpClient;

        // This is a using declaration, so the socket lives until the method ends. The braces that
        // follow only form a plain block.
        using var Socket = new GarpSocket(httpClient, this._sessioninfo.SessionId, this.AppPluginService.CompanyId);
        {
            var system = new GarpSystem(Socket);

            // AutoLogin passes the user id as both of its first two arguments, together with a
            // fixed application identifier and the licence's MaxUsers as a string. It completes
            // before the layout request is made.
            await system.AutoLogin(
                this.AppPluginService.UserId,
                this.AppPluginService.UserId,
                "net.garpframework.Rapportgenerator.Frontend",
                (await this.AppState.GetInfoAsync()).License.MaxUsers.ToString())
                .ConfigureAwait(true);

            ReportGenerator reportGenerator = new ReportGenerator(Socket);
            reportGenerator.Callback += this.OnAlriTecProcessCallback;
            // The layout request for the given data carries the buffer record size and the current
            // language prefix. Its result replaces _reportDefinitions.
            this._reportDefinitions = await reportGenerator.GetReportLayoutAsync(data, this.MyBufferRecordSize, this.LocalLanguageService.languagePrefix).ConfigureAwait(true);

            // The session is deleted and loading is cleared only after the layout has been stored.
            this.DeleteSession(this._sessioninfo);
            this.SetLoading(false);
        }
    }

    private async Task<string> DialogAccessValue(string data)
    {
        var httpClient = this.AppPluginService.ApiHttpClient;
        // Unlike the other two methods, nothing here catches failures. A non-success status throws
        // to the caller with the status and body text.
        HttpResponseMessage response = await httpClient.PostAsync("api/Authentication/CreateSession",
           new StringContent(string.Empty, System.Text.Encoding.UTF8, "application/json"));

        if (!response.IsSuccessStatusCode)
        {
            string error = await response.Content.ReadAsStringAsync();
            throw new Exception($"Login failed: {response.StatusCode}, {error}");
        }

        this._sessioninfo = await response.Content.ReadFromJsonAsync<SessionDto>();
        using var Socket = new GarpSocket(httpClient, this._sessioninfo.SessionId, this.AppPluginService.CompanyId);
        try
        {
            // The data string is passed straight to the socket to fetch the data set that the
            // dialog works on.
            GarpDataSet ResultSet = await Socket.GetDataSetAsync(data).ConfigureAwait(true);
            // The finally block runs only after the modal's task completes, so the session stays
            // open for as long as the dialog does and is deleted even if the dialog throws.
            return await this.ReportSettingsModal.DialogAccessValue(this, ResultSet);
        }
        finally
        {
            this.DeleteSession(this._sessioninfo);
        }
    }
}
