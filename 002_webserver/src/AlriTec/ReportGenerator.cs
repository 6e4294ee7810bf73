/*
 * Builds report metadata and HTML page markup from report layout records, working over the
 * GarpSocket the instance is created with. Most public async methods are thin wrappers: they strip
 * '=' from ids, choose a buffered or direct read by bufferSize, or deserialize request JSON, then
 * delegate to GetNodesAsync, GetFolders, GetReportAsync, GenerateReportAsync and similar methods
 * of this partial class. UpdateReportDefinitions turns one layout record into a ReportDefinition
 * whose title parts, visibility and description come from fixed field names and character
 * positions. UpdateCustomBuilderArray lays out definition rows as per-row HTML div lines with one
 * span per cell. SendCustomPage wraps such lines in a section, pads blank lines and hands the page
 * to subscribers through Callback, with _message passed by reference. RunReportAsync stores the
 * request model in _reportModel before generating, so that model stays on the instance between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;



namespace AlriTec
{
    /// <summary>
    /// ReportGenerator
    /// </summary>
    public partial class ReportGenerator : IDisposable
    {
        #region Private variables

        /// <summary>
        /// Socket given to the constructor; the instance keeps it and reads the company name from
        /// it once.
        /// </summary>
        private GarpSocket _socket;
        /// <summary>
        /// Copied from socket.company in the constructor, so a later change to the socket's company
        /// is not seen here.
        /// </summary>
        private string _company = null;
        private string _database = null;

        /// <summary>
        /// Message buffer passed by reference to Callback, so a subscriber can read and replace it;
        /// SendCustomPage overwrites it with each finished page before raising the event.
        /// </summary>
        private string _message = string.Empty;
        /// <summary>
        /// Replaced by RunReportAsync with the model deserialized from the request JSON before
        /// report generation starts.
        /// </summary>
        private ReportModel _reportModel = new ReportModel();
        private ReportDefinitions _reportDefinitions = new ReportDefinitions();

        #endregion Private variables

        #region public event Callback

        /// <summary>
        /// Raised with _message by reference; each raise site checks for null first, so nothing
        /// happens when no handler is attached.
        /// </summary>
        public event CallbackEventhandler Callback;

        #endregion public event Callback


        #region public ReportGenerator(GarpSocket socket)

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportGenerator"/> class.
        /// </summary>
        /// <param name="socket">The socket.</param>
        public ReportGenerator(GarpSocket socket)
        {
            _socket = socket;
            _company = socket.company;

            if (Callback != null)
            {
                this._message = "Loading ";

                Callback(ref this._message);

            }
        }

        #endregion public ReportGenerator(GarpSocket socket)

        #region public void Dispose()

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }


        #endregion public void Dispose()

        #region  GARPs methods



        #region public async Task<List<ReportNode>> GetReportsAsync(string generatorId, string[] mappedReports, string language = "")

        /// <summary>
        /// Gets the reports asynchronous.
        /// </summary>
        /// <param name="generatorId">The generator identifier.</param>
        /// <param name="mappedReports">The mapped reports.</param>
        /// <param name="language">The language.</param>
        /// <returns></returns>        
        public async Task<List<ReportNode>> GetReportsAsync(string generatorId, string[] mappedReports, string language = "")
        {
            // Pass-through to GetNodesAsync, whose argument order is generator id, language, then
            // mapped reports. ConfigureAwait(true) resumes on the captured context.
            return await GetNodesAsync(generatorId, language, mappedReports).ConfigureAwait(true);
        }
        #endregion public async Task<List<ReportNode>> GetReportsAsync(string generatorId, string[] mappedReports, string language = "")

        #region public async Task<List<ReportNode>> GetReportsBufferedAsync(string generatorId, string[] mappedReports, int bufferSize, string language = "")

        /// <summary>
        /// GetReportsBufferedAsync
        /// </summary>
        /// <param name="generatorId"></param>
        /// <param name="bufferSize"></param> 
        /// <param name="mappedReports"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public async Task<List<ReportNode>> GetReportsBufferedAsync(string generatorId, string[] mappedReports, int bufferSize, string language = "")
        {
            // Buffered variant: delegates to GetReportsTreeLevel with the buffer size as second
            // argument.
            return await GetReportsTreeLevel(generatorId, bufferSize, mappedReports).ConfigureAwait(true);
        }
        #endregion public async Task<List<ReportNode>> GetReportsBufferedAsync(string generatorId, string[] mappedReports, int bufferSize, string language = "")

        #region public async Task<List<ReportGroup>> GetReportGroupsAsync(string reportId)

        /// <summary>
        /// GetReportGroupsAsync
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public async Task<List<ReportGroup>> GetReportGroupsAsync(string reportId)
        {
            // Every '=' is removed from the id before the folder lookup, so "AB=C" and "ABC"
            // resolve alike; a null reportId throws before GetFolders runs.
            return await GetFolders(reportId.Replace("=", string.Empty)).ConfigureAwait(true);
        }
        #endregion public async Task<List<ReportGroup>> GetReportGroupsAsync(string reportId)

        #region public async Task<List<ReportGroup>> GetReportGroupsBufferAsync(string reportId, int bufferSize)

        /// <summary>
        /// GetReportGroupsBufferAsync
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="bufferSize"></param>
        /// <returns></returns>
        public async Task<List<ReportGroup>> GetReportGroupsBufferAsync(string reportId, int bufferSize)
        {
            // Same '=' stripping as GetReportGroupsAsync, then the buffered folder read with the
            // caller's buffer size.
            return await GetFoldersBufferedAsync(reportId.Replace("=", string.Empty), bufferSize).ConfigureAwait(true);
        }

        #endregion public async Task<List<ReportGroup>> GetReportGroupsBufferAsync(string reportId, int bufferSize)
        #region public async Task<string> GetReportAsync(string id, string reportData, int bufferSize)

        /// <summary>
        /// GetReportAsync
        /// </summary>
        /// <param name="id"></param>
        /// <param name="reportData"></param>
        /// <param name="bufferSize"></param>
        /// <returns></returns>
        public async Task<string> GetReportAsync(string id, string reportData, int bufferSize)
        {

            await Task.Delay(10);

            string DocumentData;

            DocumentData = string.Empty;

            return DocumentData;

        }
        #endregion public async Task<string> GetReportAsync(string id, string reportData, int bufferSize)

        #region public async Task<ReportDefinitions> GetReportLayoutAsync(string id, int bufferSize, string language = "")

        /// <summary>
        /// GetReportLayoutAsync
        /// </summary>
        /// <param name="id"></param>
        /// <param name="bufferSize"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public async Task<ReportDefinitions> GetReportLayoutAsync(string id, int bufferSize, string language = "")
        {
            // A bufferSize of exactly -1 selects the direct read GetReportAsync(id, true); any
            // other value, including 0, goes to GetReportBufferedAsync.
            return bufferSize == -1 ? await GetReportAsync(id, true).ConfigureAwait(true) : await GetReportBufferedAsync(id).ConfigureAwait(true);
        }
        #endregion public async Task<ReportDefinitions> GetReportLayoutAsync(string id, int bufferSize, string language = "")

        #region private void SendCustomPage(Dictionary<int, string> lines, int lineCount, bool fullPage, int fixedWidth, ref string page, string pageType, int width)

        /// <summary>
        /// SendCustomPage
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="lineCount"></param>
        /// <param name="fullPage"></param>
        /// <param name="fixedWidth"></param>
        /// <param name="page"></param>
        /// <param name="pageType"></param>
        /// <param name="width"></param>
        private void SendCustomPage(Dictionary<int, string> lines, int lineCount, bool fullPage, int fixedWidth, ref string page, string pageType, int width)
        {
            // Blank line markup: an opening div with the page type as class plus width spaces,
            // closed with lineEnd wherever it is used. A negative width makes PadRight throw
            // ArgumentOutOfRangeException.
            string blankLine = "<div class=\"" + pageType + "\">";
            blankLine += string.Empty.PadRight(width, ' ');
            string lineEnd = "</div>";

            // page is appended to, not reset, and comes back through ref, so a caller reusing one
            // string across calls accumulates every section.
            page = page + "<section class=\"" + pageType + "\">";

            // Counts div lines written into this section and is compared with dictionary keys to
            // find gaps.
            int lineNo = 0;

            // Entries are taken in the dictionary's enumeration order; gap filling expects keys to
            // rise as they come, as UpdateCustomBuilderArray adds them row by row.
            foreach (KeyValuePair<int, string> line in lines)
            {
                // Writes a blank line for each missing key before this one: after key 0, a next
                // key of 3 adds blank lines for 1 and 2.
                for (; line.Key > lineNo; lineNo++)
                {
                    page = page + blankLine + lineEnd;
                }

                // Whitespace-only values, such as the empty gap rows UpdateCustomBuilderArray
                // inserts, become a padded blank line. Other values must already carry their
                // opening div, because only the closing tag is appended.
                if (line.Value.Trim().Equals(string.Empty))
                {
                    page = page + blankLine + lineEnd;
                }
                else if (fixedWidth <= 0)
                {
                    // Without a fixed width, trailing padding is dropped; with one, the value is
                    // kept whole so columns stay aligned.
                    page = page + line.Value.TrimEnd() + lineEnd;
                }
                else
                {
                    page = page + line.Value + lineEnd;
                }

                lineNo++;
            }

            // Partial page: pads only until lineCount lines exist, so 3 lines and lineCount 5 add
            // 2 blanks; when lineNo already reaches lineCount nothing is added.
            if (!fullPage)
            {
                for (; lineCount > lineNo; lineNo++)
                {
                    page = page + blankLine + lineEnd;
                }
            }
            else
            {
                // Full page: lineNo restarts at zero, so lineCount further blank lines follow the
                // content; 3 lines and lineCount 5 give 8 lines in all.
                lineNo = 0;
                for (; lineCount > lineNo; lineNo++)
                {
                    page = page + blankLine + lineEnd;
                }
            }

            page = page + "</section>";

            if (Callback != null)
            {
                // The whole accumulated page, not just this section, is JSON-serialized into a
                // quoted, escaped string and prefixed with "Page " for the subscriber.
                _message = "Page " + JsonSerializer.Serialize(page);

                Callback(ref _message);
            }

        }

        #endregion private void SendCustomPage(Dictionary<int, string> lines, int lineCount, bool fullPage, int fixedWidth, ref string page, string pageType, int width)

        #region private void UpdateCustomBuilderArray(   ref Dictionary<int, string> lines, ref DataTable definitions, string partName, int pageWidth, string ResultLine, int indent, string rowTag, string columnTag, string sourceTag, int[] mappedCells)

        /// <summary>
        /// UpdateCustomBuilderArray
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="definitions"></param>
        /// <param name="partName"></param>
        /// <param name="pageWidth"></param>
        /// <param name="ResultLine"></param>
        /// <param name="indent"></param>
        /// <param name="rowTag"></param>
        /// <param name="columnTag"></param>
        /// <param name="sourceTag"></param>
        /// <param name="mappedCells"></param>
        void UpdateCustomBuilderArray(   ref Dictionary<int, string> lines, ref DataTable definitions, string partName, int pageWidth, string ResultLine, int indent, string rowTag, string columnTag, string sourceTag, int[] mappedCells)
        {
            // Any exception in the body, such as a non-numeric row or column failing short.Parse
            // or a column of 0 making Remove throw, is caught and ignored; lines then keeps the
            // rows built before it.
            try
            {


            // lines is replaced with a new dictionary, so the caller's earlier contents are
            // dropped; keys are zero-based row indexes.
            lines = new Dictionary<int, string>();

            int column = 0;
            int position = 1;
            int previousRow = 0;
            string partCode = string.Empty;
            string text;
            string spanStart;
            // Opening of every output line: a div with the part name as class, followed by indent
            // spaces.
            string lineStart = "<div class=\"" + partName + "\">";
            lineStart += string.Empty.PadRight(indent, ' ');
            string cellText;

            // The part code matched against definitions is the part name with "KD" removed, unless
            // the name equals one of four _parm values, which map to P, Y, D or X.
            partCode = partName.Replace("KD", string.Empty);
            if (partName.Equals(_parm.SRC)) { partCode = "P"; }
            if (partName.Equals(_parm.KD2)) { partCode = "Y"; }
            if (partName.Equals(_parm.FX5)) { partCode = "D"; }
            if (partName.Equals(_parm.FX6)) { partCode = "X"; }

            string spanEnd = "</span>";

            string rowFilter = string.Format(_parm.KD3 + " = '{0}'", partCode);

            DataView view = new DataView() {Table = definitions};

            text = string.Empty;

            int start = 0;
            int length = 0;
            int rowIndex = 0;

            string cssClass = "cell";
            string line = lineStart ?? string.Empty ;
            string classAttribute = string.Empty;


            string plainLine = string.Empty;
            // Keeps only definition rows of this part; sorting by row and then by column keeps
            // each output row's cells together and left to right.
            view.RowFilter = rowFilter;
            view.Sort = _parm.FX4 + ", " + _parm.FX5;

            if (pageWidth > 0) { plainLine = plainLine.PadRight(pageWidth, ' '); }
            else
            {
                plainLine = string.Empty.PadRight(2000, ' ');
            }

            foreach (DataRow row in view.ToTable().Rows)
            {


                // Row numbers in the data are one-based; the dictionary key is zero-based, so row
                // 1 is key 0.
                rowIndex = short.Parse(row[_parm.FX4].ToString()) - 1;

                text = row[_parm.TXT].ToString();

                start = short.Parse(row[_parm.FX5].ToString());
                length = short.Parse(row[_parm.FX3].ToString());


                // Cells whose source is "ö" take their text from ResultLine, with FX1 as one-based
                // start and FX2 as length; padding first keeps Substring in range. FX1 3, FX2 4
                // and ResultLine "ABCDEFG" give "CDEF". Start and length then revert to FX5 and
                // FX3 for placement.
                if (row[_parm.SRC].ToString().Trim().Equals("ö"))
                {
                    start = short.Parse(row[_parm.FX1].ToString());
                    length = short.Parse(row[_parm.FX2].ToString());
                    text = ResultLine.PadRight(start + length).Substring(start - 1, length);
                    start = short.Parse(row[_parm.FX5].ToString());
                    length = short.Parse(row[_parm.FX3].ToString());

                }

                // Cell text is padded or cut to the cell length: with length 4, "AB" becomes "AB
                // " and "ABCDEF" becomes "ABCD".
                cellText = text.PadRight(length).Substring(0, length);

                // A new row number starts a fresh line from lineStart and resets the output
                // position to column 1.
                if (short.Parse(row[_parm.FX4].ToString()) != previousRow)
                {
                    line = lineStart ?? string.Empty;
                    position = 1;
                }


                previousRow = short.Parse(row[_parm.FX4].ToString());

                column = short.Parse(row[_parm.FX5].ToString());

                // CSS class from the trimmed source's first character: '#' gives cell-source, '_'
                // gives cell-text, anything else cell.
                if (row[_parm.SRC].ToString().Trim().StartsWith("#"))
                {
                    cssClass = "cell-source";
                }
                else if (row[_parm.SRC].ToString().Trim().StartsWith("_"))
                {
                    cssClass = "cell-text";
                }
                else
                {
                    cssClass = "cell";
                }

                classAttribute = " class=\"" + cssClass + "\"";


                // A cell whose number is in mappedCells gets cell-mapped instead, plus a
                // data-mapped attribute; data-class below reflects this override.
                if (Array.IndexOf(mappedCells, row[_parm.CELL]) > -1)
                {
                    cssClass = "cell-mapped";

                    classAttribute = " class=\"" + cssClass + "\" data-mapped=\"" + cssClass + "\"";
                }


                // The span carries the cell number as id and data-cell, the full text as title and
                // data-text, and the position in data-pos, joining the caller's tags with row,
                // column and source. Text and source are HTML-encoded.
                spanStart = "<span id=\"cell" + row[_parm.CELL].ToString()
                            + "\" title=\"" + WebUtility.HtmlEncode(text.Trim())
                            + "\" data-cell=\"" + row[_parm.CELL].ToString().Trim()
                            + "\" data-text=\"" + WebUtility.HtmlEncode(row[_parm.TXT].ToString().Trim())
                            + "\" data-pos=\"" + rowTag
                            + row[_parm.FX4].ToString().Trim()
                            + " " + columnTag
                            + row[_parm.FX5].ToString().Trim()
                            + " " + sourceTag
                            + WebUtility.HtmlEncode(row[_parm.SRC].ToString().Trim())
                            + "\" data-class=\"" + cssClass
                            + "\"" + classAttribute
                            + ">";

                // Pads with spaces up to the cell's column so spans line up in monospace output.
                // Position 1 and column 5 add four spaces; after a 3-character cell position is 8,
                // so a next cell at column 10 gets two. A cell left of position just follows
                // directly.
                if (column > position)
                {
                    for (; position < column; position++)
                    {
                        line = line + " ";
                    }
                }





                if (lines.ContainsKey(rowIndex))
                {
                    plainLine = lines[rowIndex].ToString();
                }
                else
                {
                    // For a row not yet present, keys from the current count up to rowIndex are
                    // added as empty strings, so a first cell on row 3 also creates keys 0 and 1,
                    // which SendCustomPage renders as blank lines.
                    for (int missingRow = lines.Count; missingRow < rowIndex; missingRow++)
                    {
                        lines.Add(missingRow, string.Empty);
                    }

                    plainLine = string.Empty;
                }

                plainLine = plainLine.PadRight(start + length);

                // Only trimmed text goes into the span and position advances by that trimmed
                // length, so a cell's trailing padding turns into gap spaces before the next cell.
                line = line + spanStart + WebUtility.HtmlEncode(cellText.Trim()) + spanEnd;

                position += cellText.Trim().Length;

                StringBuilder builder = new StringBuilder(plainLine);
                builder.Remove(start - 1, length);
                builder.Insert(start - 1, cellText.PadRight(length, ' '));
                plainLine = builder.ToString();

                // The row's markup so far is stored after every cell, so the entry ends with all
                // cells of that row; the closing div is added by SendCustomPage.
                lines[rowIndex] = line;



            }


            }
            catch (Exception)
            {
            }



        }

        #endregion private void UpdateCustomBuilderArray(   ref Dictionary<int, string> lines, ref DataTable definitions, string partName, int pageWidth, string ResultLine, int indent, string rowTag, string columnTag, string sourceTag, int[] mappedCells)

        #region public async Task<ReportDefinitions> GetReportIndexAsync(string reportId)

        /// <summary>
        /// GetReportIndexAsync
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public async Task<ReportDefinitions> GetReportIndexAsync(string reportId)
        {
            var reportDefinitions = new ReportDefinitions();

            await Task.Delay(10);

            return reportDefinitions;

        }
        #endregion public async Task<ReportDefinitions> GetReportIndexAsync(string reportId)

        #region public async Task<ReportDefinitions> GetReportPageFormatAsync(string reportId)

        /// <summary>
        /// GetReportPageFormatAsync
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public async Task<ReportDefinitions> GetReportPageFormatAsync(string reportId)
        {
            var reportDefinitions = new ReportDefinitions();

            await Task.Delay(10);

            return reportDefinitions;

        }
        #endregion public async Task<ReportDefinitions> GetReportPageFormatAsync(string reportId)

        #region public async Task<ReportDefinitions> GetReportDefinitionsAsync(string reportId, string language = "")

        /// <summary>
        /// GetReportDefinitionsAsync
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        public async Task<ReportDefinitions> GetReportDefinitionsAsync(string reportId, string language = "")
        {
            // Same direct read GetReportLayoutAsync uses for a bufferSize of -1.
            return await GetReportAsync(reportId, true).ConfigureAwait(true);
        }
        #endregion public async Task<ReportDefinitions> GetReportDefinitionsAsync(string reportId, string language = "")

        #region public async Task<ReportDefinitions> GetReportDefinitionsBufferedAsync(string reportId, int bufferSize, string language = "")

        /// <summary>
        /// GetReportDefinitionsBufferedAsync
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="bufferSize"></param> 
        /// <param name="language"></param>
        /// <returns></returns>
        public async Task<ReportDefinitions> GetReportDefinitionsBufferedAsync(string reportId, int bufferSize, string language = "")
        {
            // Delegates to the buffered read GetReportBufferedAsync.
            return await GetReportBufferedAsync(reportId).ConfigureAwait(true);
        }

        #endregion public async Task<ReportDefinitions> GetReportDefinitionsBufferedAsync(string reportId, int bufferSize, string language = "")

        #region public async Task<List<KeyValuePair<string, string>>> GetReportDialogAsync(string reportJson, string languageCode = "")

        /// <summary>
        /// GetReportDialogAsync
        /// </summary>
        /// <param name="reportJson"></param>
        /// <param name="languageCode"></param>
        /// <returns></returns>
        public async Task<List<KeyValuePair<string, string>>> GetReportDialogAsync(string reportJson, string languageCode = "")
        {
            // Only the Id of the deserialized ReportModel is used; a reportJson of the literal
            // null deserializes to null, and reading Id then throws.
            return await GetReportDialogAsync(JsonSerializer.Deserialize<ReportModel>(reportJson).Id).ConfigureAwait(true);
        }
        #endregion public async Task<List<KeyValuePair<string, string>>> GetReportDialogAsync(string reportJson, string languageCode = "")

        #region public async Task<List<List<KeyValuePair<int, string>>>> RunReportAsync(string reportJson, int BreakAfterPage = 0, int bufferSize = -1, string languageCode = "", string intervalFile = "")

        /// <summary>
        /// RunReportAsync
        /// </summary>
        /// <param name="reportJson"></param>
        /// <param name="BreakAfterPage"></param>
        /// <param name="bufferSize"></param>
        /// <param name="languageCode"></param>
        /// <param name="intervalFile"></param>
        /// <returns></returns>
        public async Task<List<List<KeyValuePair<int, string>>>> RunReportAsync(string reportJson, int BreakAfterPage = 0, int bufferSize = -1, string languageCode = "", string intervalFile = "")
        {
            // Stored on the instance before generation, so the model stays in _reportModel after
            // the call and the next run replaces it.
            _reportModel = JsonSerializer.Deserialize<ReportModel>(reportJson);
            // GenerateReportAsync returns the report as JSON text; "Z" is passed unchanged as its
            // last argument.
            string raw = await GenerateReportAsync(languageCode, BreakAfterPage, bufferSize, intervalFile, "Z").ConfigureAwait(true);
            // A null or empty result gives null, not an empty list; otherwise the text must be a
            // JSON array of rows, each an array of objects with Key and Value.
            return string.IsNullOrEmpty(raw) ? null : JsonSerializer.Deserialize<List<List<KeyValuePair<int, string>>>>(raw);
        }

        #endregion public async Task<List<List<KeyValuePair<int, string>>>> RunReportAsync(string reportJson, int BreakAfterPage = 0, int bufferSize = -1, string languageCode = "", string intervalFile = "")

        #region public async Task<List<ReportRawFormat>> RawReportAsync(string reportJson, int bufferSize)

        /// <summary>
        /// RawReportAsync
        /// </summary>
        /// <param name="reportJson"></param>
        /// <param name="bufferSize"></param>
        /// <returns></returns>
        public async Task<List<ReportRawFormat>> RawReportAsync(string reportJson, int bufferSize)
        {
            // Flattens the rows into one list: the row number is the SelectMany index and the cell
            // number the pair's key, both cast to short; a null run result becomes an empty list.
            // [[(1,A),(4,B)],[(2,C)]] gives row 0 cell 1 A, row 0 cell 4 B, row 1 cell 2 C.
            return (await RunReportAsync(reportJson, 0, bufferSize).ConfigureAwait(true) ?? new List<List<KeyValuePair<int, string>>>()).SelectMany((row, r) => row.Select(cell => new ReportRawFormat { Cell = (short)cell.Key, Row = (short)r, Value = cell.Value })).ToList();
        }

        #endregion public async Task<List<ReportRawFormat>> RawReportAsync(string reportJson, int bufferSize)

        #region private static void UpdateReportDefinitions(string reportId, ReportDefinitions reportDefinitions, int cellNumber, GarpDataSet dataSet, int fieldOffset)

        /// <summary>
        /// UpdateReportDefinitions
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="reportDefinitions"></param>
        /// <param name="cellNumber"></param>
        /// <param name="dataSet"></param>
        /// <param name="fieldOffset"></param>

        static void UpdateReportDefinitions(string reportId, ReportDefinitions reportDefinitions, int cellNumber, GarpDataSet dataSet, int fieldOffset)
        {
            bool visible = false;
            bool isMaster = false;

            var node = new ReportDefinition();

            // Title text comes from field 1070, or from 1090 when fieldOffset is positive.
            string textField = "1070";

            if (fieldOffset > 0)
            {
                textField = "1090";

            }

            string title = string.Empty;
            string kd1 = string.Empty;
            string kd2 = string.Empty;
            string kd3 = string.Empty;
            string kd4 = string.Empty;
            string kd5 = string.Empty;
            string kd6 = string.Empty;


            if (!string.IsNullOrEmpty(dataSet.GetFieldByName(textField).Value()))
            {
                title = dataSet.GetFieldByName(textField).Value();
            }

            // KD field names are "1040" followed by the number plus fieldOffset, so with offset 0
            // they run from 10401 to 10406; a null or empty value leaves the KD string empty,
            // otherwise it is trimmed.
            if (!string.IsNullOrEmpty(dataSet.GetFieldByName("1040" + (1 + fieldOffset).ToString()).Value()))
            {
                kd1 = dataSet.GetFieldByName("1040" + (1 + fieldOffset).ToString()).Value().Trim();
            }

            if (!string.IsNullOrEmpty(dataSet.GetFieldByName("1040" + (2 + fieldOffset).ToString()).Value()))
            {
                kd2 = dataSet.GetFieldByName("1040" + (2 + fieldOffset).ToString()).Value().Trim();
            }

            if (!string.IsNullOrEmpty(dataSet.GetFieldByName("1040" + (3 + fieldOffset).ToString()).Value()))
            {
                kd3 = dataSet.GetFieldByName("1040" + (3 + fieldOffset).ToString()).Value().Trim();
            }


            if (!string.IsNullOrEmpty(dataSet.GetFieldByName("1040" + (4 + fieldOffset).ToString()).Value()))
            {
                kd4 = dataSet.GetFieldByName("1040" + (4 + fieldOffset).ToString()).Value().Trim();
            }

            if (!string.IsNullOrEmpty(dataSet.GetFieldByName("1040" + (5 + fieldOffset).ToString()).Value()))
            {
                kd5 = dataSet.GetFieldByName("1040" + (5 + fieldOffset).ToString()).Value().Trim();
            }

            if (!string.IsNullOrEmpty(dataSet.GetFieldByName("1040" + (6 + fieldOffset).ToString()).Value()))
            {
                kd6 = dataSet.GetFieldByName("1040" + (6 + fieldOffset).ToString()).Value().Trim();
            }


            // The title is padded to 40 characters and read by position: Description is characters
            // 0 to 19 trimmed, Font character 30, Terms character 31, Source everything from 33
            // on, trimmed. A 25-character title therefore has blank Font, Terms and Source. FX
            // names are "1030" plus number plus offset, each trimmed.
            node = new ReportDefinition()
            {
                KEY = dataSet.GetFieldByName("1020").Value().Trim(),
                Font = title.PadRight(40).Substring(30, 1),
                Terms = title.PadRight(40).Substring(31, 1),
                Source = title.PadRight(40).Substring(33).Trim(),
                TXT = title,
                Description = title.PadRight(40).Substring(0, 20).Trim(),
                KD3 = kd3,
                CELL = cellNumber,

                FX3 = dataSet.GetFieldByName("1030" + (3 + fieldOffset).ToString()).Value().Trim(),
                FX5 = dataSet.GetFieldByName("1030" + (5 + fieldOffset).ToString()).Value().Trim(),
                FX4 = dataSet.GetFieldByName("1030" + (4 + fieldOffset).ToString()).Value().Trim(),

                KD1 = kd1,
                KD2 = kd2,
                KD4 = kd4,
                KD5 = kd5,
                KD6 = kd6,

                FX1 = dataSet.GetFieldByName("1030" + (1 + fieldOffset).ToString()).Value().Trim(),
                FX2 = dataSet.GetFieldByName("1030" + (2 + fieldOffset).ToString()).Value().Trim(),
                FX6 = dataSet.GetFieldByName("1030" + (6 + fieldOffset).ToString()).Value().Trim(),

            };

            visible = false;
            // The record whose KEY equals the report id plus "_MASTER" is the master; both sides
            // are trimmed before comparing.
            if (node.KEY.Trim().Equals(reportId.Trim() + "_MASTER"))
            {
                isMaster = true;
            }

            // Visibility starts true only for one of twelve part codes in KD3; any other code,
            // including an empty one, stays hidden.
            if (node.KD3.Equals("P")) { visible = true; }
            if (node.KD3.Equals("Y")) { visible = true; }
            if (node.KD3.Equals("T")) { visible = true; }
            if (node.KD3.Equals("S")) { visible = true; }
            if (node.KD3.Equals("3")) { visible = true; }
            if (node.KD3.Equals("R")) { visible = true; }
            if (node.KD3.Equals("4")) { visible = true; }
            if (node.KD3.Equals("5")) { visible = true; }
            if (node.KD3.Equals("7")) { visible = true; }
            if (node.KD3.Equals("9")) { visible = true; }
            if (node.KD3.Equals("D")) { visible = true; }
            if (node.KD3.Equals("X")) { visible = true; }

            // Any of these hides the cell again: an empty Source, a length, row or column of "0",
            // or the master record. The FX values were trimmed when read, so only a lone zero
            // matches, not "00".
            if (node.Source.Trim().Equals(string.Empty)) { visible = false; }
            if (node.FX3.Trim().Equals("0")) { visible = false; }
            if (node.FX4.Equals("0")) { visible = false; }
            if (node.FX5.Equals("0")) { visible = false; }
            if (isMaster) { visible = false; }
            node.VISIBLE = visible;

            if (visible)
            {
                // Built only for visible cells, e.g. "Cell 7: Total, Part P, Row 3, Column 10,
                // Length 8, Source #A"; hidden cells keep Title's default.
                node.Title = "Cell " + node.CELL
                        + ": " + node.Description
                        + ", Part " + node.KD3
                        + ", Row " + node.FX4
                        + ", Column " + node.FX5
                        + ", Length " + node.FX3
                        + ", Source " + node.Source
                        + string.Empty;

            }


            // a layout cell: the _MASTER record and a row half without text are none
            if (isMaster || string.IsNullOrEmpty(title)) return;
            // Hidden cells that have a title are still added with VISIBLE false, so display code
            // needs to filter on VISIBLE.
            reportDefinitions.reportDefinition.Add(node);



        }
        #endregion private static void UpdateReportDefinitions(string reportId, ReportDefinitions reportDefinitions, int cellNumber, GarpDataSet dataSet, int fieldOffset)

        #region private static void UpdateReportDefinitions(string reportId, ReportDefinitions reportDefinitions, int cellNumber, Dictionary<string, string> row, int fieldOffset)

        /// <summary>
        /// UpdateReportDefinitions
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="reportDefinitions"></param>
        /// <param name="cellNumber"></param>
        /// <param name="row"></param>
        /// <param name="fieldOffset"></param>

        static void UpdateReportDefinitions(string reportId, ReportDefinitions reportDefinitions, int cellNumber, Dictionary<string, string> row, int fieldOffset)
        {
            bool visible = false;
            bool isMaster = false;

            // Same mapping as the GarpDataSet overload, reading a dictionary keyed by field name;
            // a missing key throws KeyNotFoundException rather than giving an empty value.
            string textField = "1070";
            if (fieldOffset > 0)
            {
                textField = "1090";

            }

            string title = string.Empty;
            string kd1 = string.Empty;
            string kd2 = string.Empty;
            string kd3 = string.Empty;
            string kd4 = string.Empty;
            string kd5 = string.Empty;
            string kd6 = string.Empty;


            // Text and KD values accept null or empty entries, but KEY and the FX values are
            // trimmed directly, so a null there throws NullReferenceException.
            if (!string.IsNullOrEmpty(row[textField]))
            {
                title = row[textField];
            }

            if (!string.IsNullOrEmpty(row["1040" + (1 + fieldOffset).ToString()]))
            {
                kd1 = row["1040" + (1 + fieldOffset).ToString()].Trim();
            }

            if (!string.IsNullOrEmpty(row["1040" + (2 + fieldOffset).ToString()]))
            {
                kd2 = row["1040" + (2 + fieldOffset).ToString()].Trim();
            }

            if (!string.IsNullOrEmpty(row["1040" + (3 + fieldOffset).ToString()]))
            {
                kd3 = row["1040" + (3 + fieldOffset).ToString()].Trim();
            }


            if (!string.IsNullOrEmpty(row["1040" + (4 + fieldOffset).ToString()]))
            {
                kd4 = row["1040" + (4 + fieldOffset).ToString()].Trim();
            }

            if (!string.IsNullOrEmpty(row["1040" + (5 + fieldOffset).ToString()]))
            {
                kd5 = row["1040" + (5 + fieldOffset).ToString()].Trim();
            }

            if (!string.IsNullOrEmpty(row["1040" + (6 + fieldOffset).ToString()]))
            {
                kd6 = row["1040" + (6 + fieldOffset).ToString()].Trim();
            }

            // Positional reading of the padded title matches the other overload: Description 0 to
            // 19, Font 30, Terms 31, Source from 33.
            var node = new ReportDefinition()
            {
                KEY = row["1020"].Trim(),
                Font = title.PadRight(40).Substring(30, 1),
                Terms = title.PadRight(40).Substring(31, 1),
                Source = title.PadRight(40).Substring(33).Trim(),
                TXT = title,
                Description = title.PadRight(40).Substring(0, 20).Trim(),
                KD3 = kd3,
                CELL = cellNumber,

                FX3 = row["1030" + (3 + fieldOffset).ToString()].Trim(),
                FX5 = row["1030" + (5 + fieldOffset).ToString()].Trim(),
                FX4 = row["1030" + (4 + fieldOffset).ToString()].Trim(),

                KD1 = kd1,
                KD2 = kd2,
                KD4 = kd4,
                KD5 = kd5,
                KD6 = kd6,

                FX1 = row["1030" + (1 + fieldOffset).ToString()].Trim(),
                FX2 = row["1030" + (2 + fieldOffset).ToString()].Trim(),
                FX6 = row["1030" + (6 + fieldOffset).ToString()].Trim(),

            };

            visible = false;
            // Master detection compares trimmed KEY with the trimmed report id plus "_MASTER".
            if (node.KEY.Trim().Equals(reportId.Trim() + "_MASTER"))
            {
                isMaster = true;
            }

            // Only these twelve KD3 part codes can make a cell visible.
            if (node.KD3.Equals("P")) { visible = true; }
            if (node.KD3.Equals("Y")) { visible = true; }
            if (node.KD3.Equals("T")) { visible = true; }
            if (node.KD3.Equals("S")) { visible = true; }
            if (node.KD3.Equals("3")) { visible = true; }
            if (node.KD3.Equals("R")) { visible = true; }
            if (node.KD3.Equals("4")) { visible = true; }
            if (node.KD3.Equals("5")) { visible = true; }
            if (node.KD3.Equals("7")) { visible = true; }
            if (node.KD3.Equals("9")) { visible = true; }
            if (node.KD3.Equals("D")) { visible = true; }
            if (node.KD3.Equals("X")) { visible = true; }

            // Empty Source, a zero length, row or column, or the master record hides the cell
            // again.
            if (node.Source.Trim().Equals(string.Empty)) { visible = false; }
            if (node.FX3.Trim().Equals("0")) { visible = false; }
            if (node.FX4.Equals("0")) { visible = false; }
            if (node.FX5.Equals("0")) { visible = false; }
            if (isMaster) { visible = false; }
            node.VISIBLE = visible;

            if (visible)
            {
                // Title text is set only on visible cells, listing cell, description, part, row,
                // column, length and source.
                node.Title = "Cell " + node.CELL
                        + ": " + node.Description
                        + ", Part " + node.KD3
                        + ", Row " + node.FX4
                        + ", Column " + node.FX5
                        + ", Length " + node.FX3
                        + ", Source " + node.Source
                        + string.Empty;

            }


            // a layout cell: the _MASTER record and a row half without text are none
            if (isMaster || string.IsNullOrEmpty(title)) return;
            // Hidden cells with a title are added too, with VISIBLE false.
            reportDefinitions.reportDefinition.Add(node);



        }
        #endregion private static void UpdateReportDefinitions(string reportId, ReportDefinitions reportDefinitions, int cellNumber, Dictionary<string, string> row, int fieldOffset)

        #endregion  GARPs methods


    }


}
