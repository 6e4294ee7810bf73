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

        private GarpSocket _socket;
        private string _company = null;
        private string _database = null;

        private string _message = string.Empty;
        private ReportModel _reportModel = new ReportModel();
        private ReportDefinitions _reportDefinitions = new ReportDefinitions();

        #endregion Private variables

        #region public event Callback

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
            string blankLine = "<div class=\"" + pageType + "\">";
            blankLine += string.Empty.PadRight(width, ' ');
            string lineEnd = "</div>";

            page = page + "<section class=\"" + pageType + "\">";

            int lineNo = 0;

            foreach (KeyValuePair<int, string> line in lines)
            {
                for (; line.Key > lineNo; lineNo++)
                {
                    page = page + blankLine + lineEnd;
                }

                if (line.Value.Trim().Equals(string.Empty))
                {
                    page = page + blankLine + lineEnd;
                }
                else if (fixedWidth <= 0)
                {
                    page = page + line.Value.TrimEnd() + lineEnd;
                }
                else
                {
                    page = page + line.Value + lineEnd;
                }

                lineNo++;
            }

            if (!fullPage)
            {
                for (; lineCount > lineNo; lineNo++)
                {
                    page = page + blankLine + lineEnd;
                }
            }
            else
            {
                lineNo = 0;
                for (; lineCount > lineNo; lineNo++)
                {
                    page = page + blankLine + lineEnd;
                }
            }

            page = page + "</section>";

            if (Callback != null)
            {
                _message = "Page " + JsonSerializer.Serialize(page);

                Callback(ref _message);
            }

        }

        #endregion private void SendCustomPage(Dictionary<int, string> lines, int lineCount, bool fullPage, int fixedWidth, ref string page, string pageType, int width)

        #region private void UpdateCustomBuilderArray(   ref Dictionary<int, string> ccc, ref DataTable ddd, string rtype, int bx, string ResultLine, int sx, string D1, string U2, string D2, int[] AmmendDetailLine)

        /// <summary>
        /// UpdateCustomBuilderArray
        /// </summary>
        /// <param name="ccc"></param>
        /// <param name="ddd"></param>
        /// <param name="rtype"></param>
        /// <param name="bx"></param>
        /// <param name="ResultLine"></param>
        /// <param name="sx"></param>
        /// <param name="D1"></param>
        /// <param name="U2"></param>
        /// <param name="D2"></param>
        /// <param name="AmmendDetailLine"></param>
        void UpdateCustomBuilderArray(   ref Dictionary<int, string> ccc, ref DataTable ddd, string rtype, int bx, string ResultLine, int sx, string D1, string U2, string D2, int[] AmmendDetailLine)
        {
            try
            {


            ccc = new Dictionary<int, string>();

            int zq = 0;
            int zw = 1;
            int ex = 0;
            string n1 = string.Empty;
            string txt;
            string txt2;
            string age = "<div class=\"" + rtype + "\">";
            age += string.Empty.PadRight(sx, ' ');
            string n2;

            n1 = rtype.Replace("KD", string.Empty);
            if (rtype.Equals(_parm.SRC)) { n1 = "P"; }
            if (rtype.Equals(_parm.KD2)) { n1 = "Y"; }
            if (rtype.Equals(_parm.FX5)) { n1 = "D"; }
            if (rtype.Equals(_parm.FX6)) { n1 = "X"; }

            string n3 = "</span>";

            string Exp9 = string.Format(_parm.KD3 + " = '{0}'", n1);

            DataView dataView1 = new DataView() {Table = ddd};

            txt = string.Empty;

            int n5 = 0;
            int n6 = 0;
            int n7 = 0;

            string n4 = "cell";
            string nxx = age ?? string.Empty ;
            string n9 = string.Empty;


            string s1 = string.Empty;
            dataView1.RowFilter = Exp9;
            dataView1.Sort = _parm.FX4 + ", " + _parm.FX5;

            if (bx > 0) { s1 = s1.PadRight(bx, ' '); }
            else
            {
                s1 = string.Empty.PadRight(2000, ' ');
            }

            foreach (DataRow row1 in dataView1.ToTable().Rows)
            {


                n7 = short.Parse(row1[_parm.FX4].ToString()) - 1;

                txt = row1[_parm.TXT].ToString();

                n5 = short.Parse(row1[_parm.FX5].ToString());
                n6 = short.Parse(row1[_parm.FX3].ToString());


                if (row1[_parm.SRC].ToString().Trim().Equals("ö"))
                {
                    n5 = short.Parse(row1[_parm.FX1].ToString());
                    n6 = short.Parse(row1[_parm.FX2].ToString());
                    txt = ResultLine.PadRight(n5 + n6).Substring(n5 - 1, n6);
                    n5 = short.Parse(row1[_parm.FX5].ToString());
                    n6 = short.Parse(row1[_parm.FX3].ToString());

                }

                n2 = txt.PadRight(n6).Substring(0, n6);

                if (short.Parse(row1[_parm.FX4].ToString()) != ex)
                {
                    nxx = age ?? string.Empty;
                    zw = 1;
                }


                ex = short.Parse(row1[_parm.FX4].ToString());

                zq = short.Parse(row1[_parm.FX5].ToString());

                if (row1[_parm.SRC].ToString().Trim().StartsWith("#"))
                {
                    n4 = "cell-source";
                }
                else if (row1[_parm.SRC].ToString().Trim().StartsWith("_"))
                {
                    n4 = "cell-text";
                }
                else
                {
                    n4 = "cell";
                }

                n9 = " class=\"" + n4 + "\"";


                if (Array.IndexOf(AmmendDetailLine, row1[_parm.CELL]) > -1)
                {
                    n4 = "cell-mapped";

                    n9 = " class=\"" + n4 + "\" data-mapped=\"" + n4 + "\"";
                }


                txt2 = "<span id=\"cell" + row1[_parm.CELL].ToString()
                            + "\" title=\"" + WebUtility.HtmlEncode(txt.Trim())
                            + "\" data-cell=\"" + row1[_parm.CELL].ToString().Trim()
                            + "\" data-text=\"" + WebUtility.HtmlEncode(row1[_parm.TXT].ToString().Trim())
                            + "\" data-pos=\"" + D1
                            + row1[_parm.FX4].ToString().Trim()
                            + " " + U2
                            + row1[_parm.FX5].ToString().Trim()
                            + " " + D2
                            + WebUtility.HtmlEncode(row1[_parm.SRC].ToString().Trim())
                            + "\" data-class=\"" + n4
                            + "\"" + n9
                            + ">";

                if (zq > zw)
                {
                    for (; zw < zq; zw++)
                    {
                        nxx = nxx + " ";
                    }
                }





                if (ccc.ContainsKey(n7))
                {
                    s1 = ccc[n7].ToString();
                }
                else
                {
                    for (int xz = ccc.Count; xz < n7; xz++)
                    {
                        ccc.Add(xz, string.Empty);
                    }

                    s1 = string.Empty;
                }

                s1 = s1.PadRight(n5 + n6);

                nxx = nxx + txt2 + WebUtility.HtmlEncode(n2.Trim()) + n3;

                zw += n2.Trim().Length;

                StringBuilder st = new StringBuilder(s1);
                st.Remove(n5 - 1, n6);
                st.Insert(n5 - 1, n2.PadRight(n6, ' '));
                s1 = st.ToString();

                ccc[n7] = nxx;



            }


            }
            catch (Exception)
            {
            }



        }

        #endregion private void UpdateCustomBuilderArray(   ref Dictionary<int, string> ccc, ref DataTable ddd, string rtype, int bx, string ResultLine, int sx, string D1, string U2, string D2, int[] AmmendDetailLine)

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
            _reportModel = JsonSerializer.Deserialize<ReportModel>(reportJson);
            string raw = await GenerateReportAsync(languageCode, BreakAfterPage, bufferSize, intervalFile, "Z").ConfigureAwait(true);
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
            return (await RunReportAsync(reportJson, 0, bufferSize).ConfigureAwait(true) ?? new List<List<KeyValuePair<int, string>>>()).SelectMany((row, r) => row.Select(cell => new ReportRawFormat { Cell = (short)cell.Key, Row = (short)r, Value = cell.Value })).ToList();
        }

        #endregion public async Task<List<ReportRawFormat>> RawReportAsync(string reportJson, int bufferSize)

        #region private static void UpdateReportDefinitions(string cell, ReportDefinitions reportDefinitions, int maxExt, GarpDataSet iter1, int ext)

        /// <summary>
        /// UpdateReportDefinitions
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="reportDefinitions"></param>
        /// <param name="maxExt"></param>
        /// <param name="iter1"></param>
        /// <param name="ext"></param>

        static void UpdateReportDefinitions(string cell, ReportDefinitions reportDefinitions, int maxExt, GarpDataSet iter1, int ext)
        {
            bool VSBL = false;
            bool REPORT = false;

            var node = new ReportDefinition();

            string FONT = "1070";

            if (ext > 0)
            {
                FONT = "1090";

            }

            string title = string.Empty;
            string FXID1 = string.Empty;
            string FXID2 = string.Empty;
            string FXID3 = string.Empty;
            string FXID4 = string.Empty;
            string FXID5 = string.Empty;
            string FXID6 = string.Empty;


            if (!string.IsNullOrEmpty(iter1.GetFieldByName(FONT).Value()))
            {
                title = iter1.GetFieldByName(FONT).Value();
            }

            if (!string.IsNullOrEmpty(iter1.GetFieldByName("1040" + (1 + ext).ToString()).Value()))
            {
                FXID1 = iter1.GetFieldByName("1040" + (1 + ext).ToString()).Value().Trim();
            }

            if (!string.IsNullOrEmpty(iter1.GetFieldByName("1040" + (2 + ext).ToString()).Value()))
            {
                FXID2 = iter1.GetFieldByName("1040" + (2 + ext).ToString()).Value().Trim();
            }

            if (!string.IsNullOrEmpty(iter1.GetFieldByName("1040" + (3 + ext).ToString()).Value()))
            {
                FXID3 = iter1.GetFieldByName("1040" + (3 + ext).ToString()).Value().Trim();
            }


            if (!string.IsNullOrEmpty(iter1.GetFieldByName("1040" + (4 + ext).ToString()).Value()))
            {
                FXID4 = iter1.GetFieldByName("1040" + (4 + ext).ToString()).Value().Trim();
            }

            if (!string.IsNullOrEmpty(iter1.GetFieldByName("1040" + (5 + ext).ToString()).Value()))
            {
                FXID5 = iter1.GetFieldByName("1040" + (5 + ext).ToString()).Value().Trim();
            }

            if (!string.IsNullOrEmpty(iter1.GetFieldByName("1040" + (6 + ext).ToString()).Value()))
            {
                FXID6 = iter1.GetFieldByName("1040" + (6 + ext).ToString()).Value().Trim();
            }


            node = new ReportDefinition()
            {
                KEY = iter1.GetFieldByName("1020").Value().Trim(),
                Font = title.PadRight(40).Substring(30, 1),
                Terms = title.PadRight(40).Substring(31, 1),
                Source = title.PadRight(40).Substring(33).Trim(),
                TXT = title,
                Description = title.PadRight(40).Substring(0, 20).Trim(),
                KD3 = FXID3,
                CELL = maxExt,

                FX3 = iter1.GetFieldByName("1030" + (3 + ext).ToString()).Value().Trim(),
                FX5 = iter1.GetFieldByName("1030" + (5 + ext).ToString()).Value().Trim(),
                FX4 = iter1.GetFieldByName("1030" + (4 + ext).ToString()).Value().Trim(),

                KD1 = FXID1,
                KD2 = FXID2,
                KD4 = FXID4,
                KD5 = FXID5,
                KD6 = FXID6,

                FX1 = iter1.GetFieldByName("1030" + (1 + ext).ToString()).Value().Trim(),
                FX2 = iter1.GetFieldByName("1030" + (2 + ext).ToString()).Value().Trim(),
                FX6 = iter1.GetFieldByName("1030" + (6 + ext).ToString()).Value().Trim(),

            };

            VSBL = false;
            if (node.KEY.Trim().Equals(cell.Trim() + "_MASTER"))
            {
                REPORT = true;
            }

            if (node.KD3.Equals("P")) { VSBL = true; }
            if (node.KD3.Equals("Y")) { VSBL = true; }
            if (node.KD3.Equals("T")) { VSBL = true; }
            if (node.KD3.Equals("S")) { VSBL = true; }
            if (node.KD3.Equals("3")) { VSBL = true; }
            if (node.KD3.Equals("R")) { VSBL = true; }
            if (node.KD3.Equals("4")) { VSBL = true; }
            if (node.KD3.Equals("5")) { VSBL = true; }
            if (node.KD3.Equals("7")) { VSBL = true; }
            if (node.KD3.Equals("9")) { VSBL = true; }
            if (node.KD3.Equals("D")) { VSBL = true; }
            if (node.KD3.Equals("X")) { VSBL = true; }

            if (node.Source.Trim().Equals(string.Empty)) { VSBL = false; }
            if (node.FX3.Trim().Equals("0")) { VSBL = false; }
            if (node.FX4.Equals("0")) { VSBL = false; }
            if (node.FX5.Equals("0")) { VSBL = false; }
            if (REPORT) { VSBL = false; }
            node.VISIBLE = VSBL;

            if (VSBL)
            {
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
            if (REPORT || string.IsNullOrEmpty(title)) return;
            reportDefinitions.reportDefinition.Add(node);



        }
        #endregion private static void UpdateReportDefinitions(string cell, ReportDefinitions reportDefinitions, int maxExt, GarpDataSet iter1, int ext)

        #region private static void UpdateReportDefinitions(string cell, ReportDefinitions reportDefinitions, int maxExt, Dictionary<string, string> iter1, int ext)

        /// <summary>
        /// UpdateReportDefinitions
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="reportDefinitions"></param>
        /// <param name="maxExt"></param>
        /// <param name="iter1"></param>
        /// <param name="ext"></param>

        static void UpdateReportDefinitions(string cell, ReportDefinitions reportDefinitions, int maxExt, Dictionary<string, string> iter1, int ext)
        {
            bool VSBL = false;
            bool REPORT = false;

            string FONT = "1070";
            if (ext > 0)
            {
                FONT = "1090";

            }

            string title = string.Empty;
            string FXID1 = string.Empty;
            string FXID2 = string.Empty;
            string FXID3 = string.Empty;
            string FXID4 = string.Empty;
            string FXID5 = string.Empty;
            string FXID6 = string.Empty;


            if (!string.IsNullOrEmpty(iter1[FONT]))
            {
                title = iter1[FONT];
            }

            if (!string.IsNullOrEmpty(iter1["1040" + (1 + ext).ToString()]))
            {
                FXID1 = iter1["1040" + (1 + ext).ToString()].Trim();
            }

            if (!string.IsNullOrEmpty(iter1["1040" + (2 + ext).ToString()]))
            {
                FXID2 = iter1["1040" + (2 + ext).ToString()].Trim();
            }

            if (!string.IsNullOrEmpty(iter1["1040" + (3 + ext).ToString()]))
            {
                FXID3 = iter1["1040" + (3 + ext).ToString()].Trim();
            }


            if (!string.IsNullOrEmpty(iter1["1040" + (4 + ext).ToString()]))
            {
                FXID4 = iter1["1040" + (4 + ext).ToString()].Trim();
            }

            if (!string.IsNullOrEmpty(iter1["1040" + (5 + ext).ToString()]))
            {
                FXID5 = iter1["1040" + (5 + ext).ToString()].Trim();
            }

            if (!string.IsNullOrEmpty(iter1["1040" + (6 + ext).ToString()]))
            {
                FXID6 = iter1["1040" + (6 + ext).ToString()].Trim();
            }

            var node = new ReportDefinition()
            {
                KEY = iter1["1020"].Trim(),
                Font = title.PadRight(40).Substring(30, 1),
                Terms = title.PadRight(40).Substring(31, 1),
                Source = title.PadRight(40).Substring(33).Trim(),
                TXT = title,
                Description = title.PadRight(40).Substring(0, 20).Trim(),
                KD3 = FXID3,
                CELL = maxExt,

                FX3 = iter1["1030" + (3 + ext).ToString()].Trim(),
                FX5 = iter1["1030" + (5 + ext).ToString()].Trim(),
                FX4 = iter1["1030" + (4 + ext).ToString()].Trim(),

                KD1 = FXID1,
                KD2 = FXID2,
                KD4 = FXID4,
                KD5 = FXID5,
                KD6 = FXID6,

                FX1 = iter1["1030" + (1 + ext).ToString()].Trim(),
                FX2 = iter1["1030" + (2 + ext).ToString()].Trim(),
                FX6 = iter1["1030" + (6 + ext).ToString()].Trim(),

            };

            VSBL = false;
            if (node.KEY.Trim().Equals(cell.Trim() + "_MASTER"))
            {
                REPORT = true;
            }

            if (node.KD3.Equals("P")) { VSBL = true; }
            if (node.KD3.Equals("Y")) { VSBL = true; }
            if (node.KD3.Equals("T")) { VSBL = true; }
            if (node.KD3.Equals("S")) { VSBL = true; }
            if (node.KD3.Equals("3")) { VSBL = true; }
            if (node.KD3.Equals("R")) { VSBL = true; }
            if (node.KD3.Equals("4")) { VSBL = true; }
            if (node.KD3.Equals("5")) { VSBL = true; }
            if (node.KD3.Equals("7")) { VSBL = true; }
            if (node.KD3.Equals("9")) { VSBL = true; }
            if (node.KD3.Equals("D")) { VSBL = true; }
            if (node.KD3.Equals("X")) { VSBL = true; }

            if (node.Source.Trim().Equals(string.Empty)) { VSBL = false; }
            if (node.FX3.Trim().Equals("0")) { VSBL = false; }
            if (node.FX4.Equals("0")) { VSBL = false; }
            if (node.FX5.Equals("0")) { VSBL = false; }
            if (REPORT) { VSBL = false; }
            node.VISIBLE = VSBL;

            if (VSBL)
            {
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
            if (REPORT || string.IsNullOrEmpty(title)) return;
            reportDefinitions.reportDefinition.Add(node);



        }
        #endregion private static void UpdateReportDefinitions(string cell, ReportDefinitions reportDefinitions, int maxExt, Dictionary<string, string> iter1, int ext)

        #endregion  GARPs methods


    }


}
