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
        this.SessionObject = new SessionDto();

        try
        {
            HttpResponseMessage response = await this.FrontendAPIClient.ApiHttpClient.PostAsync("api/Authentication/CreateSession",
                new StringContent(string.Empty, System.Text.Encoding.UTF8, "application/json"));

            response.EnsureSuccessStatusCode();

            if (!response.IsSuccessStatusCode)
            {
                string error = await response.Content.ReadAsStringAsync();
                throw new Exception($"Login failed: {response.StatusCode}, {error}");
            }

            this.SessionObject = await response.Content.ReadFromJsonAsync<SessionDto>();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Session could not be created: " + ex.Message);
        }

        using (var Socket = new GarpSocket(this.FrontendAPIClient.ApiHttpClient, this.SessionObject.SessionId, this.FrontendAPIClient.CompanyId))
        {
            ReportGenerator Generator = new ReportGenerator(Socket);
            {
                Generator.Callback += this.OnAlriTecProcessCallback;

                ReportNode currchild = new ReportNode();

                List<ReportNode> tctList = [];

                foreach (ReportNode tcrlvl1 in this.menus)
                {
                    if (tcrlvl1.NodeId.StartsWith(ReportNode.DataSetId))
                    {
                        foreach (ReportNode tcrlvl2 in tcrlvl1.Children)
                        {
                            tctList = [];

                            List<ReportGroup> data = this.MyBufferRecordSize == -1
                            ? await Generator.GetReportGroupsAsync($"{ReportGroup.DataSetGroupType}={tcrlvl2.Id}")
                            : await Generator.GetReportGroupsAsync($"{ReportGroup.DataSetGroupType}={tcrlvl2.Id}");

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
                                        ParentId = tcrlvl2.NodeId,
                                        Children = [],
                                        ChildrenLoaded = false,
                                    };

                                    if (reportGroup.Children != null && reportGroup.Children.Count > 0)
                                    {
                                        foreach (string teg in reportGroup.Children)
                                        {
                                            currchild.Children.Add(new ReportNode
                                            {
                                                Id = teg,
                                                NodeId = Blank,
                                                Name = Blank,
                                                IsLeaf = true,
                                                ParentId = reportGroup.NodeId
                                            });
                                        }
                                    }

                                    tctList.Add(currchild);
                                }

                                tcrlvl2.Children = tctList
                                    .OrderBy(m => m.ChildrenLoaded)
                                    .ThenBy(m => m.Children.Count)
                                    .ThenBy(m => m.Name)
                                   .ToList();
                            }
                        }
                    }

                    if (tcrlvl1.NodeId.StartsWith(ReportNode.GroupId))
                    {
                        foreach (ReportNode tcrlvl2 in tcrlvl1.Children)
                        {
                            tctList = [];

                            List<ReportGroup> data = this.MyBufferRecordSize == -1
                            ? await Generator.GetReportGroupsAsync($"{ReportGroup.AllGroupType}={tcrlvl2.Id}")
                            : await Generator.GetReportGroupsAsync($"{ReportGroup.AllGroupType}={tcrlvl2.Id}");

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
                                        ParentId = tcrlvl2.NodeId,
                                        Children = [],
                                        ChildrenLoaded = false,
                                    };

                                    if (reportGroup.Children != null && reportGroup.Children.Count > 0)
                                    {
                                        foreach (string teg in reportGroup.Children)
                                        {
                                            currchild.Children.Add(new ReportNode
                                            {
                                                Id = teg,
                                                NodeId = Blank,
                                                Name = Blank,
                                                IsLeaf = true,
                                                ParentId = reportGroup.NodeId
                                            });
                                        }
                                    }

                                    tctList.Add(currchild);
                                }

                                tcrlvl2.Children = tctList
                                    .OrderBy(m => m.ChildrenLoaded)
                                    .ThenBy(m => m.Children.Count)
                                    .ThenBy(m => m.Name)
                                   .ToList();
                            }
                        }
                    }
                }

                await InvokeAsync(StateHasChanged);

            }
        }

        this.DeleteSession(this.SessionObject);
    }

    private async Task Post_Report(string data)
    {
        this.SessionObject = new SessionDto();

        try
        {
            HttpResponseMessage response = await this.FrontendAPIClient.ApiHttpClient.PostAsync("api/Authentication/CreateSession",
                new StringContent(string.Empty, System.Text.Encoding.UTF8, "application/json"));

            response.EnsureSuccessStatusCode();

            if (!response.IsSuccessStatusCode)
            {
                string error = await response.Content.ReadAsStringAsync();
                throw new Exception($"Login failed: {response.StatusCode}, {error}");
            }

            this.SessionObject = await response.Content.ReadFromJsonAsync<SessionDto>();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Session could not be created: " + ex.Message);
        }

        var httpClient = this.FrontendAPIClient.ApiHttpClient;

        using var Socket = new GarpSocket(httpClient, this.SessionObject.SessionId, this.FrontendAPIClient.CompanyId);
        {
            var system = new GarpSystem(Socket);

            await system.AutoLogin(
                this.FrontendAPIClient.UserId,
                this.FrontendAPIClient.UserId,
                "net.garpframework.Rapportgenerator.Frontend",
                (await this.AppState.GetInfoAsync()).License.MaxUsers.ToString())
                .ConfigureAwait(true);

            ReportGenerator reportGenerator = new ReportGenerator(Socket);
            reportGenerator.Callback += this.OnAlriTecProcessCallback;
            ReportDefinitions reportDefinitionTemp = await reportGenerator.GetReportLayoutAsync(data, this.MyBufferRecordSize, this.LocalLanguageService.languagePrefix).ConfigureAwait(true);

            this._reportDefinitions = reportDefinitionTemp;

            this.DeleteSession(this.SessionObject);
            this.OnAlriTecProcessCallback(false);
        }
    }

    private async Task<string> DialogAccessValue(string data)
    {
        var httpClient = this.FrontendAPIClient.ApiHttpClient;
        HttpResponseMessage response = await httpClient.PostAsync("api/Authentication/CreateSession",
           new StringContent(string.Empty, System.Text.Encoding.UTF8, "application/json"));

        if (!response.IsSuccessStatusCode)
        {
            string error = await response.Content.ReadAsStringAsync();
            throw new Exception($"Login failed: {response.StatusCode}, {error}");
        }

        this.SessionObject = await response.Content.ReadFromJsonAsync<SessionDto>();
        using var Socket = new GarpSocket(httpClient, this.SessionObject.SessionId, this.FrontendAPIClient.CompanyId);
        {
            GarpDataSet ResultSet = await Socket.GetDataSetAsync(data).ConfigureAwait(true);
            return await this.ReportSettingsModal.DialogAccessValue(this, ResultSet);
        }
    }
}
