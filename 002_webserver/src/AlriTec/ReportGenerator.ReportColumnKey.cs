/*
 * Gives the nested ReportColumn an Id from KEY's text, DISPLAY defaulting true and empty MATCH.
 */
namespace AlriTec
{
    public partial class ReportGenerator
    {
        public partial class ReportColumn
        {
            public string Id => KEY.ToString();
            public bool DISPLAY { get; set; } = true;
            public string MATCH { get; set; } = "";
        }
    }
}
