/*
 * Blazor page, reachable at two routes, that lists report mapping files grouped by generator and
 * lets the signed-in user mark, filter, export and open them as favorites. OnInitializedAsync
 * opens a server session and runs one-time setup (cookie check, language, theme resources, update
 * check) only while AppState.Info is null. It then loads plugin settings, the mapping list and the
 * user's favorites file, and ends the session in its finally block. Favorites are held twice:
 * favorites.Reports is what gets saved, and favoriteSet holds "generator|id|fileName" keys for
 * IsFavorite; the add and remove methods update both before saving. FavoriteRows flattens the
 * filtered entries into header and file rows, and OpenFileContent turns one mapping file into a
 * report model stored through JS before navigating.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using Plugin.Shared;
using zalvoTro.Report.Resources.Helper;
using zalvoTro.Report.Resources.Language;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using zalvoTro.Report.Services;
using zalvoTro.Report.Models;

namespace zalvoTro.Report.Pages;

[Authorize]
[Route("/report.favorite")]
[Route("/report.repick")]
public partial class Report_Favorite : ComponentBase
{
    #region PRIVATE PROPERTIES
    /// <summary>
    /// Value of selectedGenerator that switches the list to favorites only; it is not a generator
    /// number, so FilteredMappingFilesList checks it before the per-generator filter.
    /// </summary>
    private const string FavoritesTab = "FAVORITES";
    /// <summary>
    /// Keys of the form "generator|id|fileName", e.g. generator "07", id "A1" and file "x.json"
    /// give "07|A1|x.json"; rebuilt from favorites.Reports after loading and kept in step with it
    /// by the add and remove methods.
    /// </summary>
    HashSet<string> favoriteSet = new();
    /// <summary>
    /// The list that SaveFavoritesAsync serializes; replaced by the result of GetFavoritesAsync
    /// during initialization.
    /// </summary>
    UserFavorites favorites = new();
    /// <summary>
    /// Set when the favorites file exists but could not be read or parsed; AddFavoriteAsync then
    /// refuses changes, and with an empty list nothing can be removed, so no save happens.
    /// </summary>
    bool favoritesUnreadable = false;
    /// <summary>
    /// Session returned by api/session/start; its SessionId goes to the data sockets and to
    /// DeleteSession, and the default value stays when the start call fails.
    /// </summary>
    private SessionDto sessionDto = new SessionDto();
    /// <summary>
    /// Result of the JS isCookieEnabled check; stays true when that JS call throws.
    /// </summary>
    private bool cookiesEnabled = true;
    /// <summary>
    /// Empty shows all generators, FavoritesTab shows favorites only, any other value is compared
    /// with FavoriteEntry.Generator.
    /// </summary>
    private string selectedGenerator = string.Empty;
    /// <summary>
    /// Distinct generator numbers from the mapping list, sorted numerically, so "2" comes before
    /// "10".
    /// </summary>
    private List<string> generatorNumbers = new();
    /// <summary>
    /// Maps each mapping list key to its localized name, looked up as "RPTGEN" plus the key.
    /// </summary>
    private Dictionary<string, string> generatorKeyNames = new();
    /// <summary>
    /// Holds every mapping list entry, with each entry's files sorted by Id and then Created; the
    /// actual filtering happens on read in FilteredMappingFilesList.
    /// </summary>
    private Dictionary<string, FavoriteEntry> filteredMappingFilesList = new();
    /// <summary>
    /// Search text; FavoriteRows trims and lowercases it before matching.
    /// </summary>
    private string searchString = string.Empty;
    #endregion
    #region COMPONENTS
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private AppStateService AppState { get; set; } = default!;
    [Inject] private AppHelper AppHelper { get; set; } = default!;
    [Inject] LocalLanguageService LocalLanguageService { get; set; } = default!;
    [Inject] private NavigationManager NavigationManager { get; set; } = default!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
    [Inject] IAppPluginService Service { get; set; } = default!;

    #endregion
    #region INITIALIZE
    /// <summary>
    /// Each step sets processbarText and calls StateHasChanged so the progress text renders between
    /// slow calls. Failures in the session, user settings, theme and update steps are only written
    /// to the console, so loading continues to the mapping list.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        IsBusy = true;
        try
        {
            processbarText = "INITIALIZING SESSION";
            await InvokeAsync(StateHasChanged);
            // Starts a server session with an empty JSON body; on any failure sessionDto keeps its
            // default value.
            var response = await Service.ApiHttpClient.PostAsync("api/session/start", new StringContent(string.Empty, Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
            var session = await response.Content.ReadFromJsonAsync<SessionDto>();
            sessionDto = session ?? new SessionDto();
        }
        catch (Exception ex) { Console.WriteLine("Error : " + ex.Message); }
        // This setup block runs only while AppState.Info is null; otherwise the page goes straight
        // to settings and list loading.
        if (AppState.Info is null)
        {
            try
            {
                processbarText = "READING CONFIGURATION";
                await InvokeAsync(StateHasChanged);
                // If this JS call throws, the catch below treats cookies as enabled.
                cookiesEnabled = await JSRuntime.InvokeAsync<bool>("isCookieEnabled");
                if (!cookiesEnabled)
                {
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch
            {
                cookiesEnabled = true;
            }
            processbarText = "LOADING CONFIGURATION";
            await InvokeAsync(StateHasChanged);
            // Runs before any of the requests below that combine paths with AppHelper.PluginPath.
            await AppHelper.InitializeAndSetPath();
            try
            {
                processbarText = "LOADING USER SETTINGS";
                await InvokeAsync(StateHasChanged);
                await AppState.GetInfoAsync();
                // A null settings body throws here, so the catch skips language loading and
                // languagePrefix keeps its earlier value.
                var user = await Service.ApiHttpClient.GetFromJsonAsync<UserDto>("api/user/settings/" + Service.UserId) ?? throw new InvalidOperationException("User settings not found");
                LocalLanguageService.languagePrefix = user.LanguageCode1;
                processbarText = "LOADING LANGUAGE FILES";
                await InvokeAsync(StateHasChanged);
                // languagePrefix must be set on the line above before this load runs.
                await LocalLanguageService.InitializeAndLoad(Service, AppHelper, null);
                await InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            try
            {
                processbarText = "LOADING THEME";
                await InvokeAsync(StateHasChanged);
                // Each of the three checks controls one download: a resource is fetched from the
                // plugin path and handed to JS only when its check returns false. An exception in
                // any step skips the remaining ones in this block.
                var generatorColorSchemeExist = await JSRuntime.InvokeAsync<bool>("checkStringPattern", "GeneratorColorScheme");
                var generatorColorOverrideCssExist = await JSRuntime.InvokeAsync<bool>("checkStringPattern", "GeneratorColorOverride");
                var pluginSettingsExist = await JSRuntime.InvokeAsync<bool>("checkStringPattern", "PluginSettings");
                if (!generatorColorSchemeExist)
                {
                    // The color scheme text and the override CSS both go to the same
                    // SetGeneratorVariable function.
                    string Generatorfilename = Path.Combine(AppHelper.PluginPath, "Generator_ColorScheme.txt");
                    var Generatorcontent = await Service.ApiHttpClient.GetByteArrayAsync(Generatorfilename);
                    var GeneratorconfigJson = Encoding.UTF8.GetString(Generatorcontent);
                    await JSRuntime.InvokeVoidAsync("SetGeneratorVariable", GeneratorconfigJson);
                }
                if (!generatorColorOverrideCssExist)
                {
                    string Cssfilename = Path.Combine(AppHelper.PluginPath, "Generator_color_override.css");
                    var Csscontent = await Service.ApiHttpClient.GetByteArrayAsync(Cssfilename);
                    var CssconfigJson = Encoding.UTF8.GetString(Csscontent);
                    await JSRuntime.InvokeVoidAsync("SetGeneratorVariable", CssconfigJson);
                }
                if (!pluginSettingsExist)
                {
                    string Pluginfilename = Path.Combine(AppHelper.PluginPath, a.ho.쟓잼());
                    var Plugincontent = await Service.ApiHttpClient.GetByteArrayAsync(Pluginfilename);
                    var PluginconfigJson = Encoding.UTF8.GetString(Plugincontent);
                    await JSRuntime.InvokeVoidAsync("SetPluginVariable", PluginconfigJson);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Initialierungsfehler: {ex.Message}");
            }
            // Runs whether or not the theme block above failed.
            await JSRuntime.InvokeVoidAsync("setAppColorScheme", "Default", "1b0.0.0.1");
            try
            {
                processbarText = "CHECKING FOR UPDATES";
                await InvokeAsync(StateHasChanged);
                var versInfo = await VersionCheck();
                // VersionCheck does not throw; on error it returns IsUpdateAvailable false, so no
                // snackbar is shown.
                if (versInfo.IsUpdateAvailable)
                {
                    // Fills the $VOYAGELATESTVERSION and $RELEASENOTES placeholders of the
                    // localized text. RequireInteraction keeps the snackbar open until its action
                    // is clicked, which opens DownloadUrl in a new browser tab and then closes the
                    // snackbar.
                    Snackbar.Add(GetMessage("Message_UpdateAvailable").Replace("$VOYAGELATESTVERSION", versInfo.LatestVersion.ToString()).Replace("$RELEASENOTES", versInfo.ReleaseNotes), Severity.Warning,
                options =>
                {
                    options.RequireInteraction = true;
                    options.Action = GetMessage("LABEL_CLOSE");
                    options.OnClick = async (snackbar) =>
                    {
                        await JSRuntime.InvokeVoidAsync("open", versInfo.DownloadUrl, "_blank");
                        snackbar.ForceClose();
                    };
                });
                }
            }
            catch (Exception ex) { Console.WriteLine($"Version Check Error: {ex.Message}"); }
        }
        try
        {
            // Plugin settings, grid options and the license check are applied only when a
            // themeSettings value is stored in the browser; otherwise the field defaults stay.
            var storedSetting = await JSRuntime.InvokeAsync<string>("getStoredSetting", "themeSettings");
            if (!string.IsNullOrEmpty(storedSetting))
            {
                processbarText = GetMessage("Message_LoadingThemeSettings");
                await InvokeAsync(StateHasChanged);
                pluginSettings = await LoadSettingsAsync();
                showGroupingReport = pluginSettings.Favorite.ShowGroupingReport;
                gridDense = pluginSettings.Favorite.GridDense;
                gridHover = pluginSettings.Favorite.GridHover;
                gridBordered = pluginSettings.Favorite.GridBordered;
                gridStriped = pluginSettings.Favorite.GridStriped;
                // Although declared async void, GenerateLicense contains no await, so it finishes
                // before the next line runs.
                GenerateLicense(pluginSettings.License);
            }
            processbarText = GetMessage("LABEL_READING_MAPPINGLIST");
            await InvokeAsync(StateHasChanged);
            var mappingFilesWrapper = await GetMappingFilesAsync();
            // A null wrapper or null Reports ends initialization here; the finally still clears
            // IsBusy and ends the session.
            if (mappingFilesWrapper?.Reports is null)
            {
                return;
            }
            generatorNumbers = mappingFilesWrapper.Reports.Values.Select(r => r.Generator).Distinct().OrderBy(int.Parse).ToList();
            generatorKeyNames = mappingFilesWrapper.Reports.Keys.ToDictionary(k => k, k => GetMessage($"RPTGEN{k}"));
            // Copies each entry with its files sorted by Id and then Created, which fixes the row
            // order FavoriteRows produces.
            filteredMappingFilesList = mappingFilesWrapper.Reports.ToDictionary(k => k.Key, v => new FavoriteEntry { Generator = v.Value.Generator, Files = v.Value.Files.OrderBy(x => x.Id).ThenBy(x => x.Created).ToList() });
            favorites = await GetFavoritesAsync();
            // Rebuilt from the loaded list so IsFavorite agrees with the stored file.
            favoriteSet = favorites.Reports.Select(f => $"{f.Generator}|{f.Id}|{f.FileName}").ToHashSet();
            // The page opens on the favorites tab when at least one favorite exists, otherwise on
            // all generators.
            if (favoriteSet.Any())
            {
                selectedGenerator = FavoritesTab;
            }
        }
        finally
        {
            // Also runs on the early return above, so the session started at the top is ended once
            // the list is loaded.
            IsBusy = false;
            await DeleteSession(sessionDto);
        }
        IsBusy = false;
    }
    #endregion
    #region VARIABLES
    bool isBusy = false;
    /// <summary>
    /// True only for a license whose first part is "DEMO".
    /// </summary>
    bool licensed = false;
    bool validToDate = true;
    /// <summary>
    /// Set by ValidateLicenseString when the expiry date is less than seven days away.
    /// </summary>
    bool lessthanAWKmo = false;
    /// <summary>
    /// Localized "valid until" text built around the license date, shown with every license
    /// message.
    /// </summary>
    string expectedDate = string.Empty;
    bool showGroupingReport = true;
    private PluginSettings.Settings pluginSettings = new PluginSettings.Settings();
    bool gridDense = true;
    bool gridHover = true;
    bool gridBordered = true;
    bool gridStriped = true;
    /// <summary>
    /// Toggled by BtnDrawer_OnClick and cleared by CloseDrawer.
    /// </summary>
    bool isCheckOpenDrawerRight = false;
    DialogOptions dialogOptions = new() { Position = DialogPosition.TopRight, MaxWidth = MaxWidth.Small, FullWidth = true, CloseButton = true };
    string processbarText = string.Empty;
    /// <summary>
    /// The setter ignores assignments of the current value; it only stores the flag and does not
    /// re-render by itself.
    /// </summary>
    private bool IsBusy
    {
        get => isBusy;
        set
        {
            if (isBusy == value)
            {
                return;
            }
            isBusy = value;
        }
    }
    #endregion
    #region HELPERS
    private string GetMessage(string c) => LocalLanguageService?.Get(c) ?? c; // LOCAL LANGUAGE SERVICE
    // BACK TO REPORT PAGE
    private void GoBackToReportPage() => NavigationManager.NavigateTo("report.main", forceLoad: false, replace: false);
    // BACK WITH LANGUAGE REPICK
    private void GoBackWithLanguageRepick() => NavigationManager.NavigateTo("report.repick", forceLoad: true, replace: false);
    // GET GRANTED GARP LICENSE NUMBER
    private async Task<string> GetGrantedGarpLicNoAsync(string garplicense)
    {
        // Stays empty when the record is not found or the lookup throws.
        var lic = string.Empty as string;
        var sessionId = sessionDto?.SessionId;
        var apiClient = Service.ApiHttpClient;
        try
        {
            // Socket is bound to the current session and company and disposed when the try block
            // is left.
            using var dataSocket = new AlriTec.GarpSocket(apiClient, sessionId, Service.CompanyId);
            // Erst VERHAND lesen
            var verhandInfo = await AlriTec.GarpTable.InitTableAsync(dataSocket, "VERHAND", new List<string> { "VERH_KUNNR", "VERH_ANZLA", "VERH_ANZTO" }).ConfigureAwait(true);
            // Looks the record up by "0000" plus the license number, e.g. "12  " becomes "000012
            // ".
            bool foundLines = await verhandInfo.Find("0000" + garplicense).ConfigureAwait(true);
            if (foundLines)
            {
                // Takes the single character at index 29 of VERH_ANZTO, trimmed; a shorter value
                // throws and the method returns the empty string.
                lic = verhandInfo.GetFieldByName("VERH_ANZTO").Value().Substring(29, 1).Trim();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Wartung :" + ex.Message);
        }
        return lic;
    }
    // DELETE SESSSION
    public async Task DeleteSession(SessionDto session)
    {
        // A failed delete is only logged, so callers never see an error.
        try { await Service.ApiHttpClient.DeleteAsync("api/session/end/" + session.SessionId); }
        catch (Exception ex) { Console.WriteLine("Error : " + ex.Message); }
    }
    // GENERATE LICENSE KEY
    private async void GenerateLicense(string input)
    {
        // With no license number nothing is checked and all license fields keep their previous
        // values.
        if (string.IsNullOrEmpty(AppState.Info.License.Number))
        {
            return;
        }
        // Forces exactly four characters: "12" becomes "12  " and "12345" becomes "1234".
        var garpLicense = AppState.Info.License.Number.PadRight(4, ' ').Substring(0, 4);
        if (!string.IsNullOrEmpty(input))
        {
            var aSessId = sessionDto?.SessionId;
            var cCompId = Service.CompanyId;
            using var socket = new AlriTec.GarpSocket(Service.ApiHttpClient, aSessId, cCompId);

            // Input is hex bytes separated by dashes, e.g. "4A-6F" gives 0x4A and 0x6F; a part
            // that is not hex makes Convert.ToByte throw.
            byte[] bytes = input.Split('-').Select(x => Convert.ToByte(x, 16)).ToArray();
            // The same array is then decoded as UTF-8 and checked against the assembly name and
            // the four-character license number.
            new AlriTec.McCrypto().decrypt(bytes);

            string id = Encoding.UTF8.GetString(bytes);
            validToDate = ValidateLicenseString(id, AppHelper.packageInfo.AssemblyName, garpLicense);
        }
        // Each of these comparisons, ignoring case, sets the flags to valid, not licensed and not
        // expiring when the padded number equals the listed text.
        if (garpLicense.Equals("Message_DRARAROLicense", StringComparison.OrdinalIgnoreCase))
        {
            validToDate = true;
            licensed = false;
            lessthanAWKmo = false;
            input = string.Empty;
        }
        if (garpLicense.Equals("Message_EVRETRALicense", StringComparison.OrdinalIgnoreCase))
        {
            validToDate = true;
            licensed = false;
            lessthanAWKmo = false;
            input = string.Empty;
        }
        if (garpLicense.Equals("Message_LORLAVELLicense", StringComparison.OrdinalIgnoreCase))
        {
            validToDate = true;
            licensed = false;
            lessthanAWKmo = false;
            input = string.Empty;
        }
        if (garpLicense.Equals("Message_PSLICENSE", StringComparison.OrdinalIgnoreCase))
        {
            validToDate = true;
            licensed = false;
            lessthanAWKmo = false;
            input = string.Empty;
        }
        if (garpLicense.Equals("Message_HPFLICENSE", StringComparison.OrdinalIgnoreCase))
        {
            validToDate = true;
            licensed = false;
            lessthanAWKmo = false;
            input = string.Empty;
        }
        if (garpLicense.Equals("Message_MASKERADE", StringComparison.OrdinalIgnoreCase))
        {
            validToDate = true;
            licensed = false;
            lessthanAWKmo = false;
            input = string.Empty;
        }
        if (garpLicense.Equals("Message_FENVIRO", StringComparison.OrdinalIgnoreCase))
        {
            validToDate = true;
            licensed = false;
            lessthanAWKmo = false;
            input = string.Empty;
        }
        if (garpLicense.Equals("Message_PYTHONLICENSE", StringComparison.OrdinalIgnoreCase))
        {
            validToDate = true;
            licensed = false;
            lessthanAWKmo = false;
            input = string.Empty;
        }
        if (garpLicense.Equals("Message_JAVALICENSE", StringComparison.OrdinalIgnoreCase))
        {
            validToDate = true;
            licensed = false;
            lessthanAWKmo = false;
            input = string.Empty;
        }
        if (garpLicense.Equals("Message_DOTNETLICENSE", StringComparison.OrdinalIgnoreCase))
        {
            validToDate = true;
            licensed = false;
            lessthanAWKmo = false;
            input = string.Empty;
        }
    }
    // VALIDATE LICENSE STRING
    public bool ValidateLicenseString(string input, string assemblyName, string GarpLicenseNo)
    {
        // Resets all four license fields first, so each call starts clean regardless of earlier
        // results.
        bool valid = true;
        validToDate = true;
        lessthanAWKmo = false;
        licensed = false;
        expectedDate = string.Empty;
        // Expects license-count-date-program, with the date as four, two and two digits; the
        // greedy first group may contain dashes, so "AB-CD-5-..." yields license "AB-CD". Without
        // a match every group value is an empty string and the checks below fail.
        var match = Regex.Match(input, @"^([\w\-]+)-(\d+)-(\d{4}-\d{2}-\d{2})-([\w-]+)$");
        if (!match.Success)
        {
            valid = false;
        }
        string garpLicense = match.Groups[1].Value;
        string count = match.Groups[2].Value;
        string dateString = match.Groups[3].Value;
        string program = match.Groups[4].Value;

        expectedDate = GetMessage("Message_Valid_Until") + dateString + GetMessage("Message_151");

        // When parsing fails parsedDate is DateTime.MinValue, so the next two checks also hit: the
        // license is invalid and marked as expiring.
        if (!DateTime.TryParse(dateString, out DateTime parsedDate))
        {
            valid = false;
        }
        if (parsedDate < DateTime.Today)
        {
            valid = false;
        }
        // Marks licenses that expire within seven days, including ones already expired.
        if (parsedDate < DateTime.Today.AddDays(7))
        {
            lessthanAWKmo = true;
        }
        if (!string.Equals(program, assemblyName, StringComparison.OrdinalIgnoreCase))
        {
            valid = false;
        }
        // "DEMO" is compared case-sensitively and sets licensed without checking the number; any
        // other value must equal GarpLicenseNo, ignoring case.
        if (garpLicense.Equals("DEMO"))
        {
            licensed = true;
        }
        else
        {
            licensed = false;
            if (!string.Equals(garpLicense, GarpLicenseNo, StringComparison.OrdinalIgnoreCase))
            {
                valid = false;
            }
        }
        // Picks one of four messages: invalid, DEMO, expiring within a week, or licensed until;
        // each goes to the JS showSnackbar without waiting for it.
        if (valid == true)
        {
            if (licensed == true)
            {
                _ = JSRuntime.InvokeVoidAsync("showSnackbar", "info", GetMessage("Message_LICENSED_FOR") + " " + expectedDate);
            }
            else
            {
                if (lessthanAWKmo == true)
                {
                    _ = JSRuntime.InvokeVoidAsync("showSnackbar", "info", GetMessage("Message_LICENSE_EXPIRING") + " " + expectedDate);
                }
                else
                {
                    _ = JSRuntime.InvokeVoidAsync("showSnackbar", "info", GetMessage("Message_LICENSED_UNTIL") + " " + expectedDate);
                }
            }
        }
        else
        {
            _ = JSRuntime.InvokeVoidAsync("showSnackbar", "info", GetMessage("Message_LICENSE_INVALID") + " " + expectedDate);
        }
        return valid;
    }
    // VERSION CHECK
    public async Task<UpdateResult> VersionCheck()
    {
        try
        {
            // The literal text "manifestFilename" is what checkForUpdates receives.
            string manifestFilename = "manifestFilename";
            var updateInfo = await JSRuntime.InvokeAsync<UpdateInfo>("checkForUpdates", manifestFilename);
            // Every "v" is removed before parsing, e.g. "v1.2.3" becomes 1.2.3; a latest "v1.3"
            // then compares greater and reports an update.
            var currentVer = new Version(AppHelper.packageInfo.PackageVersion.Replace("v", ""));
            var latestVer = new Version(updateInfo.version.Replace("v", ""));
            return new UpdateResult
            {
                IsUpdateAvailable = latestVer > currentVer,
                CurrentVersion = currentVer,
                LatestVersion = latestVer,
                DownloadUrl = updateInfo.downloadUrl,
                ReleaseNotes = updateInfo.notes,
                Mandatory = updateInfo.mandatory
            };
        }
        catch (Exception ex)
        {
            // Any failure, including a version text Version cannot parse, becomes a result with
            // Error set and no update.
            return new UpdateResult { Error = ex.Message, IsUpdateAvailable = false };
        }
    }
    // LOAD SETTINGS
    private async Task<PluginSettings.Settings> LoadSettingsAsync()
    {
        try
        {
            // 1. Versuch: User-Datei
            var userFileName = a.ho.잴쟥() + Service.UserId + a.ho.읻();
            var json = await AppHelper.GetFile(Service, userFileName);
            if (!string.IsNullOrWhiteSpace(json))
            {
                var settings = JsonSerializer.Deserialize<PluginSettings.Settings>(json);
                if (settings is not null)
                {
                    return settings;
                }
            }
            // 2. Versuch: Default-Datei
            var defaultFileName = a.ho.쟓잼();
            var json2 = await AppHelper.GetFile(Service, defaultFileName);
            if (!string.IsNullOrWhiteSpace(json2))
            {
                var settings = JsonSerializer.Deserialize<PluginSettings.Settings>(json2);
                if (settings is not null)
                {
                    return settings;
                }
            }
        }
        catch (Exception)
        {
        }
        // Reached when neither file gave settings; the caller then applies the defaults of a new
        // Settings.
        return new PluginSettings.Settings();
    }
    // GET USER FAVORITES
    private async Task<UserFavorites> GetFavoritesAsync()
    {
        try
        {
            // Same path pattern as SaveFavoritesAsync and ExportFavoritesAsync use.
            var path = Path.Combine(AppHelper.PluginPath, $"favorites_{Service.UserId}.json");
            var data = await Service.ApiHttpClient.GetByteArrayAsync(path);
            var user = JsonSerializer.Deserialize<UserFavorites>(Encoding.UTF8.GetString(data));
            if (user is not null)
            {
                return user;
            }
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
        }
        catch (Exception ex)
        {
            favoritesUnreadable = true;
            Snackbar.Add(ex.Message, Severity.Error);
        }
        // A missing file (HTTP 404) means no favorites yet and leaves favoritesUnreadable false;
        // other errors set it and show the message. Both cases, and a null deserialization, return
        // an empty list for the current user.
        return new UserFavorites { UserId = Service.UserId };
    }
    // GET FAVORITE MAPPING FILES
    private async Task<ReportWrapper?> GetMappingFilesAsync()
    {
        try
        {
            // Any failure, including bad JSON, yields an empty ReportWrapper instead of an
            // exception.
            var path = Path.Combine(AppHelper.PluginPath, a.ho.쟓잖());
            var fileData = await Service.ApiHttpClient.GetByteArrayAsync(path);
            return JsonSerializer.Deserialize<ReportWrapper>(Encoding.UTF8.GetString(fileData)) ?? new ReportWrapper();
        }
        catch { return new ReportWrapper(); }
    }
    // EXPORT FAVORITES FILE
    private async Task ExportFavoritesAsync()
    {
        try
        {
            // Exports the stored file as fetched from the server, not a fresh serialization of
            // favorites.
            var path = Path.Combine(AppHelper.PluginPath, $"favorites_{Service.UserId}.json");
            var utf8 = await Service.ApiHttpClient.GetByteArrayAsync(path);
            // An empty file gets the export warning instead of an empty download.
            if (utf8 != null && utf8.Length > 0)
            {
                var base64 = Convert.ToBase64String(utf8);
                // Bytes go to the JS dlFile function as base64 with a data URI prefix for UTF-8
                // text.
                await JSRuntime.InvokeVoidAsync("dlFile", base64, "data:text/plain;charset=utf-8;base64");
            }
            else
            {
                Snackbar.Add(GetMessage("Message_Export_Error"), Severity.Warning);
            }
        }
        catch (Exception ex)
        {
            Snackbar.Add(ex.Message, Severity.Error);
        }
    }
    // SAVE FAVORITES TO JSON FILE
    private async Task SaveFavoritesAsync()
    {
        try
        {
            string filename = Path.Combine(AppHelper.PluginPath, $"favorites_{Service.UserId}.json");
            // The whole list is written on every change, indented.
            var json = JsonSerializer.Serialize(favorites, new JsonSerializerOptions { WriteIndented = true }); // Readablejson
            var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(json));
            using var request = new HttpRequestMessage(HttpMethod.Post, filename);
            // Posts the JSON as a multipart file to the target path, with the full path as form
            // field name and favorites_<userId>.json as file name; disposing the form also
            // disposes the stream content.
            using var form = new MultipartFormDataContent { { new StreamContent(memoryStream), filename, $"favorites_{Service.UserId}.json" } };
            request.Content = form;
            (await Service.ApiHttpClient.SendAsync(request)).EnsureSuccessStatusCode();
        }
        catch (Exception ex)
        {
            // A failed save leaves the in-memory list and favoriteSet changed, so the page shows
            // the change until it is reloaded.
            Console.WriteLine($"Error saving favorites: {ex.Message}");
            Snackbar.Add(ex.Message, Severity.Error);
        }
    }
    // CHECK FILTERED MAPPING FILES LIST
    private IEnumerable<KeyValuePair<string, FavoriteEntry>> FilteredMappingFilesList()
    {
        // Keeps only entries with at least one favorite file; every branch sorts by the numeric
        // generator.
        if (selectedGenerator == FavoritesTab)
        {
            return filteredMappingFilesList.Where(x => x.Value.Files.Any(f => IsFavorite(x.Key, f.Id, f.FileName))).OrderBy(x => int.Parse(x.Value.Generator));
        }
        if (string.IsNullOrWhiteSpace(selectedGenerator))
        {
            return filteredMappingFilesList.OrderBy(k => int.Parse(k.Value.Generator));
        }
        // Exact match on the generator number stored in the entry.
        return filteredMappingFilesList.Where(x => x.Value.Generator == selectedGenerator).OrderBy(x => int.Parse(x.Value.Generator));
    }
    // BUILD TABLE ROWS
    private IEnumerable<FavoriteRow> FavoriteRows()
    {
        // e.g. "  Abc " becomes "abc"; matching below checks whether Id or Title contains it,
        // ignoring case.
        var search = string.IsNullOrWhiteSpace(searchString) ? string.Empty : searchString.Trim().ToLowerInvariant();
        foreach (var item in FilteredMappingFilesList())
        {
            var generatorKey = item.Key;
            var entry = item.Value;
            var generatorNumber = entry.Generator;
            // Falls back to the raw key when no localized name exists.
            var generatorName = generatorKeyNames.ContainsKey(generatorKey) ? generatorKeyNames[generatorKey] : generatorKey;
            var files = entry.Files ?? new List<MappingFileEntry>();
            if (selectedGenerator == FavoritesTab)
            {
                // In favorites mode non-favorite files are dropped even inside an entry that has
                // favorites.
                files = files.Where(f => IsFavorite(generatorKey, f.Id, f.FileName)).ToList();
            }
            if (!string.IsNullOrEmpty(search))
            {
                files = files.Where(f => (!string.IsNullOrEmpty(f.Id) && f.Id.ToLowerInvariant().Contains(search))
                                      || (!string.IsNullOrEmpty(f.Title) && f.Title.ToLowerInvariant().Contains(search))).ToList();
            }
            // Generators left without files produce no rows at all, not even a header.
            if (files == null || !files.Any())
            {
                continue;
            }
            // One header row per generator, then one row per remaining file; rows are produced
            // lazily each time the table enumerates.
            yield return new FavoriteRow
            {
                IsHeader = true,
                Generator = generatorKey,
                GeneratorNumber = generatorNumber,
                GeneratorName = generatorName
            };
            foreach (var file in files)
            {
                yield return new FavoriteRow
                {
                    IsHeader = false,
                    Generator = generatorKey,
                    GeneratorNumber = generatorNumber,
                    GeneratorName = generatorName,
                    Id = file.Id,
                    Title = file.Title,
                    FileName = file.FileName,
                    Note = file.Note
                };
            }
        }
    }
    // HANDLE OPEN REPORT
    private async Task OpenFileContent(string generatorName, string generator, string id, string fileName)
    {
        try
        {
            // An empty file does nothing; a failure at any step is logged and the page stays where
            // it is.
            var path = Path.Combine(AppHelper.PluginPath, a.ho.쟄쟵() + fileName);
            var content = await Service.ApiHttpClient.GetByteArrayAsync(path);
            var contentText = Encoding.UTF8.GetString(content);

            if (!string.IsNullOrEmpty(contentText))
            {
                // JSON-Dokument deserialisieren
                var parsed = JsonSerializer.Deserialize<MappingConfig>(contentText);

                // A null document or missing Mapping gives a report with no columns.
                var parsedEntries = parsed?.Mapping ?? new List<MappingRow>();

                // ReportModel initialisieren
                var report = new AlriTec.ReportGenerator.ReportModel
                {
                    Id = generator + id,
                    Name = $"{generator[2..]}.{id}.{generatorName}",
                    Data = new List<AlriTec.ReportGenerator.ReportColumn>()
                };

                // Einträge ergänzen
                foreach (var p in parsedEntries)
                {
                    var newLocation = new AlriTec.ReportGenerator.ReportColumn
                    {
                        KEY = int.Parse(p.Cell),
                        ROW = p.Row,
                        COL = p.Column,
                        Format = p.Format,
                        TXT = p.Text,
                        Break = p.NewLine,
                        Hold = p.Hold,
                        Summarize = p.Sum,
                    };
                    report.Data.Add(newLocation);
                }

                var fileContentJson = JsonSerializer.Serialize(report);
                // Missing answers or questions are stored as empty JSON collections rather than
                // null.
                var lockedDialogAnswers = parsed?.LockedDialogAnswers ?? new Dictionary<string, LockedDialogAnswer>();
                string lockedDialogAnswersJson = JsonSerializer.Serialize(lockedDialogAnswers);
                var DateFormatQuestions = parsed?.DateFormatQuestions ?? new HashSet<string>();
                string DateFormatQuestionsJson = JsonSerializer.Serialize(DateFormatQuestions);

                // All four values are stored before navigating to report.main without a forced
                // reload.
                await JSRuntime.InvokeVoidAsync("storeReportSettings", "reportCache", fileContentJson);
                await JSRuntime.InvokeVoidAsync("storeReportSettings", "lockedDialogAnswersCache", lockedDialogAnswersJson);
                await JSRuntime.InvokeVoidAsync("storeReportSettings", "DateFormatQuestionsCache", DateFormatQuestionsJson);
                await JSRuntime.InvokeVoidAsync("storeReportSettings", "GarpDescCache", fileName);
                NavigationManager.NavigateTo("report.main", false);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }
    // ADD TO THE FAVORITES LIST
    private async Task AddFavoriteAsync(string generator, string id, string fileName)
    {
        var entry = new FavoriteReport { Generator = generator, Id = id, FileName = fileName };
        // Ignores exact duplicates, and all additions while the favorites file is unreadable.
        if (favoritesUnreadable || favorites.Reports.Any(x => x.Generator == generator && x.Id == id && x.FileName == fileName))
        {
            return;
        }
        favorites.Reports.Add(entry);
        // Both lists change before the save, so the mark shows even if saving fails.
        favoriteSet.Add($"{generator}|{id}|{fileName}");
        await SaveFavoritesAsync();
        await InvokeAsync(StateHasChanged);
    }
    // REMOVE FROM THE FAVORITES LIST
    private async Task RemoveFavoriteAsync(string generator, string id, string fileName)
    {
        // An entry not in the list is ignored without saving.
        var exists = favorites.Reports.FirstOrDefault(x => x.Generator == generator && x.Id == id && x.FileName == fileName);
        if (exists == null)
        {
            return;
        }
        favorites.Reports.Remove(exists);
        favoriteSet.Remove($"{generator}|{id}|{fileName}");
        await SaveFavoritesAsync();
        await InvokeAsync(StateHasChanged);
    }
    // CHECK FAVORITES 
    private bool IsFavorite(string generator, string id, string fileName)
    {
        // Must use the same key format the set is built with.
        var key = $"{generator}|{id}|{fileName}";
        return favoriteSet.Contains(key);
    }
    // DRAWER TOGGLE BUTTON
    private void BtnDrawer_OnClick()
    {
        (isCheckOpenDrawerRight) = !(isCheckOpenDrawerRight);
    }
    // CLOSE DRAWER
    private void CloseDrawer()
    {
        isCheckOpenDrawerRight = false;
    }
    #endregion

    /// <summary>
    /// Flat table row; header rows fill only the generator fields, file rows also carry Id, Title,
    /// FileName and Note.
    /// </summary>
    public class FavoriteRow
    {
        public bool IsHeader { get; set; }
        public string Generator { get; set; } = string.Empty;
        public string GeneratorName { get; set; } = string.Empty;
        public string GeneratorNumber { get; set; } = string.Empty;
        public string Id { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        /// <summary>
        /// Copied as is from the mapping file entry and may be null.
        /// </summary>
        public List<string> Note { get; set; }
    }
}
