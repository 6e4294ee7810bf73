/*
 * Holds the constant texts and folder names for the test-report generator, plus the model classes
 * that its settings and report data bind to. AppStrings supplies UI labels, status messages, two
 * prompt format strings, and the folder and file names used under the project path. ReportData
 * mirrors a reports file as nested dictionaries. TestReportModel wraps a TestReportKey, which is
 * both a string dictionary and a set of typed properties. TemplateTable and TemplateRow describe a
 * table of labelled template rows.
 */
namespace zalvoTro.Report
{
    // The texts and folder names of the test-report generator and its template editor.
    public static class AppStrings
    {
        public const string GenerateReport = "Generate report";
        public const string GenerateSampleTemplate = "Generate sample template";
        public const string IsVisible = "Visible";
        public const string ReportTemplateSection = "Report templates";
        public const string ScenarioReportSection = "Reports per scenario";
        public const string JsonSchemaCheck = "Check the JSON schema";
        public const string BuildTestSuite = "Test report generator";
        public const string InitFilesLabel = "Report files";
        public const string CancelSuffix = " cancelled";
        public const string DoneSuffix = " saved";
        public const string AiModelKey = "ai_model";
        public const string TestExecutionIdLabel = "test_execution_id";
        /// <summary>
        /// These are composite format strings: this one needs two arguments and AiUserPrompt needs
        /// one, or string.Format throws a FormatException.
        /// </summary>
        public const string AiSystemPrompt = "You write test reports for the project at {0} (test run {1}).";
        public const string AiUserPrompt = "Write a sample report template for these reports:\n{0}";
        public const string NoReference = "none";
        public const string ReportInitStartMsg = "Report pre-processing started";
        public const string ReportInitFailMsg = "Report pre-processing failed";
        public const string ReportCreateStartMsg = "Report generation started";
        public const string ReportCreateFailMsg = "Report generation failed";
        // Folders of the project (ProviderContext.ProjectInfo.FilePath).
        public const string TemplateFolder = "T_보고서_템플릿";
        public const string ReportTemplateFolder = "시나리오별_보고서";
        public const string SubTemplateFolder = "T_보고서_대문";
        public const string DefaultReportItem = "기본보고서.md";
        public const string CodeMainPy = "main.py";
        public const string CodeMainMd = "main.md";

        /// <summary>
        /// Each constant's name is spelled exactly like its value, so nameof and the constant give
        /// the same text.
        /// </summary>
        public static class MainReportNames
        {
            public const string 폴더_가져오기 = "폴더_가져오기";
            public const string 시나리오별_보고서 = "시나리오별_보고서";
            public const string 보고서_작성 = "보고서_작성";
        }

        public static class UI
        {
            public const string TEST_RUNNING = "Running…";
        }

        public static class ReportSection
        {
            public const string REPORT_LIST = "Reports";
        }
    }
}

namespace zalvoTro.Report.Models
{
    // What the desktop's Reports.json holds: per test id, per report key, the report's rows (each a title and values).
    public class ReportData
    {
        /// <summary>
        /// Each collection starts out empty, so a file that omits a property still leaves an empty
        /// collection rather than null.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<IDictionary<string, string>>>> Reports { get; set; } = [];
        public List<string> ReferenceChecked { get; set; } = [];
        public ReportFolder DefaultFolder { get; set; } = new();
        public List<string> Template { get; set; } = [];
    }

    public class ReportFolder
    {
        public string? Content { get; set; }
    }

    public static class ReportRowExtensions
    {
        /// <summary>
        /// Title is null when the row has no "title" key; whether the lookup is case-sensitive
        /// depends on the comparer of the dictionary instance.
        /// </summary>
        extension(IDictionary<string, string> row)
        {
            public string? Title => row.TryGetValue("title", out var title) ? title : null;
        }
    }

    // The generator's own settings: its label and the values of its Key (report visibility flags, AI model, template table).
    public class TestReportModel
    {
        public string Label { get; set; } = AppStrings.BuildTestSuite;
        public string? Description { get; set; }
        public string Id { get; set; } = "report";
        public TestReportKey Key { get; set; } = new();

        /// <summary>
        /// Only the dictionary entries of Key are searched, so typed members such as ai_model or
        /// Templates are never found by this lookup.
        /// </summary>
        public string? GetValueString(string key) => Key.TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// Returns the same string boxed as object, or null for a missing key.
        /// </summary>
        public object? GetValue(string key) => GetValueString(key);
    }

    public class TestReportKey : Dictionary<string, string>
    {
        public TemplateTable? Templates { get; set; }
        public string? ai_model { get; set; }
        public bool ai_model_is_visible { get; set; }
        public List<string>? ai_model_providers { get; set; }
        public string? ai_model_provider { get; set; }
    }

    public class TemplateTable
    {
        public string? LabelDesc { get; set; }
        public List<string> Labels { get; set; } = [];
        public List<TemplateRow> Rows { get; set; } = [];
    }

    public class TemplateRow
    {
        public string? Desc { get; set; }
        /// <summary>
        /// Defaults to false, so a row is hidden unless the flag is set.
        /// </summary>
        public bool IsVisible { get; set; }
        public Dictionary<string, string> Values { get; set; } = [];
    }
}
