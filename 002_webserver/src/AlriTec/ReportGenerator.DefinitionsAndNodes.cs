/*
 * Defines the data shapes for report generation: page layout settings for a report, definition
 * rows for each cell, raw format entries, tree nodes and groups for the configuration page, JSON
 * payloads, and the result of reading an Excel template. The single method, DecodeExcelFile, opens
 * a workbook from a stream with ClosedXML and walks each worksheet's used cells. It fills an
 * ExtractedData whose Reports and Definitions lists grow in step, one entry per sheet, so index i
 * in both refers to the same sheet. An optional callback is awaited after each sheet is finished.
 */
using System;
using System.Collections.Generic;

namespace AlriTec
{
    public partial class ReportGenerator : IDisposable
    {
        public partial class ReportDefinitions
        {
            public int LengthFoot2 { get; set; }
            public int ExtraLine1 { get; set; }
            public int ExtraLine2 { get; set; }
            public int ExtraLine3 { get; set; }
            public int ExtraLine4 { get; set; }
            public int ExtraLine5 { get; set; }
            public int ExtraLine6 { get; set; }
            public int ExtraLine7 { get; set; }
            public int ExtraLine8 { get; set; }
            public string TextPackage { get; set; }
            public bool HeaderEqual { get; set; }
            public bool FootEqual { get; set; }
            public bool FootFixed { get; set; }
            public string PageOrientation { get; set; }
            public string PageBackgrundImage1 { get; set; }
            public string PageBackgrundImage2 { get; set; }
            public int PageMarginTop { get; set; }
            public int PageMarginLeft { get; set; }
            public int PageScaleHorisontel { get; set; }
            public int PageScaleVertical { get; set; }
            /// <summary>
            /// Starts as an empty list, so callers can add notes without a null check.
            /// </summary>
            public List<string> Note { get; set; } = new List<string>();
            // the definition rows under the name the report configuration page's markup uses
            [System.Text.Json.Serialization.JsonIgnore] public List<ReportDefinition> Rows => reportDefinition;
        }

        public class ReportDefinition
        {
            public string KEY { get; set; }
            public string TXT { get; set; }
            public string KD1 { get; set; }
            public string KD2 { get; set; }
            public string KD3 { get; set; }
            public string KD4 { get; set; }
            public string KD5 { get; set; }
            public string KD6 { get; set; }
            public string FX1 { get; set; }
            public string FX2 { get; set; }
            public string FX3 { get; set; }
            public string FX4 { get; set; }
            public string FX5 { get; set; }
            public string FX6 { get; set; }
            public string Font { get; set; }
            public string Source { get; set; }
            public string Terms { get; set; }
            public string Description { get; set; }
            public string Title { get; set; }
            public int CELL { get; set; }
            public bool VISIBLE { get; set; }
            public bool MAPPED { get; set; }
            // a definition read from a workbook: its file, sheet and cell reference (the ERP's definitions have none)
            public string FileName { get; set; }
            public string KD15 { get; set; }
            public string REF { get; set; }
            /// <summary>
            /// Each read builds a new instance, so a caller that changes the result never affects
            /// another caller's default.
            /// </summary>
            public static ReportDefinition Default => new ReportDefinition();
        }
        public class ReportRawFormat
        {
            public short Id { get; set; }
            public short Cell { get; set; }
            public string Part { get; set; } = "";
            public short Row { get; set; }
            public short Column { get; set; }
            public short Length { get; set; }
            public string Source { get; set; } = "";
            public string Name { get; set; } = "";
            public string Value { get; set; } = "";
        }
        public class ReportNode
        {
            public string NodeId { get; set; }
            public string Id { get; set; }
            public string ReportId { get; set; }
            public string ParentId { get; set; }
            public string Name { get; set; }
            public string FileName { get; set; }
            public string Date { get; set; }
            public string Sign { get; set; }
            /// <summary>
            /// Starts empty, so a node can take children before anything is loaded into it.
            /// </summary>
            public List<ReportNode> Children { get; set; } = new();
            public bool IsLeaf { get; set; }
            public bool IsExpanded { get; set; }
            public bool ChildrenLoaded { get; set; }
            public List<string> Note { get; set; } = new List<string>();
            // what the config page's tree asks of a node: a report (leaf), its order and placeholders
            public bool IsReport => IsLeaf;
            /// <summary>
            /// A node with a null or empty NodeId counts as a placeholder.
            /// </summary>
            public bool IsPlaceholder => string.IsNullOrEmpty(NodeId);
            /// <summary>
            /// Both of these always return null for every node.
            /// </summary>
            public int? ChildId => null;
            public int? ASP_ID => null;
            public int Order { get; set; }
            public int Level { get; set; }
            /// <summary>
            /// Leaves get an empty type; every other node gets the folder constant.
            /// </summary>
            public string Type => IsLeaf ? string.Empty : TYPE_CONFIG_FOLDER;
            /// <summary>
            /// Returns the same value as ParentId.
            /// </summary>
            public string Generator => ParentId;
            /// <summary>
            /// These static values are computed once, when the type is first used, and then shared
            /// by all nodes.
            /// </summary>
            public static readonly string DataSetId = a.ho.쟓쟎(), GroupId = a.ho.쟓쟯(), TYPE_CONFIG_FOLDER = a.ho.쟄쟉();
        }
        public class ReportGroup
        {
            /// <summary>
            /// Like the node constants, these are evaluated once and shared by every group.
            /// </summary>
            public static readonly string DataSetGroupType = a.ho.쟓쟤(), AllGroupType = a.ho.쟓쟑();
            public string NodeId { get; set; }
            public string Id { get; set; }
            public string ParentId { get; set; }
            public string Name { get; set; }
            public List<string> Children { get; set; } = new();
        }
        public class JsonReportData
        {
            public List<ReportDialog> Dialog { get; set; }
            public List<ReportColumn> Data { get; set; }
            public string preview { get; set; }
            public string Id { get; set; }
            public string Name { get; set; }
            public string Index { get; set; }
            public int Part { get; set; }
            public List<Object> data = new List<Object>();
            public List<Object> dialog = new List<Object>();
        }
        public class ExtractedData
        {
            /// <summary>
            /// Holds one inner list per worksheet, at the same index as that sheet's entry in
            /// Reports.
            /// </summary>
            public List<List<ExtractedDefinition>> Definitions { get; set; } = new();
            public List<ExtractedReport> Reports { get; set; } = new();
        }
        public class ExtractedDefinition
        {
            public string CELL { get; set; }
            public string FirstCell { get; set; }
            public string RangeMax { get; set; }
            public string TXT { get; set; }
            public string Description { get; set; }
            public string Ref1 { get; set; }
            public string FX4 { get; set; }
            public string FX5 { get; set; }
        }
        public class ExtractedReport
        {
            public string ModuleName { get; set; }
            /// <summary>
            /// Holds each used cell's address and its formatted display text, one entry per cell.
            /// </summary>
            public List<ExtractedCell> RawsQuery { get; set; } = new();
        }
        public class ExtractedCell
        {
            public string Cell { get; set; }
            public object CellValue { get; set; }
        }

        /// <summary>Reads an Excel template: per sheet its used cells (address, value) and one definition per cell (text or "=" formula, merged range, comment, row FX4, column FX5).</summary>
        public static async Task<ExtractedData> DecodeExcelFile(string fileName, System.IO.Stream stream, Func<string, int, int, int, Task> progress)
        {
            var data = new ExtractedData();
            // Because of the using declaration, the workbook is disposed when the method returns
            // or throws.
            using var workbook = new ClosedXML.Excel.XLWorkbook(stream);
            // The sheets are copied into a list so that the loop index and the total count can
            // both go to the progress callback.
            var sheets = workbook.Worksheets.ToList();
            for (int i = 0; i < sheets.Count; i++)
            {
                var report = new ExtractedReport { ModuleName = sheets[i].Name };
                var definitions = new List<ExtractedDefinition>();
                foreach (var cell in sheets[i].CellsUsed())
                {
                    string address = cell.Address.ToString();
                    // This is null for cells that are not merged, so FirstCell falls back to the
                    // cell's own address and RangeMax stays null. Every used cell inside a merged
                    // range, such as B2:D3, gets its own definition, with FirstCell "B2" and
                    // RangeMax "D3".
                    var merged = cell.IsMerged() ? cell.MergedRange() : null;
                    // This stores the formatted display string. For a formula cell that is the
                    // shown result, while the definition's TXT keeps the formula itself.
                    report.RawsQuery.Add(new ExtractedCell { Cell = address, CellValue = cell.GetFormattedString() });
                    // A formula cell whose FormulaA1 is "SUM(A1:A3)" gives TXT "=SUM(A1:A3)". Cell
                    // C5 gives FX4 "5" (its row) and FX5 "3" (its column), both stored as strings.
                    definitions.Add(new ExtractedDefinition
                    {
                        CELL = address,
                        FirstCell = merged?.FirstCell().Address.ToString() ?? address,
                        RangeMax = merged?.LastCell().Address.ToString(),
                        TXT = cell.HasFormula ? "=" + cell.FormulaA1 : cell.GetFormattedString(),
                        Description = cell.HasComment ? cell.GetComment().Text : null,
                        FX4 = cell.Address.RowNumber.ToString(),
                        FX5 = cell.Address.ColumnNumber.ToString()
                    });
                }
                // Both lists get their entry in the same pass, even when a sheet has no used cells
                // and its lists are empty, so the indexes stay aligned.
                data.Reports.Add(report);
                data.Definitions.Add(definitions);
                if (progress != null) await progress(fileName + ": " + sheets[i].Name, i + 1, i + 1, sheets.Count);
            }
            // A workbook with no worksheets returns empty Reports and Definitions lists.
            return data;
        }
    }
}
