// The PCD plug-in's AppHelper and LocalLanguageService do the same job as the Report plug-in's:
// they are those classes under the names that the PCD code registers and injects.
namespace zalvoTro.PCD.Resources.Helper
{
    public class AppHelper : zalvoTro.Report.Resources.Helper.AppHelper
    {
    }
}

namespace zalvoTro.PCD.Resources.Language
{
    public class LocalLanguageService : zalvoTro.Report.Resources.Language.LocalLanguageService
    {
        /// <summary>
        /// Takes the PCD AppHelper, which the Report base constructor accepts because the PCD class
        /// derives from the Report one.
        /// </summary>
        public LocalLanguageService(Helper.AppHelper appHelper) : base(appHelper)
        {
        }
    }
}
