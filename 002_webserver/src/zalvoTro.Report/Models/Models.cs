/*
 * Holds the serialisable shapes of the report module: generators with their mapped files, per-cell
 * mapping rows with format and sum, hold and new-line flags, locked and per-user dialog answers,
 * saved column views with filters, and favourites. Locked and per-user dialog answers are keyed
 * first by report. MappingRow pairs its stored Cell, Text and Title with JsonIgnore aliases, so
 * System.Text.Json writes each value once, under its stored name. ReportInfo and MappingFileEntry
 * compute Name, Id and Path from other properties on every read rather than storing them.
 */
using System;
using System.Collections.Generic;

namespace zalvoTro.Report.Models
{
    public class GroupingOption
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsGrouped { get; set; } = false;
    }

    public class GlobalLockedDialogAnswers
    {
        // Reportul -> Intrebare -> Raspuns
        public Dictionary<string, Dictionary<string, LockedDialogAnswer>> Reports { get; set; } = new();
    }

    public class LockedDialogAnswer
    {
        public string Question { get; set; } = string.Empty;
        public string Answer { get; set; } = string.Empty;
        /// <summary>
        /// A new answer counts as locked unless IsLocked is set to false.
        /// </summary>
        public bool IsLocked { get; set; } = true;
        /// <summary>
        /// Defaults to local time when the object is built; a LockedDate present in deserialised
        /// JSON overwrites it.
        /// </summary>
        public DateTime LockedDate { get; set; } = DateTime.Now;
        public string LockedBy { get; set; } = string.Empty;
    }

    /// <summary>
    /// Keyed by a string; each ReportInfo's Name and Id are derived from its Generator and Files.
    /// </summary>
    public class ReportWrapper { public Dictionary<string, ReportInfo> Reports { get; set; } = new(); }
    public class ReportInfo
    {
        public string Generator { get; set; } = a.ho.잿();
        public List<MappingFileEntry> Files { get; set; } = new();
        /// <summary>
        /// Name and the Id below are recomputed on each read. With no Files, Id is an empty string;
        /// two files give two entries joined by a single comma.
        /// </summary>
        public string Name => Generator;
        // the mapped reports of the generator as ReportGenerator.GetNodesAsync takes them: "<report id>_<file>_<title>", comma separated
        public string Id => string.Join(",", Files.Select(f => Generator + a.ho.쟊쟠() + f.Id + "_" + f.FileName + "_" + f.Title));
    }

    public class MappingFileEntry
    {
        public string Id { get; set; } = a.ho.잿();
        public string FileName { get; set; } = a.ho.잿();
        public string Title { get; set; } = a.ho.잿();
        public string CreatedBy { get; set; }
        public DateTime Created { get; set; } = DateTime.Now;
        public List<string>? Note { get; set; }
        /// <summary>
        /// Path is only another name for FileName, so setting FileName changes both.
        /// </summary>
        public string Path => FileName;
    }

    public class MappingConfig
    {
        public List<MappingRow> Mapping { get; set; } = new();
        public Dictionary<string, LockedDialogAnswer> LockedDialogAnswers { get; set; } = new();
        /// <summary>
        /// A set, so adding the same question twice keeps one entry; lookups are case-sensitive
        /// under the default string comparer.
        /// </summary>
        public HashSet<string> DateFormatQuestions { get; set; } = new();
        public List<string>? Note { get; set; }
    }

    public class MappingRow
    {
        public string Cell { get; set; }
        /// <summary>
        /// Row and Column are stored apart from Cell, and nothing in this class keeps them
        /// consistent with it.
        /// </summary>
        public int Row { get; set; }
        public int Column { get; set; }
        public string Part { get; set; }
        public string Source { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public string Format { get; set; } = a.ho.잮();
        public bool NewLine { get; set; } = false;
        public bool Hold { get; set; } = false;
        public bool Sum { get; set; } = false;
        // a row read from an Excel definition workbook (HandleSubmitAsync): its cell, description and text are the row's shown Cell, Text and Title
        [System.Text.Json.Serialization.JsonIgnore] public string CELL { get => Cell; set => Cell = value; }
        /// <summary>
        /// Setting Description overwrites Text, and setting TXT overwrites Title, because each
        /// alias reads and writes the same property.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore] public string Description { get => Text; set => Text = value; }
        [System.Text.Json.Serialization.JsonIgnore] public string TXT { get => Title; set => Title = value; }
        public bool IsFunction { get; set; }
        public string RangeMax { get; set; }
        public string FX4 { get; set; }
        public string FX5 { get; set; }
        // a row taken from a workbook's definition: its file, sheet and cell reference, and whether validation flagged it
        public string FileName { get; set; }
        public string SourceSheet { get; set; }
        public string Reference { get; set; }
        public bool error { get; set; }
    }

    public class FormatOption
    {
        public string Key { get; set; } = a.ho.잿();
        public string Value { get; set; } = a.ho.잿();
        public string Description { get; set; }
    }

    /// <summary>
    /// Carries the cell, format, text and flag fields of MappingRow, without its row position or
    /// source details.
    /// </summary>
    public class CellMapInfo
    {
        public string Cell { get; set; } = a.ho.잿();
        public string Format { get; set; } = a.ho.잿();
        public string Text { get; set; } = a.ho.잿();
        public bool NewLine { get; set; } = false;
        public bool Hold { get; set; } = false;
        public bool Sum { get; set; } = false;
    }

    public class FavoriteEntry
    {
        /// <summary>
        /// Same shape as ReportInfo, but without its computed Name and Id.
        /// </summary>
        public string Generator { get; set; } = a.ho.잿();
        public List<MappingFileEntry> Files { get; set; } = new();
    }

    public class ReportView
    {
        public string Name { get; set; }
        public List<string> SelectedColumns { get; set; } = [];
        public List<ColumnFilter> ActiveFilters { get; set; } = [];
        public List<string> GroupByColumns { get; set; } = [];
        public Dictionary<string, int> ColumnLogicalOperators { get; set; } = [];
        public string? SortColumn { get; set; }
        /// <summary>
        /// Ascending unless set to false; SortColumn may be null.
        /// </summary>
        public bool SortAscending { get; set; } = true;
        /// <summary>
        /// Unlike LockedDate, these dates have no initialiser and stay at DateTime.MinValue until
        /// set.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
    }

    public class ColumnFilter
    {
        public string ColumnId { get; set; }
        public int Operator { get; set; } = 0;
        public string Value { get; set; }
    }

    public partial class UserReportViews
    {
        public Dictionary<string, Dictionary<string, ReportView>> Reports { get; set; } = [];
    }

    public class UserDialogAnswers
    {
        // Reportul -> lista cu raspunsuri
        public Dictionary<string, List<DialogAnswer>> Reports { get; set; } = [];
    }

    public class DialogAnswer
    {
        public string Question { get; set; } = string.Empty;
        public string Answer { get; set; } = string.Empty;
        /// <summary>
        /// Optional bounds kept beside Answer; both are null unless set.
        /// </summary>
        public string? RangeFrom { get; set; }
        public string? RangeTo { get; set; }
    }

    public class UserFavorites
    {
        public string UserId { get; set; } = string.Empty;
        /// <summary>
        /// Starts as an empty list rather than null, so callers can add without a null check.
        /// </summary>
        public List<FavoriteReport> Reports { get; set; } = [];
    }

    public class FavoriteReport
    {
        /// <summary>
        /// Stores a single report flatly, unlike FavoriteEntry, which holds a generator with a list
        /// of files.
        /// </summary>
        public string Generator { get; set; } = string.Empty;
        public string Id { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
    }
}
