/*
 * Renders localized help-text fragments for the settings page and runs three user actions: a
 * JavaScript call followed by navigation, a confirmed reset of the user's configuration, and a
 * download of per-user files as a backup. The render methods are passed to one another as
 * RenderFragment delegates, so each MudText wrapper draws its content through a sibling method.
 * The reset action replaces the shared settings and settingsScope fields, and the download action
 * sets the downloading flag while it works.
 */
using System.IO.Compression;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;

namespace zalvoTro.Report.Pages;

public partial class Report_Settings
{
    private void RenderTermsPanel5Text(RenderTreeBuilder c)
    {
        c.AddContent(807, Localize(a.ho.자쟌()));
    }

    private void FirstTextFragment(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(812);
        // The content method is passed as a RenderFragment delegate, so its text is drawn inside
        // this MudText when the component renders.
        c.AddAttribute(813, a.ho.쟄(), (RenderFragment)FirstTextContent);
        c.CloseComponent();
    }

    private void FirstTextContent(RenderTreeBuilder c)
    {
        c.AddContent(814, Localize(a.ho.자잪()));
    }

    private void SecondTextFragment(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(819);
        c.AddAttribute(820, a.ho.쟄(), (RenderFragment)SecondTextContent);
        c.CloseComponent();
    }

    private void SecondTextContent(RenderTreeBuilder c)
    {
        c.AddContent(821, Localize(a.ho.자잏()));
    }

    private void ThirdTextFragment(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(826);
        c.AddComponentParameter(827, a.ho.쟉(), a.ho.잕쟖());
        c.AddAttribute(828, a.ho.쟄(), (RenderFragment)ThirdTextContent);
        c.CloseComponent();
        // IsPersonalScope() is checked on every render, so the extra note appears or disappears as
        // the scope changes.
        if (IsPersonalScope())
        {
            c.OpenComponent<MudText>(830);
            c.AddAttribute(831, a.ho.쟄(), (RenderFragment)RenderTermsPanel8Note);
            c.CloseComponent();
        }
    }

    private void ThirdTextContent(RenderTreeBuilder c)
    {
        c.AddContent(829, Localize(a.ho.자쟟()));
    }

    private void RenderTermsPanel8Note(RenderTreeBuilder c)
    {
        c.AddContent(832, Localize(a.ho.자잟()));
    }

    private void RenderTermsNotice(RenderTreeBuilder c)
    {
        c.OpenComponent<MudText>(841);
        c.AddComponentParameter(842, a.ho.쟴쟄(), Typo.body2);
        c.AddAttribute(843, a.ho.쟄(), (RenderFragment)RenderTermsNoticeText);
        c.CloseComponent();
    }

    private void RenderTermsNoticeText(RenderTreeBuilder c)
    {
        // The order matters here: the small icon comes first, then the fixed markup, then the
        // localized notice text, all inside the MudText opened by RenderTermsNotice.
        c.OpenComponent<MudIcon>(844);
        c.AddComponentParameter(845, a.ho.쟑(), a.ho.잕쟷());
        c.AddComponentParameter(846, a.ho.쟴잱(), Size.Small);
        c.CloseComponent();
        c.AddMarkupContent(847, a.ho.자잭());
        c.AddContent(848, Localize(a.ho.잕장()));
    }

    private void RenderClearLabel(RenderTreeBuilder c)
    {
        c.AddContent(858, Localize(a.ho.잕쟆()));
    }

    private void RenderCloseLabel(RenderTreeBuilder c)
    {
        c.AddContent(867, Localize(a.ho.잕잺()));
    }

    async Task ClearAndNavigateAsync()
    {
        // Navigation runs only after this JavaScript call completes, so if the call throws, the
        // page stays where it is.
        await JSRuntime!.InvokeVoidAsync(a.ho.쟊쟎(), a.ho.쟔쟥(), a.ho.잕잦());
        NavigationManager!.NavigateTo(a.ho.쟄잽(), false, false);
    }

    async Task ResetAsync()
    {
        try
        {
            // ShowMessageBox returns a nullable bool, and the message is shown as markup after the
            // placeholder is replaced with the current UserId.
            var confirmed = await DialogService!.ShowMessageBox(Localize(a.ho.쟙잓())!, (MarkupString)Localize(a.ho.쟙재()).Replace(a.ho.쟴쟣(), PluginService.UserId)!, Localize(a.ho.쟙작())!, Localize(a.ho.쟍잿())!);

            // Only an explicit true proceeds, so a false result or a dismissed dialog (null)
            // leaves everything unchanged.
            if (confirmed == true)
            {
                await AppHelper!.DeleteUserConfig(PluginService, PluginService.UserId);
                // If DeleteUserConfig throws, these assignments are skipped, and scope, settings
                // and colours stay as they were while the error goes to the snackbar.
                settingsScope = a.ho.쟊잻();
                settings = Clone(globalSettings);
                // The colours are parsed again because settings was just replaced.
                ParseColours();
            }
        }
        catch (Exception ex)
        {
            Snackbar.Add(ex.Message, Severity.Error);
        }
    }

    async Task DownloadAsync()
    {
        try
        {
            try
            {
                // The flag is set and a render is requested before any files are read, so the UI
                // can show the busy state during the loop.
                downloading = true;

                await InvokeAsync(StateHasChanged);

                // This list has four entries: one fixed name, and three names built from a prefix,
                // the UserId and a shared suffix.
                List<string> fileNames = new List<string>() { a.ho.쟍쟴(), $"{a.ho.쟍잕()}{PluginService.UserId}{a.ho.읻()}", $"{a.ho.쟙잭()}{PluginService.UserId}{a.ho.읻()}", $"{a.ho.쟙쟭()}{PluginService.UserId}{a.ho.읻()}" };
                var now = DateTime.Now;
                var timestamp = now.ToString(a.ho.쟍쟊());
                string backupName = $"{a.ho.쟍자()}{PluginService.UserId}{a.ho.쟙쟲()}{timestamp}{a.ho.쟊잮()}";
                List<object> files = new List<object>();
                foreach (string fileName in fileNames)
                {
                    // Each file has its own try, so one failed read is logged and skipped while
                    // the remaining files are still collected.
                    try
                    {
                        string path = $"{a.ho.쟄쟵()}{fileName}";
                        string? content = await AppHelper!.GetFile(PluginService, path);
                        // Files that are null, empty or whitespace-only are left out, so
                        // files.Count counts only files that have content.
                        if (!string.IsNullOrWhiteSpace(content))
                        {
                            byte[] contentBytes = System.Text.Encoding.UTF8.GetBytes(content);
                            // Content is UTF-8 encoded and then Base64 encoded, and each anonymous
                            // object reaches JavaScript as an object with name and content fields.
                            files.Add(new { name = fileName, content = Convert.ToBase64String(contentBytes) });
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine($"{a.ho.쟍쟫()}{fileName}{a.ho.재()}{e.Message}");
                    }
                }
                if (files.Any())
                {
                    await JSRuntime!.InvokeVoidAsync(a.ho.쟍쟄(),
                        backupName, files);
                    await DialogService!.ShowMessageBox(
                        Localize(a.ho.쟍쟓()),
                        Localize(a.ho.쟍쟔()).Replace(a.ho.쟴쟊(), files.Count.ToString()),
                        Localize(a.ho.쟫쟅())
                    );
                }
                else
                {
                    await DialogService!.ShowMessageBox(
                        Localize(a.ho.쟍쟙()),
                        Localize(a.ho.쟍쟍()),
                        Localize(a.ho.쟫쟅())
                    );
                }
            }
            catch (Exception e)
            {
                // This catch handles failures from the JavaScript call or the dialogs, and appends
                // the exception message to the localized error text.
                Console.WriteLine($"{a.ho.쟍잴()}{e.Message}");
                await DialogService!.ShowMessageBox(
                    Localize(a.ho.쟍쟏()),
                    Localize(a.ho.쟍쟉()) + a.ho.장() + e.Message,
                    Localize(a.ho.쟫쟅())
                );
            }
        }
        finally
        {
            // This runs on every path, so the busy state is always cleared and the page
            // re-renders.
            downloading = false;
            await InvokeAsync(StateHasChanged);
        }
    }
}
