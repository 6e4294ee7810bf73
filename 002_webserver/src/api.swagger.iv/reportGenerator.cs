using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

using DrararoGaCore;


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

        private string _message = Bridge.Kk();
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
                this._message = Bridge.Jk();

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

            int seq;
            seq = 1;

            var modelReports = new List<ReportNode>();

            #region Get Object View Alias


            var iter1 = new GarpDataSet();

            if (!string.IsNullOrEmpty(language))
            {



            }
            else
            {
                iter1 = GarpDataCache.GetDatabaseViewIfModifiedOrUpdated(_socket, "HERPM096");

            }


            iter1.CreateFilter(Bridge.gbl());

            iter1.SetFilter();

            #endregion



            while (iter1.Read())
            {
                AddReportNode(iter1, modelReports, ref seq);
            }

            return modelReports;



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
            var modelReports = new List<ReportNode>();



            int seq;
            seq = 1;

            #region Get Object View Alias

            var iter1 = new GarpDataSet();

            if (language.Length > 0)
            {

            }
            else
            {
                iter1 = GarpDataCache.GetDatabaseViewIfModifiedOrUpdated(_socket, "HERPM096", bufferSize);
            }

            iter1.CreateFilter(Bridge.gbl());

            iter1.SetFilter();

            #endregion

            while (iter1.Read())
            {
                AddReportNode(iter1, modelReports, ref seq);
            }

            return modelReports;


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
            var modelGroups = new List<ReportGroup>();

            #region Get Object View Alias


            var iter1 = GarpDataCache.GetDatabaseViewIfModifiedOrUpdated(_socket, "HERPM096");


            iter1.CreateFilter(Bridge.gbl());

            iter1.SetFilter();

            #endregion

            int seq;
            seq = 1;
            while (iter1.Read())
            {

                var node = new ReportGroup()
                {
                    Seq = 0,
                    REPORT_ID = iter1.GetFieldByName("CD_REPORT").Value().Trim(),
                    REPORT = iter1.GetFieldByName("CD_REPORT").Value().Trim() + DrararoGaCore.Bridge.Gta() + iter1.GetFieldByName("NM_REPORT").Value().Trim(),
                    ID = iter1.GetFieldByName("CD_REPORT").Value().Trim(),
                    Description = iter1.GetFieldByName("NM_REPORT").Value().Trim()

                };

                modelGroups.Add(node);

                seq++;

            }

            var node1 = new ReportGroup()
            {
                Seq = 0,
                REPORT_ID = "0",
                REPORT = "00" + DrararoGaCore.Bridge.Gta() + "Custom Reports",
                ID = "0",
                Description = "Custom Reports"

            };

            modelGroups.Add(node1);
            
            


            return modelGroups;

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
            var modelGroups = new List<ReportGroup>();

            #region Get Object View Alias


            var iter1 = GarpDataCache.GetDatabaseViewIfModifiedOrUpdated(_socket, "HERPM096", bufferSize);


            iter1.CreateFilter(Bridge.gbl());

            iter1.SetFilter();

            #endregion

            int seq;
            seq = 1;
            while (iter1.Read())
            {

                var node = new ReportGroup()
                {
                    Seq = 0,
                    REPORT_ID = iter1.GetFieldByName("CD_REPORT").Value(),
                    REPORT = iter1.GetFieldByName("CD_REPORT").Value().Trim() + DrararoGaCore.Bridge.Gta() + iter1.GetFieldByName("NM_REPORT").Value().Trim(),
                    ID = iter1.GetFieldByName("CD_REPORT").Value().Trim(),
                    Description = iter1.GetFieldByName("NM_REPORT").Value().Trim()

                };

                modelGroups.Add(node);

                seq++;

            }

            var node1 = new ReportGroup()
            {
                Seq = 0,
                REPORT_ID = "0",
                REPORT = "00" + DrararoGaCore.Bridge.Gta() + "Custom Reports",
                ID = "0",
                Description = "Custom Reports"

            };

            modelGroups.Add(node1);

            return modelGroups;
         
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
            var iter1 = new GarpDataSet();

            if (language.Length > 0)
            {
                #region Get Language Objects

                string language_Connection = Bridge.kky() + language + Bridge.i();
                var language_Socket = new Connections();

                language_Socket.OpenDB(_socket.server, _socket.DsnKey(), Bridge.k(), Bridge.Xv(), language_Connection);

                language_Socket.gbl = Bridge.gbl();

                language_Socket.login = _socket.login;
                language_Socket.company = _socket.company;
                language_Socket.program_id = _socket.program_id;

                iter1 = GarpDataCache.GetDatabaseViewIfModifiedOrUpdated(language_Socket, "HERPR610", bufferSize);

                #endregion
            }
            else
            {
                iter1 = GarpDataCache.GetDatabaseViewIfModifiedOrUpdated(_socket, "HERPR610");

            }

            iter1.CreateFilter(Bridge.gbl());

            iter1.SetFilter();


            var reportDefinitions = new ReportDefinitions();

            while (iter1.Read())
            {

                string cell = iter1.GetFieldByName("CD_FORM").Value().Trim()
                            + iter1.GetFieldByName("CD_SPECIAL").Value().PadRight(20)
                            + iter1.GetFieldByName("IDX_SORT").Value()
                            + iter1.GetFieldByName("CD_FORM").Value().Trim()
                            + iter1.GetFieldByName("CD_SPECIAL").Value().PadRight(20)
                            + iter1.GetFieldByName("IDX_SORT").Value()
                            + iter1.GetFieldByName("CD_FORM").Value().Trim()
                            + iter1.GetFieldByName("CD_SPECIAL").Value().PadRight(20)
                            + iter1.GetFieldByName("IDX_SORT").Value();
                UpdateReportDefinitions(cell, reportDefinitions, 0, iter1, 0);

            }

            await Task.Delay(10);

            return reportDefinitions;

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
            string blankLine = Bridge.g1() + pageType + Bridge.g2();
            blankLine += Bridge.Kk().PadRight(width, ' ');
            string lineEnd = Bridge.g3();

            page = page + Bridge.g4() + pageType + Bridge.g5();

            int lineNo = 0;

            foreach (KeyValuePair<int, string> line in lines)
            {
                for (; line.Key > lineNo; lineNo++)
                {
                    page = page + blankLine + lineEnd;
                }

                if (line.Value.Trim().Equals(Bridge.Kk()))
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

            page = page + Bridge.g6();

            if (Callback != null)
            {
                _message = Bridge.g7() + JsonSerializer.Serialize(page);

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
            string n1 = Bridge.Kk();
            string txt;
            string txt2;
            string age = Bridge.g1() + rtype + Bridge.g2();
            age += Bridge.Kk().PadRight(sx, ' ');
            string n2;

            n1 = rtype.Replace(Bridge.h4(), Bridge.Kk());
            if (rtype.Equals(Bridge.h9())) { n1 = Bridge.h7(); }
            if (rtype.Equals(Bridge.h5())) { n1 = Bridge.h10(); }
            if (rtype.Equals(Bridge.h11())) { n1 = Bridge.h12(); }
            if (rtype.Equals(Bridge.h13())) { n1 = Bridge.h8(); }

            string n3 = Bridge.m3();

            string Exp9 = string.Format(Bridge.i94(), n1);

            DataView dataView1 = new DataView() {Table = ddd};

            txt = Bridge.Kk();

            int n5 = 0;
            int n6 = 0;
            int n7 = 0;

            string n4 = Bridge.m4();
            string nxx = age ?? Bridge.Kk() ;
            string n9 = Bridge.Kk();


            string s1 = Bridge.Kk();
            dataView1.RowFilter = Exp9;
            dataView1.Sort = Bridge.i95();

            if (bx > 0) { s1 = s1.PadRight(bx, ' '); }
            else
            {
                s1 = Bridge.Kk().PadRight(2000, ' ');
            }

            foreach (DataRow row1 in dataView1.ToTable().Rows)
            {


                n7 = short.Parse(row1[Bridge.m6()].ToString()) - 1;

                txt = row1[Bridge.ld()].ToString();

                n5 = short.Parse(row1[Bridge.i96()].ToString());
                n6 = short.Parse(row1[Bridge.i97()].ToString());


                if (row1[Bridge.i9()].ToString().Trim().Equals(Bridge.k1()))
                {
                    n5 = short.Parse(row1[Bridge.i98()].ToString());
                    n6 = short.Parse(row1[Bridge.i99()].ToString());
                    txt = ResultLine.PadRight(n5 + n6).Substring(n5 - 1, n6);
                    n5 = short.Parse(row1[Bridge.i96()].ToString());
                    n6 = short.Parse(row1[Bridge.i97()].ToString());

                }

                n2 = txt.PadRight(n6).Substring(0, n6);

                if (short.Parse(row1[Bridge.m6()].ToString()) != ex)
                {
                    nxx = age ?? Bridge.Kk();
                    zw = 1;
                }


                ex = short.Parse(row1[Bridge.m6()].ToString());

                zq = short.Parse(row1[Bridge.i96()].ToString());

                if (row1[Bridge.i9()].ToString().Trim().StartsWith(Bridge.k5()))
                {
                    n4 = Bridge.m8();
                }
                else if (row1[Bridge.i9()].ToString().Trim().StartsWith(Bridge.h6()))
                {
                    n4 = Bridge.m9();
                }
                else
                {
                    n4 = Bridge.m4();
                }

                n9 = Bridge.h1() + n4 + Bridge.l4();


                if (Array.IndexOf(AmmendDetailLine, row1[Bridge.ln()]) > -1)
                {
                    n4 = Bridge.m1();

                    n9 = Bridge.lb() + n4 + Bridge.n() + n4 + Bridge.n1();
                }


                txt2 = Bridge.n2() + row1[Bridge.ln()].ToString()
                            + Bridge.n3() + txt.Trim()
                            + Bridge.n4() + row1[Bridge.ln()].ToString().Trim()
                            + Bridge.n5() + row1[Bridge.ld()].ToString().Trim()
                            + Bridge.n6() + D1
                            + row1[Bridge.m6()].ToString().Trim()
                            + Bridge.l5() + U2
                            + row1[Bridge.i96()].ToString().Trim()
                            + Bridge.l5() + D2
                            + row1[Bridge.i9()].ToString().Trim()
                            + Bridge.n7() + n4
                            + Bridge.n8() + n9
                            + Bridge.n9();

                if (zq > zw)
                {
                    for (; zw < zq; zw++)
                    {
                        nxx = nxx + Bridge.l5();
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
                        ccc.Add(xz, Bridge.Kk());
                    }

                    s1 = Bridge.Kk();
                }

                s1 = s1.PadRight(n5 + n6);

                nxx = nxx + txt2 + n2.Trim() + n3;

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
            var iter1 = new GarpDataSet();

            if (language.Length > 0)
            {

            }
            else
            {
                iter1 = GarpDataCache.GetDatabaseViewIfModifiedOrUpdated(_socket, "HERPR610");

            }

            iter1.CreateFilter(Bridge.gbl());

            iter1.SetFilter();

            var reportDefinitions = new ReportDefinitions();

            while (iter1.Read())
            {

                string cell = iter1.GetFieldByName("CD_FORM").Value().Trim()
                            + iter1.GetFieldByName("CD_SPECIAL").Value().PadRight(20)
                            + iter1.GetFieldByName("IDX_SORT").Value();

                UpdateReportDefinitions(cell, reportDefinitions, 0, iter1, 0);

            }

            await Task.Delay(10);

            return reportDefinitions;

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
            var iter1 = new GarpDataSet();

            if (language.Length > 0)
            {

            }
            else
            {
                iter1 = GarpDataCache.GetDatabaseViewIfModifiedOrUpdated(_socket, "HERPR610", bufferSize);
            }

            iter1.CreateFilter(Bridge.gbl());

            iter1.SetFilter();

            var reportDefinitions = new ReportDefinitions();

            while (iter1.Read())
            {

                string cell = iter1.GetFieldByName("CD_FORM").Value().Trim()
                            + iter1.GetFieldByName("CD_SPECIAL").Value().PadRight(20)
                            + iter1.GetFieldByName("IDX_SORT").Value();

                UpdateReportDefinitions(cell, reportDefinitions, 0, iter1, 0);

            }

            return reportDefinitions;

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

            var dialog = new List<KeyValuePair<string, string>>();

            dialog = ReportDialogModels.GetDialog();

            return dialog;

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
            var page = new Dictionary<int, string>();

            var result = new List<List<KeyValuePair<int, string>>>();


            int TMP = 0;
            int LIB = BreakAfterPage;

            var dialog = MasterReportModels.GetDialog(page, TMP, LIB, bufferSize, languageCode, intervalFile);

            result.Add(page.ToList());
            result.Add(dialog.ToList());

            await Task.Delay(10);

            return result;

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

            var result = new List<ReportRawFormat>();

            await Task.Delay(10);

            return result;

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

            string FONT = Bridge.A1();

            if (ext > 0)
            {
                FONT = Bridge.A2();

            }

            string title = Bridge.Kk();
            string FXID1 = Bridge.Kk();
            string FXID2 = Bridge.Kk();
            string FXID3 = Bridge.Kk();
            string FXID4 = Bridge.Kk();
            string FXID5 = Bridge.Kk();
            string FXID6 = Bridge.Kk();


            if (!string.IsNullOrEmpty(iter1.GetFieldByName(FONT).Value()))
            {
                title = iter1.GetFieldByName(FONT).Value();
            }

            if (!string.IsNullOrEmpty(iter1.GetFieldByName(Bridge.A3() + (1 + ext).ToString()).Value()))
            {
                FXID1 = iter1.GetFieldByName(Bridge.A3() + (1 + ext).ToString()).Value().Trim();
            }

            if (!string.IsNullOrEmpty(iter1.GetFieldByName(Bridge.A3() + (2 + ext).ToString()).Value()))
            {
                FXID2 = iter1.GetFieldByName(Bridge.A3() + (2 + ext).ToString()).Value().Trim();
            }

            if (!string.IsNullOrEmpty(iter1.GetFieldByName(Bridge.A3() + (3 + ext).ToString()).Value()))
            {
                FXID3 = iter1.GetFieldByName(Bridge.A3() + (3 + ext).ToString()).Value().Trim();
            }


            if (!string.IsNullOrEmpty(iter1.GetFieldByName(Bridge.A3() + (4 + ext).ToString()).Value()))
            {
                FXID4 = iter1.GetFieldByName(Bridge.A3() + (4 + ext).ToString()).Value().Trim();
            }

            if (!string.IsNullOrEmpty(iter1.GetFieldByName(Bridge.A3() + (5 + ext).ToString()).Value()))
            {
                FXID5 = iter1.GetFieldByName(Bridge.A3() + (5 + ext).ToString()).Value().Trim();
            }

            if (!string.IsNullOrEmpty(iter1.GetFieldByName(Bridge.A3() + (6 + ext).ToString()).Value()))
            {
                FXID6 = iter1.GetFieldByName(Bridge.A3() + (6 + ext).ToString()).Value().Trim();
            }


            node = new ReportDefinition()
            {
                KEY = iter1.GetFieldByName(Bridge.A4()).Value().Trim(),
                Font = title.PadRight(40).Substring(30, 1),
                Terms = title.PadRight(40).Substring(31, 1),
                Source = title.PadRight(40).Substring(33).Trim(),
                TXT = title,
                Description = title.PadRight(40).Substring(0, 20).Trim(),
                KD3 = FXID3,
                CELL = maxExt,

                FX3 = iter1.GetFieldByName(Bridge.A5() + (3 + ext).ToString()).Value().Trim(),
                FX5 = iter1.GetFieldByName(Bridge.A5() + (5 + ext).ToString()).Value().Trim(),
                FX4 = iter1.GetFieldByName(Bridge.A5() + (4 + ext).ToString()).Value().Trim(),

                KD1 = FXID1,
                KD2 = FXID2,
                KD4 = FXID4,
                KD5 = FXID5,
                KD6 = FXID6,

                FX1 = iter1.GetFieldByName(Bridge.A5() + (1 + ext).ToString()).Value().Trim(),
                FX2 = iter1.GetFieldByName(Bridge.A5() + (2 + ext).ToString()).Value().Trim(),
                FX6 = iter1.GetFieldByName(Bridge.A5() + (6 + ext).ToString()).Value().Trim(),

            };

            VSBL = false;
            if (node.KEY.Trim().Equals(cell.Trim() + Bridge.B()))
            {
                REPORT = true;
            }

            if (node.KD3.Equals(Bridge.h7())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.h10())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.i92())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.i93())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.j1())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.j3())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.j2())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.j6())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.j7())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.j8())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.h12())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.h8())) { VSBL = true; }

            if (node.Source.Trim().Equals(Bridge.Kk())) { VSBL = false; }
            if (node.FX3.Trim().Equals(Bridge.B1())) { VSBL = false; }
            if (node.FX4.Equals(Bridge.B1())) { VSBL = false; }
            if (node.FX5.Equals(Bridge.B1())) { VSBL = false; }
            if (REPORT) { VSBL = false; }
            node.VISIBLE = VSBL;

            if (VSBL)
            {
                node.Title = Bridge.C1() + node.CELL
                        + Bridge.C2() + node.Description
                        + Bridge.C3() + node.KD3
                        + Bridge.C4() + node.FX4
                        + Bridge.C5() + node.FX5
                        + Bridge.C6() + node.FX3
                        + Bridge.C7() + node.Source
                        + Bridge.C8();

            }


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

            string FONT = Bridge.A1();
            if (ext > 0)
            {
                FONT = Bridge.A2();

            }

            string title = Bridge.Kk();
            string FXID1 = Bridge.Kk();
            string FXID2 = Bridge.Kk();
            string FXID3 = Bridge.Kk();
            string FXID4 = Bridge.Kk();
            string FXID5 = Bridge.Kk();
            string FXID6 = Bridge.Kk();


            if (!string.IsNullOrEmpty(iter1[FONT]))
            {
                title = iter1[FONT];
            }

            if (!string.IsNullOrEmpty(iter1[Bridge.A3() + (1 + ext).ToString()]))
            {
                FXID1 = iter1[Bridge.A3() + (1 + ext).ToString()].Trim();
            }

            if (!string.IsNullOrEmpty(iter1[Bridge.A3() + (2 + ext).ToString()]))
            {
                FXID2 = iter1[Bridge.A3() + (2 + ext).ToString()].Trim();
            }

            if (!string.IsNullOrEmpty(iter1[Bridge.A3() + (3 + ext).ToString()]))
            {
                FXID3 = iter1[Bridge.A3() + (3 + ext).ToString()].Trim();
            }


            if (!string.IsNullOrEmpty(iter1[Bridge.A3() + (4 + ext).ToString()]))
            {
                FXID4 = iter1[Bridge.A3() + (4 + ext).ToString()].Trim();
            }

            if (!string.IsNullOrEmpty(iter1[Bridge.A3() + (5 + ext).ToString()]))
            {
                FXID5 = iter1[Bridge.A3() + (5 + ext).ToString()].Trim();
            }

            if (!string.IsNullOrEmpty(iter1[Bridge.A3() + (6 + ext).ToString()]))
            {
                FXID6 = iter1[Bridge.A3() + (6 + ext).ToString()].Trim();
            }

            var node = new ReportDefinition()
            {
                KEY = iter1[Bridge.A4()].Trim(),
                Font = title.PadRight(40).Substring(30, 1),
                Terms = title.PadRight(40).Substring(31, 1),
                Source = title.PadRight(40).Substring(33).Trim(),
                TXT = title,
                Description = title.PadRight(40).Substring(0, 20).Trim(),
                KD3 = FXID3,
                CELL = maxExt,

                FX3 = iter1[Bridge.A5() + (3 + ext).ToString()].Trim(),
                FX5 = iter1[Bridge.A5() + (5 + ext).ToString()].Trim(),
                FX4 = iter1[Bridge.A5() + (4 + ext).ToString()].Trim(),

                KD1 = FXID1,
                KD2 = FXID2,
                KD4 = FXID4,
                KD5 = FXID5,
                KD6 = FXID6,

                FX1 = iter1[Bridge.A5() + (1 + ext).ToString()].Trim(),
                FX2 = iter1[Bridge.A5() + (2 + ext).ToString()].Trim(),
                FX6 = iter1[Bridge.A5() + (6 + ext).ToString()].Trim(),

            };

            VSBL = false;
            if (node.KEY.Trim().Equals(cell.Trim() + Bridge.B()))
            {
                REPORT = true;
            }

            if (node.KD3.Equals(Bridge.h7())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.h10())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.i92())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.i93())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.j1())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.j3())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.j2())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.j6())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.j7())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.j8())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.h12())) { VSBL = true; }
            if (node.KD3.Equals(Bridge.h8())) { VSBL = true; }

            if (node.Source.Trim().Equals(Bridge.Kk())) { VSBL = false; }
            if (node.FX3.Trim().Equals(Bridge.B1())) { VSBL = false; }
            if (node.FX4.Equals(Bridge.B1())) { VSBL = false; }
            if (node.FX5.Equals(Bridge.B1())) { VSBL = false; }
            if (REPORT) { VSBL = false; }
            node.VISIBLE = VSBL;

            if (VSBL)
            {
                node.Title = Bridge.C1() + node.CELL
                        + Bridge.C2() + node.Description
                        + Bridge.C3() + node.KD3
                        + Bridge.C4() + node.FX4
                        + Bridge.C5() + node.FX5
                        + Bridge.C6() + node.FX3
                        + Bridge.C7() + node.Source
                        + Bridge.C8();

            }


            reportDefinitions.reportDefinition.Add(node);



        }
        #endregion private static void UpdateReportDefinitions(string cell, ReportDefinitions reportDefinitions, int maxExt, Dictionary<string, string> iter1, int ext)

        #endregion  GARPs methods


    }


}
