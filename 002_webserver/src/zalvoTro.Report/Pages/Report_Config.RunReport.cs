/*
 * Runs a report for the configuration page over a server session and posts the locked dialog
 * answers afterwards. RunReport and RunReportParallel both serialize _reportModel, create a
 * session with api/session/create, and open a GarpSocket for that session and company. A
 * ReportGenerator with ReceiveMessage as its callback then fills rawFormats or rawResults, and the
 * session is passed to DeleteSession. Both toggle loading and statusText around the work and
 * report the outcome through the snackbar. PostReport checks the dialog and the selected report,
 * rebuilds _lockedDialogAnswers from lockedQuestions, copies dialogLockForce into dialogUnLock and
 * uploads the report file.
 */
using System.Collections.Concurrent;
using System.Net.Http.Json;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using zalvoTro.Report.Models;
using AlriTec;
using static AlriTec.ReportGenerator;
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Plugin.Shared;
// <Mappings>
// </Mappings>
// <Simple-Upload>
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Net.Http;
// </Simple-Upload>

namespace zalvoTro.Report.Pages;

public partial class Report_Config
{
    /// <summary>
    /// Run the report synchron.
    /// </summary>
    private async Task RunReport()
    {
        // Any failure lands in the catch below, which resets loading and statusText and shows an
        // error snackbar. This covers session creation, an error status from
        // EnsureSuccessStatusCode and errors from the generator.
        try
        {
            loading = true;
            statusText = LangResource("StartReport");

            _reportModel.RangeFrom = _reportModel.RangeFrom;
            _reportModel.RangeTo = _reportModel.RangeTo;
            _reportModel.Date = _reportModel.Date;
            _reportModel.Dialog = _reportModel.Dialog;
            // The model is serialized once before any network call, so later edits to _reportModel
            // do not change a run already in progress.
            var reportJson = JsonSerializer.Serialize(_reportModel);
            // Renders the status text before the first network await.
            await InvokeAsync(StateHasChanged);

            {   
                var session = new SessionDto();
                var response = await AppPluginService.ApiHttpClient.PostAsync($"api/session/create",
                    new StringContent(string.Empty, Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();

                // A null body gives an empty SessionDto, and its SessionId is passed to the socket
                // as it is.
                session = await response.Content.ReadFromJsonAsync<SessionDto>() ?? new ();

                // The finally passes the session to DeleteSession whether or not the report
                // succeeded, and any exception still reaches the outer catch.
                try
                {
                    using (var socket = new GarpSocket(AppPluginService.ApiHttpClient, session.SessionId, AppPluginService.CompanyId))
                    {
                        var reportGenerator = new ReportGenerator(socket);
                        // ReceiveMessage is subscribed before the report starts, so messages
                        // raised during the run reach the page.
                        reportGenerator.Callback += ReceiveMessage;
                        rawFormats = await reportGenerator.RawReportAsync(reportJson, this.MyBufferRecordSize);
                    }
                }
                finally
                {
                    DeleteSession(session); 
                }
            }

            loading = false;
            statusText = string.Empty;
            await InvokeAsync(StateHasChanged);

            // {COUNT} becomes the number of entries in rawFormats, for example "3" for three
            // formats.
            SnackbarRef.Add(
                LangResource("SnackbarRunReport")
                    .Replace("{COUNT}", rawFormats.Count.ToString()),
                Severity.Success);
        }
        catch (Exception ex)
        {
            loading = false;
            statusText = string.Empty;
            Console.WriteLine($"{LangResource("ConsoleException")}{ex.Message}"); 
            SnackbarRef.Add($"{LangResource("SnackbarException")}{ex.Message}", Severity.Error);
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Unlike RunReport, this method keeps the session in the _sessioninfo field and builds the
    /// socket from _httpClient. It also calls RunReportAsync with MyBreakAfterPage and the language
    /// prefix, and stores the result in rawResults.
    /// </summary>
    private async Task RunReportParallel()
    {
        loading = true;
        statusText = LangResource("StartReport");
        _reportModel.RangeFrom = _reportModel.RangeFrom;
        _reportModel.RangeTo = _reportModel.RangeTo;
        _reportModel.Date = _reportModel.Date;
        _reportModel.Dialog = _reportModel.Dialog;
        var reportJson = JsonSerializer.Serialize(_reportModel);

        // Resetting _sessioninfo keeps an id from an earlier run from passing the check below.
        _sessioninfo = new SessionDto();
        
        var mappingConfig = new MappingConfig() {
            Mapping = new List<MappingRow>()
        };

        statusText = LangResource("CreateSession");
        await InvokeAsync(StateHasChanged);
        try
        {
            // Session creation errors are only logged here, and the empty-SessionId check that
            // follows turns them into the exception shown to the user.
            try
            {
                var response = await AppPluginService.ApiHttpClient.PostAsync($"api/session/create",
                    new StringContent(string.Empty, Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                if (!response.IsSuccessStatusCode)
                {
                    var error = await response.Content.ReadAsStringAsync();
                    throw new Exception($"{LangResource("ErrorCreatingSession")}{response.StatusCode} / {error}");
                }
                
                _sessioninfo = await response.Content.ReadFromJsonAsync<SessionDto>();
            }
            catch(Exception ex)
            {
                Console.WriteLine($"{LangResource("ExceptionCreatingSession")}{ex.Message}");
            }
            // A null DTO or an empty id throws into the outer catch.
            if (string.IsNullOrEmpty(_sessioninfo?.SessionId))
                throw new Exception(LangResource("ErrorCreatingSession"));
            using GarpSocket _socket = new GarpSocket(_httpClient, _sessioninfo.SessionId, AppPluginService.CompanyId);
            var reportGenerator = new ReportGenerator(_socket);
            reportGenerator.Callback += ReceiveMessage;
            rawResults = await reportGenerator.RunReportAsync(reportJson, MyBreakAfterPage, this.MyBufferRecordSize, LocalLanguageService.languagePrefix);
            DeleteSession(_sessioninfo); 
            await RefreshUI();
        }
        catch (Exception ex)
        {
            // Clears rawResults so the page shows no partial output after a failure.
            DeleteSession(_sessioninfo);
            rawResults = new();
            SnackbarRef.Add($"{LangResource("SnackbarException")}{ex.Message}", Severity.Error);
        }
        // Runs after both the success path and the error path.
        loading = false;
    }

    /// <summary>
    /// Post report to backend.
    /// </summary>
    private async Task PostReport()
    {
        // A null model or a null or empty Dialog list stops the post with a warning.
        if (_reportModel?.Dialog == null || !_reportModel.Dialog.Any() ) 
        {
            SnackbarRef.Add(LangResource("SnackbarEnterliquidity"), Severity.Warning);
            return;
        }

        if (selectedReport == null)
        {
            SnackbarRef.Add(LangResource("SnackbarRunreport"), Severity.Warning);
            return;
        }

        // Pidgin Locked Prüfen
        if (lockedQuestions.Any() == false
            && _lockedDialogAnswers.Any()
            && dialogLockForce.Any() == false)
        {
            // Asks for confirmation only when no question is newly selected or forced but earlier
            // locked answers exist. Any result other than true, such as cancel or closing the box,
            // aborts.
            var result = await DialogService.ShowMessageBox(
                        LangResource("DialogTitlesperrstatus"),
                        ((MarkupString)LangResource("DialogQuestionLockpigeon").Replace("{COUNT}", _lockedDialogAnswers.Count.ToString()) ),
                        LangResource("DialogButtondelockierung"),
                        LangResource("DialogButtonCancel"), null,
                        new DialogOptions()
                        {
                            CloseButton = false,
                            MaxWidth = MaxWidth.Large
                        });

            if(result != true) return;                 
        }

        // With no locks, forced locks, existing locked answers or unlocks, there is nothing to
        // post.
        if(lockedQuestions.Any() == false 
            && dialogLockForce.Any() == false 
            && _lockedDialogAnswers.Any() == false
            && dialogUnLock.Any() == false )
        {
            SnackbarRef.Add(LangResource("SnackbarChangeSomething"), Severity.Info);
            return;
        }

        // The dictionary is rebuilt only from lockedQuestions. If three answers were locked before
        // and two questions are selected now, the count afterwards is two.
        _lockedDialogAnswers.Clear();

        // alle gesperrten holen
        foreach (var item in lockedQuestions)
        {
            // Matches on the question text and takes the first hit. A question with no match is
            // logged and left out of the count.
            var d = _reportModel.Dialog?.FirstOrDefault(x=>x.Question == item);
            if(d != null)
            {
                // The indexer assignment means a repeated question overwrites its entry instead of
                // throwing.
                _lockedDialogAnswers[item] = new LockedDialogAnswer
                    {
                        Question = item,
                        Answer = d.Answer,
                        IsLocked = true,
                        LockedDate = DateTime.Now,
                        LockedBy = AppPluginService.UserId
                    };
            }
            else
                Console.WriteLine($"{LangResource("ConsoleNotfound")}{item}{LangResource("ConsoleWasntfound")}");
        }

        // dialogUnLock is replaced by the current contents of dialogLockForce.
        dialogUnLock.Clear();
        foreach (var item in dialogLockForce)
        {
            dialogUnLock.Add(item);
        }

        // The upload happens only when FileName is set, and the success message uses the count of
        // the rebuilt dictionary.
        if (!string.IsNullOrEmpty(selectedReport.FileName))
        { 
            await reportUpload();
            SnackbarRef.Add($"{LangResource("SnackbarReportPosted")}{_lockedDialogAnswers.Count}{LangResource("SnackbarReportPostedTrail")}", Severity.Success);
        }
        else
        {
            SnackbarRef.Add(LangResource("SnackbarBadthere").Replace("{COUNT}", _lockedDialogAnswers.Count.ToString() ), Severity.Info);
        }
    }

    /// <summary>
    /// Passes the selected FileName and false to UploadFilesAsync, and does nothing when no report
    /// is selected.
    /// </summary>
    private async Task reportUpload()
    {
        if(selectedReport != null)
            await UploadFilesAsync(selectedReport.FileName, false);
    }
}
