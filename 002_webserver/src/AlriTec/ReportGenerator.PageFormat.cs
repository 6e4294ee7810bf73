/*
 * Builds report definitions for one report queue by opening a table over the shared socket,
 * finding that queue's master record and reading its page format from it. When a Callback is set,
 * one more trimmed field value is sent to it as JSON with a "GDS:" prefix, through the shared
 * _message field. Any failure after the table opens is swallowed, and the caller still gets the
 * object with empty lists.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace AlriTec
{
    public partial class ReportGenerator : IDisposable
    {

        /// <summary>
        /// Return the report definitions for a given queue
        /// </summary>
        /// <param name="reportqueuechanged">Value of the CHG field</param>
        /// <returns>Information about the report</returns>
        public async Task<ReportDefinitions> ReportDefinitionsAsync(string reportqueuechanged)
        {
            ReportDefinitions reportDefinitions = new ReportDefinitions();
            // Both lists start empty and are never filled here, so callers can iterate them
            // without null checks.
            reportDefinitions.reportDefinition = new List<ReportDefinition>();
            reportDefinitions.reportFont = new List<ReportFont>();
            ReportDefinition reportDefinition = new ReportDefinition();

            GarpDataSet reportDefinitionDS = new GarpDataSet();
            // This call sits outside the try, so an exception while opening the table reaches the
            // caller instead of being swallowed.
            reportDefinitionDS = await GarpTable.InitTableAsync(_socket, a.ho.쟓읺(), new List<string>{
                    a.ho.쟄잴(),
                    a.ho.쟄쟔(),
                    a.ho.쟄쟙(),
                    a.ho.쟍잰(),
                    a.ho.쟍쟛(),
                    a.ho.쟍잹(),
                    a.ho.쟍쟐(),
                    a.ho.쟍잃(),
                    a.ho.쟍잠(),
                    a.ho.쟍잷(),
                    a.ho.쟍쟇(),
                    a.ho.쟍쟷(),
                    a.ho.쟍장(),
                    a.ho.쟙쟶(),
                    a.ho.쟍쟆(),
                    a.ho.쟫잳(),
                    a.ho.쟫잻(),
                    a.ho.쟫잊(),
                    a.ho.쟫인(),
                    a.ho.쟫잌(),
                    a.ho.쟍쟞(),
                    a.ho.쟍잺(),
                    a.ho.쟍쟅(),
                    a.ho.쟍쟘(),
                    a.ho.쟍일(),
                    a.ho.쟍잂(),
                    a.ho.쟍잙()
                }).ConfigureAwait(false);

            try
            {
                // The record key is the queue value plus "_MASTER", e.g. "Q1" becomes "Q1_MASTER";
                // if no record matches, PageFormat is never assigned.
                if (await reportDefinitionDS.Find(reportqueuechanged + "_MASTER").ConfigureAwait(true))
                {
                    // A value shorter than four characters makes Substring throw, which the empty
                    // catch absorbs. A value like "A4  X" becomes "A4".
                    reportDefinitions.PageFormat = reportDefinitionDS.GetFieldByName(a.ho.쟄쟙()).Value().Substring(0, 4).Trim();
                    if(Callback != null)
                    {
                        // Serializing a string yields a quoted, escaped JSON string, so the
                        // message looks like GDS:"text". Callback receives _message by ref and may
                        // replace it.
                        _message = "GDS:" + JsonSerializer.Serialize(reportDefinitionDS.GetFieldByName(a.ho.쟍잃()).Value().Trim());
                        Callback(ref _message);
                    }
                }
            }
            catch(Exception)
            {
            }

            // Reached whether or not the record was found or a step failed.
            return reportDefinitions;
        }
    }
}
