/*
 * Loads the question dialog for the current report from the server into the page model, then
 * layers stored answers on top. Navigate and ReloadFields follow the same path: open a socket,
 * auto-login, fetch question/answer pairs for the current language, copy them into configDialog
 * and reportModel.Dialog, apply globally locked answers, then apply the user's saved range and
 * answers for reportModel.Id. Locked answers go in before user answers, and user answers skip
 * locked questions, so locks take precedence. ReloadFields first reloads locked answers and the
 * lock hash set through JavaScript interop.
 */
using AlriTec;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Plugin.Shared;
using Microsoft.JSInterop;
using System.Linq;
using System.Text.Json;
using zalvoTro.Report.Models;
using System.IO.Compression;

namespace zalvoTro.Report.Pages;

public partial class Report : ComponentBase
{	
	/// <summary>
	/// Fetches the dialog and, on any exception, shows a message box and returns with the dialog
	/// left empty.
	/// </summary>
	private async Task Navigate()
	{
		// Clearing before the fetch means a failed fetch shows no questions left over from the
		// previous report.
		reportModel.Dialog.Clear();
		configDialog.Clear();

		HttpClient httpClient = GARPAppPluginService.ApiHttpClient;
		List<KeyValuePair<String, String>> answerhelp = new();
		try
		{
			Console.WriteLine(ReportTexts.NavigateStarting() + reportModel.Id);
			using GarpSocket socket = new(httpClient, currentSession.SessionId, GARPAppPluginService.CompanyId);
			GarpSystem system = new GarpSystem(socket);
			await system.AutoLogin(GARPAppPluginService.UserId, GARPAppPluginService.UserId, ReportTexts.LoginKey(), plugins.Info.License.MaxUsers.ToString()).ConfigureAwait(true);

			ReportGenerator reportGenerator = new ReportGenerator(socket);
			// Detaching before attaching keeps OnGeneratorMessage subscribed only once.
			reportGenerator.Callback -= OnGeneratorMessage;
			reportGenerator.Callback += OnGeneratorMessage;
			answerhelp = await reportGenerator.GetReportDialogAsync(currentReportId, LanguageService.languagePrefix);
			Console.WriteLine(ReportTexts.QuestionsReceived() + (answerhelp?.Count ?? 0) + ReportTexts.QuestionsSuffix());
		}
		catch (JsonException exception)
		{
			SetReportModelLoading(false);
			Console.WriteLine(ReportTexts.JsonErrorLog() + exception.Message);
			var options = new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.Medium };
			string box = Localize(ReportTexts.ErrorTitle()) + ReportTexts.LineBreak() + Localize(ReportTexts.JsonErrorHint()) + ReportTexts.LineBreak() + ReportTexts.JsonErrorDetailFirst() + ReportTexts.JsonErrorDetailSecond() + ReportTexts.JsonErrorDetailThird() + exception.Message;
			var result = await DialogService.ShowMessageBox(Localize(ReportTexts.ErrorTitle()), box, ReportTexts.OkText(), null, null, options);
			isReportModelLoading = false;
			await InvokeAsync(StateHasChanged);
			return;
		}
		catch (Exception exception)
		{
			SetReportModelLoading(false);
			Console.WriteLine(ReportTexts.ErrorLog() + exception.Message);
			var options = new DialogOptions { CloseButton = false, MaxWidth = MaxWidth.Medium };
			var result = await DialogService.ShowMessageBox(Localize(ReportTexts.ErrorTitle()),  Localize(ReportTexts.ErrorMessage()) + ReportTexts.LineBreak() + exception.Message, ReportTexts.OkText(), null, null, options);
			isReportModelLoading = false;
			await InvokeAsync(StateHasChanged);
			return;
		}

		foreach (var pair in answerhelp)
		{
			// The first value for a key wins; for pairs (A,1),(A,2), configDialog[A] is 1 and the
			// duplicate is only logged.
			if (configDialog.ContainsKey(pair.Key))
			{																			
				Console.WriteLine(ReportTexts.DuplicateKey() + pair.Key);
			}
			else
			{
				configDialog[pair.Key] = pair.Value;
			}
		}

		// DistinctBy also keeps the first pair per key, so rows here agree with configDialog.
		foreach (var system in answerhelp.DistinctBy(x => x.Key))
		{
			var answerStatic = new ReportGenerator.ReportDialog
			{
				Question = system.Key, Answer = system.Value
			};
			reportModel.Dialog.Add(answerStatic);
		}

		Console.WriteLine(ReportTexts.DialogCountPrefix() + reportModel.Dialog.Count + ReportTexts.DialogCountSuffix());

		ApplyGlobalLockedDialogAnswers();		
		if (userDialogAnswers.Reports.TryGetValue(reportModel.Id, out var test))
		{
			// The saved range is read from the first stored answer only; empty values keep the
			// current model range.
			var range = test.FirstOrDefault();
			if (range != null)
			{
				if (!string.IsNullOrEmpty(range.RangeFrom))
				{
					reportModel.RangeFrom = range.RangeFrom;
				}

				if (!string.IsNullOrEmpty(range.RangeTo))
				{
					reportModel.RangeTo = range.RangeTo;
				}
			}

			foreach (var answer in test)
			{
				// Wildcard entries are not matched to rows, and locked questions keep their locked
				// value.
				if (!IsWildcardPattern(answer.Question) && !IsQuestionLocked(answer.Question))
				{
					// Saved answers whose question is absent from the fetched dialog are dropped.
					var row = reportModel.Dialog.FirstOrDefault(x => x.Question == answer.Question);
					if (row != null)
					{
						row.Answer = answer.Answer;
					}
				}
			}
		}
			
		// InvokeAsync runs the re-render on the component's dispatcher.
		await InvokeAsync(StateHasChanged);	
	}

	/// <summary>
	/// Like Navigate, but reloads lock state from storage first and has no catch around the server
	/// calls, so their failures propagate to the caller.
	/// </summary>
	private async Task ReloadFields()
	{
		reportModel.Dialog.Clear();
		configDialog.Clear();
		lockedDialogAnswers.Clear();
		lockHash.Clear();

		try
		{
			var loaded = await JSRuntime.InvokeAsync<string>(ReportTexts.StorageGetItem(), ReportTexts.LockedAnswersKey());
			if (!string.IsNullOrWhiteSpace(loaded))
			{
				// A JSON null yields an empty dictionary instead of null.
				lockedDialogAnswers = JsonSerializer.Deserialize<Dictionary<string, LockedDialogAnswer>>(loaded) ?? new Dictionary<string, zalvoTro.Report.Models.LockedDialogAnswer>();
			}
		}
		catch (Exception exception)
		{
			Console.WriteLine(ReportTexts.LockedAnswersLoadError() + exception.Message);
			lockedDialogAnswers = new Dictionary<string, LockedDialogAnswer>();
		}

		try
		{
			var loadednohash = await JSRuntime.InvokeAsync<string>(ReportTexts.StorageGetItem(), ReportTexts.LockHashKey());
			if (!string.IsNullOrWhiteSpace(loadednohash))
			{
				lockHash = JsonSerializer.Deserialize<HashSet<String>>(loadednohash) ?? new HashSet<String>();
			}
		}
		catch (Exception exception)
		{
			// Same fallback for the lock hash set: an empty set.
			Console.WriteLine(ReportTexts.LockHashLoadError() + exception.Message);
			lockHash = new HashSet<String>();
		}

		HttpClient httpClient = GARPAppPluginService.ApiHttpClient;
		List<KeyValuePair<String, String>> answerhelp = new();
		using GarpSocket socket = new(httpClient, currentSession.SessionId, GARPAppPluginService.CompanyId);

		GarpSystem system = new GarpSystem(socket);
		await system.AutoLogin(GARPAppPluginService.UserId, GARPAppPluginService.UserId, ReportTexts.LoginKey(), plugins.Info.License.MaxUsers.ToString()).ConfigureAwait(true);

		ReportGenerator reportGenerator = new ReportGenerator(socket);
		reportGenerator.Callback -= OnGeneratorMessage;
		reportGenerator.Callback += OnGeneratorMessage;
		answerhelp = await reportGenerator.GetReportDialogAsync(currentReportId, LanguageService.languagePrefix);



		foreach (var pair in answerhelp)
		{
			// Unlike Navigate, the last duplicate wins here; for (A,1),(A,2), configDialog[A] is 2
			// while the dialog row built below keeps 1.
			configDialog[pair.Key] = pair.Value;

		}

		foreach (var system2 in answerhelp.DistinctBy(x => x.Key))
		{
			var answerStatic = new ReportGenerator.ReportDialog
			{
				Question = system2.Key, Answer = system2.Value
			};
			reportModel.Dialog.Add(answerStatic);
		}

		// Runs after the reload above so it uses the freshly loaded locks.
		ApplyGlobalLockedDialogAnswers();

		if (userDialogAnswers.Reports.TryGetValue(reportModel.Id, out var test))
		{
			var range = test.FirstOrDefault();
			if (range != null)
			{
				if (!string.IsNullOrEmpty(range.RangeFrom))
				{
					reportModel.RangeFrom = range.RangeFrom;
				}

				if (!string.IsNullOrEmpty(range.RangeTo))
				{
					reportModel.RangeTo = range.RangeTo;
				}
			}

			foreach (var answer in test)
			{
				if (!IsWildcardPattern(answer.Question) && !IsQuestionLocked(answer.Question))
				{
					var row = reportModel.Dialog.FirstOrDefault(x => x.Question == answer.Question);
					if (row != null)
					{
						row.Answer = answer.Answer;
					}
				}
			}
		}

		await InvokeAsync(StateHasChanged);
	}
}
