/*
 * Loads images from the backend and shows them in the Report page's grid. One method looks up a
 * chart image path through two lookups in a pose table over a GarpSocket, then fetches the chart
 * image. Another walks the loaded rows and replaces each non-blank value in the selected image
 * column with an inline base64 image followed by its encoded name. Selecting a column toggles
 * which column is the image column and fills the filter editor from that column's stored filter.
 * Row image loading reads selectedImageColumn, so a column has to be chosen first.
 */
using AlriTec;
using static AlriTec.ReportGenerator;
using zalvoTro.Report.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;


namespace zalvoTro.Report.Pages;

public partial class Report : ComponentBase, IDisposable
{
    async Task UpdateChartImageAsync()
    {
        // The socket is disposed when the method returns, so the table lookups below must finish
        // within this call.
        using var socket = new GarpSocket(GARPAppPluginService.ApiHttpClient, currentSession.SessionId, GARPAppPluginService.CompanyId);

        GarpSystem system = new(socket);
        var imageName = Defaults.pageId.chartImageName;
        jsonSerialized = JsonSerializer.Serialize(reportModel);
        // This default path stays in use when either lookup below fails.
        string? path = Defaults.pageId.pathdefault;

        GarpDataSet poses = await GarpTable.InitTableAsync(socket, Defaults.pageId.poseTableName, [Defaults.pageId.poseTableId,
                                                                                        Defaults.pageId.poseTableTitle,
                                                                                        Defaults.pageId.poseTableImageField,
                                                                                        Defaults.pageId.poseTableFolderField]).ConfigureAwait(true);
        // The first lookup is keyed on the company. Its folder field then becomes part of the
        // second key, so the chart record is found by company plus folder.
        var res = await poses.Find(Defaults.pageId.getPoseById + socket.company).ConfigureAwait(true);
        if (res)
        {
            var value = poses.GetFieldByName(Defaults.pageId.poseTableFolderField).Value();
            res = await poses.Find(Defaults.pageId.getChartById + socket.company + value).ConfigureAwait(true);
            if (res)
            {

                // The path is the trimmed title field followed directly by the trimmed image
                // field, with no separator added between them.
                path = poses.GetFieldByName(Defaults.pageId.poseTableTitle).Value().Trim();
                path += poses.GetFieldByName(Defaults.pageId.poseTableImageField).Value().Trim();
            }
        }

        system.path = path;
        var image = await GetImageIsolated(imageName).ConfigureAwait(true);

        if(image != null)
        {
            var base64Image = Convert.ToBase64String(image);
        }
    }
    async Task UpdateRowImagesAsync()
    {
        var pathToChart = Path.Combine(AppHelper.PluginPath, Plugins.defaultFolder.chart + Plugins.defaultFolder.imageFile);
        var result = await GARPAppPluginService.ApiHttpClient.GetByteArrayAsync(pathToChart).ConfigureAwait(true);
        // Rows are handled one at a time. Each non-blank cell in the selected image column gets
        // its own session request and image fetch.
        foreach (var dynamicRow in loadedRows)
        {
            if (dynamicRow.Values.TryGetValue(selectedImageColumn.ToString(), out var value) && !string.IsNullOrWhiteSpace(value))
            {
                try
                {
                    // A new session is created for each row with an empty-bodied POST. Its id is
                    // stored in the sessionResult field and used later in the PATCH route.
                    using var requestCompany = new HttpRequestMessage(new HttpMethod(Defaults.httpMethods.Post), Defaults.sessionRoutes.create)
                    {
                        Content = new StringContent("", Encoding.UTF8, Defaults.httpMethods.mediaType)
                    };

                    using var responseCompany = await GARPAppPluginService.ApiHttpClient.SendAsync(requestCompany).ConfigureAwait(true);

                    var content = await responseCompany.Content.ReadAsStringAsync();

                    sessionResult = JsonSerializer.Deserialize<SessionDto>(content);

                    var session = sessionResult?.SessionId;

                    // Only one leading character is dropped here, and the rest is then trimmed.
                    if (value.StartsWith(Defaults.strSeparator.space))
                    {
                        value = value.Substring(1).Trim();
                    }

                    if (value.Contains(Defaults.strSeparator.slash))
                    {
                        var parts = value.Split(Defaults.strSeparator.slash);
                        if(parts.Length > 1)
                        {
                            var secondPart = parts[1] + Defaults.strSeparator.newLine.ToString();
                        }

                        if(parts.Length > 2)
                        {
                            var thirdPart = parts[2] + Defaults.strSeparator.newLine;
                        }

                        // Only the text before the first slash separator is kept, trimmed, and
                        // quote separators are then removed. The name before the separator is what
                        // gets fetched and displayed.
                        value = value.Substring(0, value.IndexOf(Defaults.strSeparator.slash)).Trim();

                        value = value.Replace(Defaults.strSeparator.quote, string.Empty);
                    }

                    var responseImage = await GetImageIsolated(value).ConfigureAwait(true);

                    var requestImageId = new HttpRequestMessage(new HttpMethod(Defaults.httpMethods.Patch), $"{Defaults.sessionRoutes.baseUrl}{session}")
                    {
                        Content = new StringContent("", Encoding.UTF8, Defaults.httpMethods.mediaType)
                    };

                    // The PATCH is started without being awaited, so the loop goes on without
                    // waiting for its response.
                    _ = GARPAppPluginService.ApiHttpClient.SendAsync(requestImageId);

                    if (responseImage != null && responseImage.Length > 0)
                    {
                        var base64Image = Convert.ToBase64String(responseImage);
                        // The name is HTML-encoded because the cell is rendered as markup. The
                        // image is lazy-loaded and declared as PNG whatever the bytes actually
                        // are.
                        var contentBuffer = $"<img loading=\"lazy\" style=\"{Defaults.general.imageStyle}\" src=\"data:image/png;base64,{base64Image}\" />\n<span>{System.Net.WebUtility.HtmlEncode(value)}</span>\n";

                        dynamicRow.Values[$"{selectedImageColumn}"] = contentBuffer;
                    }
                    else
                    {
                        // A missing or empty image clears the cell instead of leaving the raw name
                        // in it.
                        dynamicRow.Values[$"{selectedImageColumn}"] = Defaults.general.emptyString;
                    }


                    // The grid re-renders after every row, so images appear one by one.
                    await InvokeAsync(StateHasChanged);
                }
                catch (Exception e)
                {
                    // A failure on one row is logged, and the loop carries on with the next row.
                    Console.WriteLine(e.Message);
                }
            }
        }

        // After all rows are processed, the grid reloads so it picks up the rewritten cell values.
        await dataGrid.ReloadServerData();
    }

    async void OnColumnSelectedAsync(string colName)
    {
    // A column gets the default logical operator 1 the first time it is selected.
    if (!columnLogicalOperators.ContainsKey(colName))
    {
        columnLogicalOperators[colName] = 1;
    }

    // Selecting the current image column again deselects it.
    if (selectedImageColumn == colName)
    {
        selectedImageColumn = null;
    }
    else
    {
        selectedImageColumn = colName;
        // The column's stored filter text and operator are loaded into the editor. When the column
        // has no filter, they are reset to empty and 1.
        var selectedColumn = columnFilters.FirstOrDefault(p => p.ColumnId == colName);
        if (selectedColumn != null)
        {
            columnFilterText = selectedColumn.Value;
            _selectedOption = selectedColumn.Operator;
        }
        else
        {
            columnFilterText = string.Empty;
            _selectedOption = 1;
        }
    }

    // InvokeAsync runs the re-render on the renderer's context, because this handler is async
    // void.
    await InvokeAsync(StateHasChanged);
    }
}
