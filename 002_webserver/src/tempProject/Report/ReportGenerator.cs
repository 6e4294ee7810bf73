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
            reportDefinitions.reportDefinition = new List<ReportDefinition>();
            reportDefinitions.reportFont = new List<ReportFont>();
            ReportDefinition reportDefinition = new ReportDefinition();

            GarpDataSet reportDefinitionDS = new GarpDataSet();
            reportDefinitionDS = await GarpTable.InitTableAsync(garpCommand, adgGAR.ReportDefinition(), new List<string>{
                    adgGAR.RPTQUEUENO(),
                    adgGAR.DFLT(),
                    adgGAR.ORT(),
                    adgGAR.KEY1(),
                    adgGAR.KEY1NO(),
                    adgGAR.KEY2(),
                    adgGAR.KEY2NO(),
                    adgGAR.KEY3(),
                    adgGAR.KEY3NO(),
                    adgGAR.KEY4(),
                    adgGAR.KEY4NO(),
                    adgGAR.KEY5(),
                    adgGAR.KEY5NO(),
                    adgGAR.PERMSSN(),
                    adgGAR.CLRWHT(),
                    adgGAR.CLRGRY(),
                    adgGAR.RPTNAME(),
                    adgGAR.RRPTCODE(),
                    adgGAR.RPRTDESC(),
                    adgGAR.RPTTYPE(),
                    adgGAR.RPTATTR(),
                    adgGAR.RPTENGN(),
                    adgGAR.RPTDWFL(),
                    adgGAR.RRPTLNGTH(),
                    adgGAR.EMAILATTACH(),
                    adgGAR.DELETE(),
                    adgGAR.RPTTEXT()
                }).ConfigureAwait(false);

            try
            {
                if (await reportDefinitionDS.Find(reportqueuechanged + adgGAR.RPTDEF()).ConfigureAwait(true))
                {
                    reportDefinitions.PageFormat = reportDefinitionDS.GetFieldByName(adgGAR.ORT()).Value().Substring(0, 4).Trim();
                    if(GDSjsonCallback != null)
                    {
                        GDSjson = "GDS:" + JsonSerializer.Serialize(reportDefinitionDS.GetFieldByName(adgGAR.KEY3()).Value().Trim());
                        GDSjsonCallback(ref GDSjson);
                    }
                }
            }
            catch(Exception)
            {
            }

            return reportDefinitions;
        }
    }
}
