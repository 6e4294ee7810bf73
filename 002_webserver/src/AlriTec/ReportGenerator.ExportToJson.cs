/*
 * Builds a JSON report description for a process code. It loads the report definitions, copies the
 * visible ones into a DataTable, and turns qualifying rows into ReportColumn entries while
 * deriving page width, report name and index. Each section dictionary then goes through an
 * UpdateCustomBuilderArray call and then a SendCustomPage call, with the preview text passed by
 * reference from call to call, and Part records the last non-empty section. Optional JSON text
 * sets the shared _reportModel field and supplies the parent column numbers used by every builder
 * call. The nested static classes hold the column names, separators and tags the method relies on.
 */
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace AlriTec;

public partial class ReportGenerator : IDisposable
{
    /// <summary>
    /// Returns the serialized JsonReportData for processCode. indexProcess only picks the loader:
    /// -1 reads definitions through GetReportDefinitionsAsync, and any other value is passed on to
    /// GetReportDefinitionsBufferedAsync. text, when not null or empty, must be ReportModel JSON;
    /// the COL values of its Data entries become the parent columns handed to every
    /// UpdateCustomBuilderArray call.
    /// </summary>
    public async Task<string> ExportToJsonAsync(string processCode, int indexProcess,string text)
    {
        var p1s = new List<ReportGroup>();
        var jsonReport = new JsonReportData();
        jsonReport.data = new List<Object>();
        jsonReport.Data = new List<ReportColumn>();
        var garp = new ReportColumn();
        var columns = new List<ReportColumn>();
        var parent = new List<Object>();
        // Without text the parent column array holds a single 0, so the builder calls always
        // receive a non-empty array.
        int[] parentCols = new int[1];

        if (!String.IsNullOrEmpty(text))
        {
            // Assigns the shared _reportModel field, so the deserialized model outlives this call.
            // Malformed JSON throws JsonException, and the literal "null" yields null, after which
            // the next line throws on .Data.
            _reportModel = JsonSerializer.Deserialize<ReportModel>(text);
            parentCols = _reportModel.Data.Select(x => x.COL).ToArray();
        }
        var fRD = new ReportDefinitions();

        var fullText = string.Empty;
        var colText = new StringBuilder();
        var bodyText = new StringBuilder();
        var footText = new StringBuilder();
        var header1 = new StringBuilder();
        var header2 = new StringBuilder();
        var head1 = new StringBuilder();
        var head2 = new StringBuilder();
        var footer1 = new StringBuilder();
        var footer2 = new StringBuilder();
        var summary = new StringBuilder();
        var slashes = new Dictionary<int, string>();
        var horline1 = new Dictionary<int, string>();
        var horline2 = new Dictionary<int, string>();
        var horline3 = new Dictionary<int, string>();
        var itertext = new Dictionary<int, string>();
        var headers1 = new Dictionary<int, string>();
        var headers2 = new Dictionary<int, string>();
        var headers3 = new Dictionary<int, string>();
        var foots1 = new Dictionary<int, string>();
        var foots2 = new Dictionary<int, string>();
        var extraLines = new Dictionary<int, string>();
        var footLines = new Dictionary<int, string>();
        var colorLines = new Dictionary<string, string>();

        int PageWidht = 0;
        int StartHeader1 = 0;
        int StartHeader2 = 0;
        int LengthHeader1 = 0;
        int LengthHeader2 = 0;
        int StartFoot1 = 0;
        int StartFoot2 = 0;
        int LengthFoot1 = 0;
        int LengthFoot2 = 0;
        int ExtraLine1 = 0;
        int ExtraLine2 = 0;
        int ExtraLine3 = 0;
        int ExtraLine4 = 0;
        int ExtraLine5 = 0;
        int ExtraLine6 = 0;
        int ExtraLine7 = 0;
        int ExtraLine8 = 0;
        string TextPackage = string.Empty;

        // Fixed at 10 and passed to every builder and page call in both branches, independent of
        // the indexProcess argument.
        int IndexProcess = 10;

        string TextName = string.Empty;
        string TextIndex = string.Empty;
        // Tag letters "F", "C" and "T" and the file tag "FILE", which are embedded in each
        // column's POS string below.
        string hF = _parm.F;
        string hC = _parm.C;
        string hT = _parm.T;
        string hFile = _posFileTag.ФАЙЛ;

        // -1 selects the direct loader; every other value, including 0 and negatives, takes the
        // buffered branch.
        if (indexProcess == -1)
        {
            var reportDefinitions = await GetReportDefinitionsAsync(processCode, string.Empty);

            // The starting page width comes from the definitions. The loop below can only widen
            // it, and the final value is what every builder and page call receives.
            PageWidht = reportDefinitions.PageWidht;
            StartHeader1 = reportDefinitions.StartHeader1;
            StartHeader2 = reportDefinitions.StartHeader2;
            LengthHeader1 = reportDefinitions.LengthHeader1;
            LengthHeader2 = reportDefinitions.LengthHeader2;
            StartFoot1 = reportDefinitions.StartFoot1;
            StartFoot2 = reportDefinitions.StartFoot2;
            LengthFoot1 = reportDefinitions.LengthFoot1;
            LengthFoot2 = reportDefinitions.LengthFoot2;
            ExtraLine1 = reportDefinitions.ExtraLine1;
            ExtraLine2 = reportDefinitions.ExtraLine2;
            ExtraLine3 = reportDefinitions.ExtraLine3;
            ExtraLine4 = reportDefinitions.ExtraLine4;
            ExtraLine5 = reportDefinitions.ExtraLine5;
            ExtraLine6 = reportDefinitions.ExtraLine6;
            ExtraLine7 = reportDefinitions.ExtraLine7;
            ExtraLine8 = reportDefinitions.ExtraLine8;
            TextPackage = reportDefinitions.TextPackage;

            // In-memory table of the visible definitions, with columns named by the _parm
            // constants. It is passed by ref to each UpdateCustomBuilderArray call together with
            // the column name that selects a section. CaseSensitive makes string comparisons
            // inside the table case-sensitive.
            DataTable dt;
            dt = new DataTable();
            dt.TableName = _parm.DEF;
            dt.Columns.Add(_parm.CELL, typeof(int));
            dt.Columns.Add(_parm.CLAVE, typeof(string));
            dt.Columns.Add(_parm.TXT, typeof(string));
            dt.Columns.Add(_parm.FONT, typeof(string));
            dt.Columns.Add(_parm.TERM, typeof(string));
            dt.Columns.Add(_parm.SRC, typeof(string));
            dt.Columns.Add(_parm.KD1, typeof(string));
            dt.Columns.Add(_parm.KD2, typeof(string));
            dt.Columns.Add(_parm.KD3, typeof(string));
            dt.Columns.Add(_parm.KD4, typeof(string));
            dt.Columns.Add(_parm.KD5, typeof(string));
            dt.Columns.Add(_parm.KD6, typeof(string));
            dt.Columns.Add(_parm.FX1, typeof(string));
            dt.Columns.Add(_parm.FX2, typeof(string));
            // FX3, FX4 and FX5 are integer columns. Below they are read back as text, compared as
            // text with "0", and parsed again with int.Parse.
            dt.Columns.Add(_parm.FX3, typeof(int));
            dt.Columns.Add(_parm.FX4, typeof(int));
            dt.Columns.Add(_parm.FX5, typeof(int));
            dt.Columns.Add(_parm.FX6, typeof(string));
            dt.Columns.Add(_parm.VISIBLE, typeof(bool));
            dt.CaseSensitive = true;


            // Hidden definitions are skipped for the table and the column lists, but they still
            // take part in the name lookup further down.
            foreach (var definition in reportDefinitions.reportDefinition)
            {
                if (definition.VISIBLE)
                {
                    DataRow rwnew = dt.NewRow();
                    rwnew[_parm.CELL] = definition.CELL;
                    rwnew[_parm.CLAVE] = definition.KEY;
                    // Captions are cut to their first 20 characters, and this truncated text is
                    // what ReportColumn.TXT receives.
                    rwnew[_parm.TXT] = definition.TXT.Length > 20 ? definition.TXT.Substring(0,20) : definition.TXT;
                    rwnew[_parm.FONT] = definition.Font;
                    rwnew[_parm.TERM] = definition.Terms;
                    rwnew[_parm.SRC] = definition.Source;
                    rwnew[_parm.KD1] = definition.KD1;
                    rwnew[_parm.KD2] = definition.KD2;
                    rwnew[_parm.KD3] = definition.KD3;
                    rwnew[_parm.KD4] = definition.KD4;
                    rwnew[_parm.KD5] = definition.KD5;
                    rwnew[_parm.KD6] = definition.KD6;
                    rwnew[_parm.FX1] = definition.FX1;
                    rwnew[_parm.FX2] = definition.FX2;
                    rwnew[_parm.FX3] = definition.FX3;
                    rwnew[_parm.FX4] = definition.FX4;
                    rwnew[_parm.FX5] = definition.FX5;
                    rwnew[_parm.FX6] = definition.FX6;
                    dt.Rows.Add(rwnew);
                    // A definition becomes a column only when it has both a KD3 part and a
                    // caption.
                    if (!rwnew[_parm.KD3].ToString().Equals(string.Empty) && !rwnew[_parm.TXT].ToString().Equals(string.Empty))
                    {
                        // Passes unless FX3, FX4 and FX5 are all "0", so a definition with zero in
                        // all three is left out.
                        if (!rwnew[_parm.FX3].ToString().Equals(_parm.NUMBER) || !rwnew[_parm.FX4].ToString().Equals(_parm.NUMBER) || !rwnew[_parm.FX5].ToString().Equals(_parm.NUMBER))
                        {
                            // The key must be all digits from index 7 on. A key of exactly 7
                            // characters passes because its tail is empty, while a shorter key
                            // makes Substring throw ArgumentOutOfRangeException.
                            if (rwnew[_parm.CLAVE].ToString().Substring(7).All(char.IsDigit))
                            {
                                // The page width widens to the furthest right edge, FX5 + FX3.
                                // Example: with width 50, a column at FX5 = 40 with FX3 = 12
                                // raises it to 52, and a later column ending at 48 leaves it at
                                // 52.
                                if (int.Parse(rwnew[_parm.FX5].ToString()) + int.Parse(rwnew[_parm.FX3].ToString()) > PageWidht)
                                {
                                    PageWidht = int.Parse(rwnew[_parm.FX5].ToString()) + int.Parse(rwnew[_parm.FX3].ToString());
                                }

                                // KEY takes the cell number, and DEL prefixes the KD3 part with
                                // "D"; part "H" gives "DH".
                                ReportColumn column = new ReportColumn()
                                {
                                    KEY = int.Parse(rwnew[_parm.CELL].ToString()),
                                    TXT = rwnew[_parm.TXT].ToString(),
                                    DEL = _parm.D + rwnew[_parm.KD3].ToString()
                                };
                                // Position tag built from row FX4, column FX5, the cell number and
                                // the trimmed source. Example: FX4 = 3, FX5 = 15, CELL = 7 and SRC
                                // " AB " give "1_INP_X1_F1_C_3_F_15_T_7_FILE_AB_".
                                column.POS = $"1_INP_X1_F1_{hC}_{rwnew[_parm.FX4].ToString()}_{hF}_{rwnew[_parm.FX5].ToString()}_{hT}_{int.Parse(rwnew[_parm.CELL].ToString())}_{hFile}_{rwnew[_parm.SRC].ToString().Trim()}_";



                                // The sort key joins part, row and column with "."; part "H" with
                                // FX4 = 3 and FX5 = 15 gives "H.3.15".
                                column.Sort = rwnew[_parm.KD3].ToString() + _parm.SLS + rwnew[_parm.FX4].ToString() + _parm.SL + rwnew[_parm.FX5].ToString();
                                column.Format = rwnew[_parm.KD1].ToString();
                                column.Break = false;
                                column.Hold = false;
                                column.Summarize = false;
                                // COL comes from FX5 and ROW from FX4, the same values used in POS
                                // and Sort.
                                column.COL = int.Parse(rwnew[_parm.FX5].ToString());
                                column.ROW = int.Parse(rwnew[_parm.FX4].ToString());
                                column.Source = rwnew[_parm.SRC].ToString();
                                column.Part = rwnew[_parm.KD3].ToString();
                                // The same ReportColumn instance goes into both lists, so data and
                                // Data in the output hold identical entries.
                                columns.Add(column);
                                parent.Add(column);
                            }
                        }
                    }
                }

                // The name lookup runs over every definition, visible or not. Only the first key
                // starting with processCode + "_MASTER" sets the name, because TextName is
                // non-empty afterwards.
                if (definition.KEY.StartsWith(processCode + _parm.BL) && TextName.Equals(string.Empty))
                {
                    // For a "WB" code, the two characters after the prefix become the index and
                    // the rest follows a dot. Example: "WB12ABC" with caption "Sales" and KD5 "X"
                    // gives name "12.ABC.Sales" and index "12X".
                    if (processCode.StartsWith(_parm.GW))
                    {
                        TextIndex = processCode.Substring(2, 2);
                        TextName = TextIndex + _parm.SL + processCode.Substring(4);
                    }
                    // For an "MN" code the index is three characters long: "MN123XY" gives index
                    // "123" and name "123.XY" before the caption is added.
                    if (processCode.StartsWith(_parm.GB))
                    {
                        TextIndex = processCode.Substring(2, 3);
                        TextName = TextIndex + _parm.SL + processCode.Substring(5);
                    }
                    // Uses the full caption, not the 20-character cut. For a code matching neither
                    // prefix, the name becomes "." plus the caption and the index is just KD5.
                    TextName = TextName + _parm.SLS + definition.TXT;
                    TextIndex = TextIndex + definition.KD5;
                }
            }
            // Sections are built and then sent in this fixed order, each with its own dictionary
            // and the _parm column that selects it. fullText is passed by ref into every
            // SendCustomPage call, and its value after the last call becomes the preview. The
            // second argument is the section's line count from the definitions; the flag is true
            // only for the eight extra-line sections.
            UpdateCustomBuilderArray(ref slashes, ref dt, _parm.SRC, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(slashes, LengthHeader1, false, PageWidht, ref fullText, _parm.SRC, IndexProcess);

            UpdateCustomBuilderArray(ref horline1, ref dt, _parm.KD2, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(horline1, LengthHeader2, false, PageWidht, ref fullText, _parm.KD2, IndexProcess);

            UpdateCustomBuilderArray(ref horline2, ref dt, _parm.KD4, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(horline2, ExtraLine1, true, PageWidht, ref fullText, _parm.KD4, IndexProcess);

            UpdateCustomBuilderArray(ref horline3, ref dt, _parm.KD3, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(horline3, ExtraLine2, true, PageWidht, ref fullText, _parm.KD3, IndexProcess);

            UpdateCustomBuilderArray(ref headers1, ref dt, _parm.KD1, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(headers1, ExtraLine3, true, PageWidht, ref fullText, _parm.KD1, IndexProcess);
            UpdateCustomBuilderArray(ref headers2, ref dt, _parm.FX1, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(headers2, ExtraLine4, true, PageWidht, ref fullText, _parm.FX1, IndexProcess);
            UpdateCustomBuilderArray(ref headers3, ref dt, _parm.FX2, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(headers3, ExtraLine5, true, PageWidht, ref fullText, _parm.FX2, IndexProcess);
            UpdateCustomBuilderArray(ref foots1, ref dt, _parm.FX3, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(foots1, ExtraLine6, true, PageWidht, ref fullText, _parm.FX3, IndexProcess);
            UpdateCustomBuilderArray(ref foots2, ref dt, _parm.FX4, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(foots2, ExtraLine7, true, PageWidht, ref fullText, _parm.FX4, IndexProcess);
            UpdateCustomBuilderArray(ref extraLines, ref dt, _parm.KD7, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(extraLines, ExtraLine8, true, PageWidht, ref fullText, _parm.KD7, IndexProcess);
            UpdateCustomBuilderArray(ref itertext, ref dt, _parm.FX5, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            // Foot sections use length minus start as their line count; LengthFoot1 = 60 and
            // StartFoot1 = 55 give 5.
            SendCustomPage(itertext, LengthFoot1 - StartFoot1, false, PageWidht, ref fullText, _parm.FX5, IndexProcess);
            UpdateCustomBuilderArray(ref footLines, ref dt, _parm.FX6, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(footLines, LengthFoot2 - StartFoot2, false, PageWidht, ref fullText, _parm.FX7, IndexProcess);


            // Each later check overwrites the earlier ones, so Part records the last non-empty
            // section in this order. Example: if headers1 and foots1 are filled and everything
            // after foots1 is empty, Part is 6; if all eight are empty, Part keeps its default.
            if (horline2.Count > 0) jsonReport.Part = 1;
            if (horline3.Count > 0) jsonReport.Part = 2;
            if (headers1.Count > 0) jsonReport.Part = 3;
            if (headers2.Count > 0) jsonReport.Part = 4;
            if (headers3.Count > 0) jsonReport.Part = 5;
            if (foots1.Count > 0) jsonReport.Part = 6;
            if (foots2.Count > 0) jsonReport.Part = 7;
            if (extraLines.Count > 0) jsonReport.Part = 8;

            // Both lists are the ones filled in the loop, replacing the empty lists assigned at
            // the top.
            jsonReport.preview = fullText;
            jsonReport.data = parent;
            jsonReport.Data = columns;
            // Id echoes the process code. Name and Index stay empty when no master definition was
            // found.
            jsonReport.Id = processCode;
            jsonReport.Name = TextName;
            jsonReport.Index = TextIndex;
        }
        else
        {
            // Buffered branch: the same steps as above, with definitions loaded by process code
            // and indexProcess. A change to one branch has to be repeated in the other for the two
            // modes to produce the same JSON.
            var reportDefinitions = await GetReportDefinitionsBufferedAsync(processCode, indexProcess, string.Empty);

            PageWidht = reportDefinitions.PageWidht;
            StartHeader1 = reportDefinitions.StartHeader1;
            StartHeader2 = reportDefinitions.StartHeader2;
            LengthHeader1 = reportDefinitions.LengthHeader1;
            LengthHeader2 = reportDefinitions.LengthHeader2;
            StartFoot1 = reportDefinitions.StartFoot1;
            StartFoot2 = reportDefinitions.StartFoot2;
            LengthFoot1 = reportDefinitions.LengthFoot1;
            LengthFoot2 = reportDefinitions.LengthFoot2;
            ExtraLine1 = reportDefinitions.ExtraLine1;
            ExtraLine2 = reportDefinitions.ExtraLine2;
            ExtraLine3 = reportDefinitions.ExtraLine3;
            ExtraLine4 = reportDefinitions.ExtraLine4;
            ExtraLine5 = reportDefinitions.ExtraLine5;
            ExtraLine6 = reportDefinitions.ExtraLine6;
            ExtraLine7 = reportDefinitions.ExtraLine7;
            ExtraLine8 = reportDefinitions.ExtraLine8;
            TextPackage = reportDefinitions.TextPackage;

            // Same table layout as in the direct branch; UpdateCustomBuilderArray receives it with
            // the same column names.
            DataTable dt;
            dt = new DataTable();
            dt.TableName = _parm.DEF;
            dt.Columns.Add(_parm.CELL, typeof(int));
            dt.Columns.Add(_parm.CLAVE, typeof(string));
            dt.Columns.Add(_parm.TXT, typeof(string));
            dt.Columns.Add(_parm.FONT, typeof(string));
            dt.Columns.Add(_parm.TERM, typeof(string));
            dt.Columns.Add(_parm.SRC, typeof(string));
            dt.Columns.Add(_parm.KD1, typeof(string));
            dt.Columns.Add(_parm.KD2, typeof(string));
            dt.Columns.Add(_parm.KD3, typeof(string));
            dt.Columns.Add(_parm.KD4, typeof(string));
            dt.Columns.Add(_parm.KD5, typeof(string));
            dt.Columns.Add(_parm.KD6, typeof(string));
            dt.Columns.Add(_parm.FX1, typeof(string));
            dt.Columns.Add(_parm.FX2, typeof(string));
            dt.Columns.Add(_parm.FX3, typeof(int));
            dt.Columns.Add(_parm.FX4, typeof(int));
            dt.Columns.Add(_parm.FX5, typeof(int));
            dt.Columns.Add(_parm.FX6, typeof(string));
            dt.Columns.Add(_parm.VISIBLE, typeof(bool));
            dt.CaseSensitive = true;


            // Only visible definitions enter the table and the column lists; the name lookup below
            // still sees every definition.
            foreach (var definition in reportDefinitions.reportDefinition)
            {
                if (definition.VISIBLE)
                {
                    DataRow rwnew = dt.NewRow();
                    rwnew[_parm.CELL] = definition.CELL;
                    rwnew[_parm.CLAVE] = definition.KEY;
                    // The same 20-character caption cut applies here.
                    rwnew[_parm.TXT] = definition.TXT.Length > 20 ? definition.TXT.Substring(0, 20) : definition.TXT;
                    rwnew[_parm.FONT] = definition.Font;
                    rwnew[_parm.TERM] = definition.Terms;
                    rwnew[_parm.SRC] = definition.Source;
                    rwnew[_parm.KD1] = definition.KD1;
                    rwnew[_parm.KD2] = definition.KD2;
                    rwnew[_parm.KD3] = definition.KD3;
                    rwnew[_parm.KD4] = definition.KD4;
                    rwnew[_parm.KD5] = definition.KD5;
                    rwnew[_parm.KD6] = definition.KD6;
                    rwnew[_parm.FX1] = definition.FX1;
                    rwnew[_parm.FX2] = definition.FX2;
                    rwnew[_parm.FX3] = definition.FX3;
                    rwnew[_parm.FX4] = definition.FX4;
                    rwnew[_parm.FX5] = definition.FX5;
                    rwnew[_parm.FX6] = definition.FX6;
                    dt.Rows.Add(rwnew);
                    // Same filter: a KD3 part and a caption are required, and at least one of FX3,
                    // FX4 and FX5 must be non-zero.
                    if (!rwnew[_parm.KD3].ToString().Equals(string.Empty) && !rwnew[_parm.TXT].ToString().Equals(string.Empty) )
                    {
                        if (!rwnew[_parm.FX3].ToString().Equals(_parm.NUMBER) || !rwnew[_parm.FX4].ToString().Equals(_parm.NUMBER) || !rwnew[_parm.FX5].ToString().Equals(_parm.NUMBER))
                        {
                            // Keys shorter than 7 characters throw here as well; keys of exactly 7
                            // characters pass.
                            if (rwnew[_parm.CLAVE].ToString().Substring(7).All(char.IsDigit))
                            {
                                // Widens the page width to FX5 + FX3 when that edge is further
                                // right, as in the direct branch.
                                if (int.Parse(rwnew[_parm.FX5].ToString()) + int.Parse(rwnew[_parm.FX3].ToString()) > PageWidht)
                                {
                                    PageWidht = int.Parse(rwnew[_parm.FX5].ToString()) + int.Parse(rwnew[_parm.FX3].ToString());
                                }

                                ReportColumn column = new ReportColumn()
                                {
                                    KEY = int.Parse(rwnew[_parm.CELL].ToString()),
                                    TXT = rwnew[_parm.TXT].ToString(),
                                    DEL = _parm.D + rwnew[_parm.KD3].ToString()
                                };
                                // The POS format must stay identical to the direct branch's so
                                // both modes emit the same tags.
                                column.POS = $"1_INP_X1_F1_{hC}_{rwnew[_parm.FX4].ToString()}_{hF}_{rwnew[_parm.FX5].ToString()}_{hT}_{int.Parse(rwnew[_parm.CELL].ToString())}_{hFile}_{rwnew[_parm.SRC].ToString().Trim()}_";

                                column.Sort = rwnew[_parm.KD3].ToString() + _parm.SLS + rwnew[_parm.FX4].ToString() + _parm.SL + rwnew[_parm.FX5].ToString();
                                column.Format = rwnew[_parm.KD1].ToString();
                                column.Break = false;
                                column.Hold = false;
                                column.Summarize = false;
                                column.COL = int.Parse(rwnew[_parm.FX5].ToString());
                                column.ROW = int.Parse(rwnew[_parm.FX4].ToString());
                                column.Source = rwnew[_parm.SRC].ToString();
                                column.Part = rwnew[_parm.KD3].ToString();
                                columns.Add(column);
                                // The shared instance ends up in both lists, as above.
                                parent.Add(column);
                            }
                        }
                    }
                }

                // Only the first master definition sets the name and index here too.
                if (definition.KEY.StartsWith(processCode + _parm.BL) && TextName.Equals(string.Empty))
                {
                    if (processCode.StartsWith(_parm.GW))
                    {
                        TextIndex = processCode.Substring(2, 2);
                        TextName = TextIndex + _parm.SL + processCode.Substring(4);
                    }
                    if (processCode.StartsWith(_parm.GB))
                    {
                        TextIndex = processCode.Substring(2, 3);
                        TextName = TextIndex + _parm.SL + processCode.Substring(5);
                    }
                    TextName = TextName + _parm.SLS + definition.TXT;
                    TextIndex = TextIndex + definition.KD5;
                }
            }
            // Same section order, line counts and flags as the direct branch, so the preview text
            // is assembled the same way.
            UpdateCustomBuilderArray(ref slashes, ref dt, _parm.SRC, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(slashes, LengthHeader1, false, PageWidht, ref fullText, _parm.SRC, IndexProcess);

            UpdateCustomBuilderArray(ref horline1, ref dt, _parm.KD2, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(horline1, LengthHeader2, false, PageWidht, ref fullText, _parm.KD2, IndexProcess);

            UpdateCustomBuilderArray(ref horline2, ref dt, _parm.KD4, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(horline2, ExtraLine1, true, PageWidht, ref fullText, _parm.KD4, IndexProcess);

            UpdateCustomBuilderArray(ref horline3, ref dt, _parm.KD3, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(horline3, ExtraLine2, true, PageWidht, ref fullText, _parm.KD3, IndexProcess);

            UpdateCustomBuilderArray(ref headers1, ref dt, _parm.KD1, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(headers1, ExtraLine3, true, PageWidht, ref fullText, _parm.KD1, IndexProcess);
            UpdateCustomBuilderArray(ref headers2, ref dt, _parm.FX1, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(headers2, ExtraLine4, true, PageWidht, ref fullText, _parm.FX1, IndexProcess);
            UpdateCustomBuilderArray(ref headers3, ref dt, _parm.FX2, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(headers3, ExtraLine5, true, PageWidht, ref fullText, _parm.FX2, IndexProcess);
            UpdateCustomBuilderArray(ref foots1, ref dt, _parm.FX3, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(foots1, ExtraLine6, true, PageWidht, ref fullText, _parm.FX3, IndexProcess);
            UpdateCustomBuilderArray(ref foots2, ref dt, _parm.FX4, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(foots2, ExtraLine7, true, PageWidht, ref fullText, _parm.FX4, IndexProcess);
            UpdateCustomBuilderArray(ref extraLines, ref dt, _parm.KD7, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(extraLines, ExtraLine8, true, PageWidht, ref fullText, _parm.KD7, IndexProcess);
            UpdateCustomBuilderArray(ref itertext, ref dt, _parm.FX5, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(itertext, LengthFoot1 - StartFoot1, false, PageWidht, ref fullText, _parm.FX5, IndexProcess);
            UpdateCustomBuilderArray(ref footLines, ref dt, _parm.FX6, PageWidht, TextPackage, IndexProcess, hC, hF, hFile, parentCols);
            SendCustomPage(footLines, LengthFoot2 - StartFoot2, false, PageWidht, ref fullText, _parm.FX7, IndexProcess);


            // As above, the last non-empty section wins.
            if(horline2.Count > 0)jsonReport.Part = 1;
            if(horline3.Count > 0)jsonReport.Part = 2;
            if(headers1.Count > 0)jsonReport.Part = 3;
            if(headers2.Count > 0)jsonReport.Part = 4;
            if(headers3.Count > 0)jsonReport.Part = 5;
            if(foots1.Count > 0)jsonReport.Part = 6;
            if (foots2.Count > 0) jsonReport.Part = 7;
            if (extraLines.Count > 0) jsonReport.Part = 8;

            jsonReport.preview = fullText;
            jsonReport.data = parent;
            jsonReport.Data = columns;
            jsonReport.Id = processCode;
            jsonReport.Name = TextName;
            jsonReport.Index = TextIndex;
        }

        // Serializes the whole report, including the preview text and both column lists, into the
        // returned string.
        return JsonSerializer.Serialize(jsonReport);
    }

    /// <summary>
    /// Column names, separators and prefixes used by the method. CLAVE names the key column "KEY",
    /// and SL and SLS are both ".", so name parts and sort parts share one separator.
    /// </summary>
    private static class _parm
    {
        public const string DEF = "DEF", CELL = "CELL", CLAVE = "KEY", TXT = "TXT", FONT = "FONT", TERM = "TERM", SRC = "SRC", VISIBLE = "VISIBLE";
        public const string KD1 = "KD1", KD2 = "KD2", KD3 = "KD3", KD4 = "KD4", KD5 = "KD5", KD6 = "KD6", KD7 = "KD7";
        public const string FX1 = "FX1", FX2 = "FX2", FX3 = "FX3", FX4 = "FX4", FX5 = "FX5", FX6 = "FX6", FX7 = "FX7";
        /// <summary>
        /// NUMBER is compared with int columns rendered as text. BL is the suffix that marks the
        /// master definition, and GW and GB are the two process-code prefixes the name lookup
        /// recognizes.
        /// </summary>
        public const string NUMBER = "0", D = "D", SL = ".", SLS = ".", BL = "_MASTER", GW = "WB", GB = "MN", C = "C", F = "F", T = "T";
    }

    /// <summary>
    /// Holds the file tag written into each POS string.
    /// </summary>
    private static class _posFileTag
    {
        public const string ФАЙЛ = "FILE";
    }
}
