/*
 * Queries a report through a socket-based generator, retitles columns from its first row, and
 * turns its rows into dynamic rows. Separately, it exports the currently displayed rows as an HTML
 * table handed to a browser download function. QueryReport may first resolve a path from a lookup
 * table and give it to the system object. RenderExcel reads columnOptions and displayedRows, which
 * the query results feed elsewhere in the class.
 */
using AlriTec;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using zalvoTro.Report.Models;


namespace zalvoTro.Report.Pages
{
   public partial class Report
   {

      public async Task RenderExcel()
      {
         // The loading flag and wait text are pushed to the UI before the export string is built.
         SetLoading(true);
         statusText = Localize(ReportLocalizedTexts.wait);
         await InvokeAsync(StateHasChanged);

         var report = new StringBuilder();

         // One list drives both the header cells and each row's cells, so a column's header and
         // data stay in the same position; two export columns A and B give two header cells and
         // two data cells per row, in that order.
         var exports = columnOptions.Where(x => x.Export == true).Select(x => new { header = x.Name, key = x.Id }).ToList();

         report.Append(ReportLocalizedTexts.html);
         report.Append(ReportLocalizedTexts.html_head);
         report.Append(ReportLocalizedTexts.html_style);
         report.Append(ReportLocalizedTexts.html_body);

         report.Append(ReportLocalizedTexts.headingStart).Append(Localize(ReportLocalizedTexts.reportKey)).Append(ReportLocalizedTexts.headingSeparator).Append(System.Net.WebUtility.HtmlEncode(reportModel.Name)).Append(ReportLocalizedTexts.headingEnd);
         report.Append(ReportLocalizedTexts.table_start);

         foreach (var header in exports)
         {
            report.Append(ReportLocalizedTexts.table_header).Append(System.Net.WebUtility.HtmlEncode(header.header)).Append(ReportLocalizedTexts.close_header);
         }
         report.Append(ReportLocalizedTexts.close_header_row);


         foreach (var row in displayedRows)
         {
            report.Append(ReportLocalizedTexts.tr);
            foreach (var row_data in exports)
            {
               // Each cell is looked up by the column key and HTML-encoded, like the headers and
               // report name.
               report.Append(ReportLocalizedTexts.table_data).Append(System.Net.WebUtility.HtmlEncode(row[row_data.key])).Append(ReportLocalizedTexts.close_data);
            }
            report.Append(ReportLocalizedTexts.close_tr);
         }
         report.Append(ReportLocalizedTexts.table_end);

         // The success message and loading reset come before the download call.
         Snackbar.Add(Localize(ReportLocalizedTexts.exported) ?? "", Severity.Success);

         SetLoading(false);
         await InvokeAsync(StateHasChanged);


         // The whole HTML document goes to the JavaScript function as a single string.
         await JSRuntime.InvokeVoidAsync(ReportLocalizedTexts.downloadExcel, report.ToString());
      }

      public async Task<List<DynamicRow>> QueryReport()
      {
         statusText = Localize(ReportLocalizedTexts.wait);

         var result = new List<DynamicRow>();


         var http = GARPAppPluginService.ApiHttpClient;

         List<List<KeyValuePair<int, string>>>? lists = new();


         var filepath = Path.Combine(AppHelper.PluginPath, ReportLocalizedTexts.sqlFile);

         // Row creation happens inside this block, so it finishes before the socket is disposed.
         using (var garpSocket = new GarpSocket(http, currentSession.SessionId, GARPAppPluginService.CompanyId))
         {
            var garpSystem = new GarpSystem(garpSocket);

            ReportGenerator garpReport = new ReportGenerator(garpSocket);
            // Removing before adding leaves the handler subscribed once.
            garpReport.Callback -= OnGeneratorMessage;
            garpReport.Callback += OnGeneratorMessage;


            reportJson = JsonSerializer.Serialize(reportModel);

            // The path lookup runs only when some data column has this MATCH value; a null Data
            // list skips it.
            if (reportModel.Data?.Any(x => x.MATCH == Defines.elevenDigitsNumber) ?? false)
            {
               var person = await GarpTable.InitTableAsync(garpSocket, Defines.gblist0001, new List<string>() { DbColumn.company, Defines.user, Defines.gblist0001Person, "서무부부차장" }).ConfigureAwait(true);

               // Two lookups: the first, keyed by company, supplies a field value; the second uses
               // that value in its key to read two fields, which are trimmed and joined into
               // garpPath.
               if (await person.Find(ReportLocalizedTexts.company + garpSocket.company).ConfigureAwait(true))
               {
                  var 서무부부차장 = person.GetFieldByName("서무부부차장").Value();
                  if (await person.Find(ReportLocalizedTexts.companyPerson + garpSocket.company + 서무부부차장).ConfigureAwait(true))
                  {
                     garpPath = person.GetFieldByName(Defines.user).Value().Trim();
                     garpPath += person.GetFieldByName(Defines.gblist0001Person).Value().Trim();
                  }
               }


               // If either lookup fails, garpPath keeps whatever value it already held, and that
               // value is still assigned.
               garpSystem.path = garpPath;
               person = null;
            }

            var cols = -1;
            // Null dialog answers, range bounds and date are sent as empty strings; the first data
            // key is passed alongside the full key list.
            var reportResult = await garpReport.RawReportAsync(reportModel.Id, reportModel.Dialog.ToDictionary(d => d.Question, d => d.Answer ?? ""), reportModel.Data.Select(x => x.KEY).ToArray(), reportModel.Data.Select(x => x.KEY).FirstOrDefault(), reportModel.RangeFrom ?? "", reportModel.RangeTo ?? "", reportModel.Date ?? "");

            if (reportResult == null)
            {
               Snackbar.Add(Localize(ReportLocalizedTexts.queryError) ?? "", Severity.Error);
               // A null result shows an error message and returns an empty list.
               return [];
            }


            if (reportResult?.Count > 0 && reportResult.Any())
            {
               var firstRow = reportResult.First();
               // Only displayed columns count, taken in POS order.
               var cols2 = reportModel.Data.Where(x => x.DISPLAY == true).OrderBy(x => x.POS).ToList();

               // 새로운 방식: 0-base로 30개 배열 초기화
               object[] queryValues = new object[30]; // 0~29 인덱스

               // 각 Format별로 쿼리 값을 직접 할당
               foreach (var col in cols2)
               {
                  // A Format like "F3" parses to 3 and fills slot 2 with that column's first-row
                  // value; indexes outside 1..30 are ignored, and a later column with the same
                  // index overwrites an earlier one.
                  if (col.Format?.Length > 1 && int.TryParse(col.Format.Substring(1), out int formatIndex) && formatIndex >= 1 && formatIndex <= 30)
                  {
                     var value = firstRow.FirstOrDefault(x => x.Key == col.KEY).Value ?? "";
                     queryValues[formatIndex - 1] = value; // 0-base로 배열에 저장
                  }
               }

               // 그리고 컬럼 타이틀 생성
               foreach (var header in columnOptions.ToList())
               {
                  var col = reportModel.Data.FirstOrDefault(x => x.Id == header.Id);
                  if (col != null && !string.IsNullOrEmpty(col.TXT) && col.TXT.Contains(ReportLocalizedTexts.placeholderStart) &&
                      col.TXT.Contains(ReportLocalizedTexts.placeholderEnd))
                  {
                     try
                     {
                        // Slots map to placeholders, so {0} takes the F1 value; unfilled slots are
                        // null and print as empty. If formatting throws, the header keeps its old
                        // name.
                        header.Name = string.Format(col.TXT, queryValues);
                     }
                     catch
                     {
                        //ignore
                     }
                  }
               }
            }



            // Rows are converted concurrently, and Task.WhenAll returns them in the source order.
            result = (await Task.WhenAll(reportResult.Select(CreateRowAsync))).ToList();

         }

         return result;
      }



   }
}
