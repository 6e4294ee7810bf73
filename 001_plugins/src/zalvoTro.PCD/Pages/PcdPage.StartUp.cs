/*
 * Loads dimension rules from a Garp table, runs the page's startup sequence, and starts account
 * and dimension searches. LoadTotalDimension maps a cluster letter to a table path and key suffix,
 * reads the rows for the company id plus that suffix, and turns the qualifying rows into
 * DimensionDto entries shared by dimensions and dimensionList. StartUpAsync loads the language
 * pack, checks speech detection, initialises the plugin path, and then creates the session, sets
 * the user's language, loads settings and the license, and reads the admin flag. Most of these
 * later steps sit in their own try block, so a failing step is logged and the sequence carries on.
 * The two search methods set the loading text and visibility flags before handing off to the fetch
 * methods.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using AlriTec;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using MudBlazor;
using Resources;
using MbColor = MudBlazor.Color;

namespace zalvoTro.PCD.Pages
{
    public partial class PcdPage : ComponentBase, IDisposable
    {
        /// <summary>
        /// Accepts r, s or t in either case; any other letter leaves path and fileExtension empty,
        /// yet the table is still opened with those empty values. A null cluster throws at ToLower
        /// before any socket is created.
        /// </summary>
        private async Task LoadTotalDimension(string cluster)
        {
            DimensionDto dimensionDto = new DimensionDto();
            List<DimensionDto> result = new List<DimensionDto>();

            bool isNewUnit = true;
            string companyId = this.plugin.CompanyId;
            string sessionId = this.session?.SessionId;
            var client = this.plugin.ApiHttpClient;
            string path = string.Empty;
            string fileExtension = string.Empty;

            // result is the same list instance that is later filled, so the panel opens with an
            // empty list and then shows the loaded rows once the final StateHasChanged runs.
            this.dimensionsVisible = true;
            this.dimensions = result;
            await InvokeAsync(StateHasChanged);

            switch(cluster.ToLower())
            {
                case "r":
                    this.subtitleText = _languagePack.PackingRule;
                    path = _garpTable.TblStrVp;
                    fileExtension = _garpTable.TblMsk;
                    break;
                case "s":
                    this.subtitleText = _languagePack.LogisticalSortingRule;
                    path = _garpTable.TblStrLs;
                    fileExtension = _garpTable.TblLsk;
                    break;
                case "t":
                    this.subtitleText = _languagePack.CapacityRule;
                    path = _garpTable.TblStrCp;
                    fileExtension = _garpTable.TblCsk;
                    break;
                default:
                    break;
                
            }
            // The socket is created outside the try but disposed in the finally, so a read failure
            // still releases it. The exception then reaches the caller, and the assignments after
            // the finally block are skipped.
            GarpSocket garpSocket = new GarpSocket(client, sessionId, companyId);
            try
            {
                GarpDataSet dataset = await GarpTable.InitTableAsync(garpSocket, path,
                    new List<string>
                    {
                        _garpTable.DbField,
                        _garpTable.FULLKNR,
                        _garpTable.DbFIELD5,
                        _garpTable.DbFIELD6,
                        _garpTable.DbFIELD7,
                        _garpTable.DbFIELD8,
                        _garpTable.Smaak
                    });
                dataset.bufferRead = true;
                dataset.bufferReadCounter = 1;
                // The start and end keys are identical, so the range covers only keys equal to
                // companyId followed by fileExtension.
                dataset.Range($"{companyId}{fileExtension}", $"{companyId}{fileExtension}");
                await dataset.First().ConfigureAwait(false);

                // The first fetch uses a buffer counter of 1. Each later pass sets it to 3 before
                // processing bufferTable and then advances with Next until Eof.
                while (!dataset.Eof)
                {
                    dataset.bufferRead = true;
                    dataset.bufferReadCounter = 3;
                    isNewUnit = true;
                    foreach (Dictionary<string, string> row in dataset.bufferTable)
                    {

                        // Only the row value is lowercased before the comparison, so the
                        // comparison can match only if Rid itself is lower case. A matching row is
                        // treated as part of the current unit and is not added.
                        isNewUnit = !row[_garpTable.Smaak].ToLower().Equals(_garpTable.Rid);

                        // This break leaves only the inner foreach; the outer loop still calls
                        // Next and continues until Eof.
                        if (!row[_garpTable.DbField].Equals(companyId) || !row[_garpTable.FULLKNR].Equals(fileExtension))
                        {
                            break;
                        }

                        if (isNewUnit)
                        {
                            // Each qualifying row creates a new DTO, and Type records which table
                            // suffix it came from.
                            dimensionDto = new DimensionDto
                            {
                                Number = row[_garpTable.DbFIELD5],
                                Name = row[_garpTable.DbFIELD6],
                                Note = row[_garpTable.DbFIELD7],
                                Sign = row[_garpTable.DbFIELD8],
                                Type = fileExtension
                            };

                            result.Add(dimensionDto);
                        }
                    }
                    await dataset.Next().ConfigureAwait(false);
                }
            }
            finally
            {
                if (garpSocket != null)
                {
                    garpSocket.Dispose();
                }
            }
            // dimensionList wraps the same list that dimensions refers to.
            this.dimensionList = new DimensionListDto { Data = result };
            this.isLoading = false;
            this.dimensions = result;
            await InvokeAsync(StateHasChanged);
        }
        private async Task StartUpAsync()
        {
            await LoadLanguagePackAsync();

            // Test of spraakerkenning actief is
            try
            {
                // If the JavaScript call fails, speech is treated as active. A re-render happens
                // here only when speech is inactive.
                this.SpeakerActive = await JSRuntime.InvokeAsync<bool>("speechToText.SpeakerDetection");

                if (!this.SpeakerActive)
                {
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch
            {
                this.SpeakerActive = true;
            }

            await _plugin.InitializeAndSetPath();

            string apiUri = "/api/user/session";

            try
            {
                HttpResponseMessage response = await this.plugin.ApiHttpClient.PostAsync(apiUri, new StringContent(string.Empty, Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                if (!response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    throw new Exception($"Status: {response.StatusCode} message: {content}");
                }

                // A null JSON body yields an empty SessionDto. If the request or parsing fails,
                // session keeps its previous value, which LoadTotalDimension reads through a
                // null-conditional.
                this.session = await response.Content.ReadFromJsonAsync<Plugin.Shared.SessionDto>() ?? new Plugin.Shared.SessionDto();
                response = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error: {ex.Message}");
            }
            try
            {
                Plugin.Shared.InfoDto info = await _sessionService.GetInfoAsync();
                // A missing user throws, so the language prefix, loadingText and NoticeText are
                // left unchanged.
                Plugin.Shared.UserDto user = await this.plugin.ApiHttpClient.GetFromJsonAsync<Plugin.Shared.UserDto>($"/api/user/{this.plugin.UserId}") ?? throw new InvalidOperationException("User not found.");

                this._localizer.languagePrefix = user.LanguageCode1;
                await this._localizer.InitializeAndLoad(this.plugin, null);

                this.loadingText = this._languagePack.LoadingText;
                this.NoticeText = this._languagePack.ProfitText;

                await InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            try
            {

                int currentYear = DateTime.Now.Year;
                // Year keeps only the last digit of the current year; for example, a year ending
                // in 7 gives "7".
                this.Year = (currentYear % 10).ToString();
                PluginSettings.Settings settings = await this._plugin.LoadConfig(this.plugin, this.plugin.UserId);
                this.Settings = settings;
                if (this.Settings != null)
                {
                    // The license is checked only when LoadConfig returned settings.
                    this.CheckLicense(this.Settings.License);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error(settings): {ex.Message}");
            }

            try
            {
                // The user is fetched a second time. A null response throws when IsAdmin is read,
                // which is logged and leaves ShowTooltip unchanged, while a null IsAdmin becomes
                // false.
                Plugin.Shared.UserDto admin = await this.plugin.ApiHttpClient.GetFromJsonAsync<Plugin.Shared.UserDto>($"/api/user/{this.plugin.UserId}");
                this.ShowTooltip = admin.IsAdmin.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error(IsAdmin): {ex.Message}");
            }
        }

        private async Task SearchAccountsByLine(string line)
        {
            // The loading text joins the language-pack text, a separator, the translated line and
            // a suffix, and is set before the fetch starts so it shows during the load.
            this.loadingText = string.Concat(this._languagePack.LoadingText, StringTable.LoadingSeparator(), Translate(line), StringTable.LoadingSuffix());
            this.isLoading = true;
            this.accountsVisible = true;
            this.accountTarget = line;
            // accountTarget records which line the account list belongs to before GetAccounts
            // runs.
            await GetAccounts(line).ConfigureAwait(false);
        }
        private async Task SearchDimensionsByType(string dimensionType)
        {
            this.loadingText = string.Concat(this._languagePack.LoadingText, StringTable.LoadingSeparator(), Translate(dimensionType), StringTable.LoadingSuffix());
            this.isLoading = true;
            this.dimensionsVisible = true;
            // Unlike the account search, no target field is stored here; only the type is passed
            // on to GetDimensions.
            await GetDimensions(dimensionType).ConfigureAwait(false);
        }
        private Task ClearMakingUnitField(bool value)
        {
            return Task.CompletedTask;
        }
    }
}
