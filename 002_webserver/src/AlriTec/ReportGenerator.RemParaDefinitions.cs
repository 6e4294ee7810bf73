/*
 * Reads a program's report layout rows from the tRemPara table over `_socket` and turns them into
 * a `ReportDefinitions` object, reporting progress through `Callback` and `_message`. It makes up
 * to three range scans on one dataset. The first collects numbered definitions, page settings,
 * fonts and file notes. The second builds a fixed-width text package whose slices become some
 * descriptions. The optional third copies descriptions from a text package. `SetRange` stores a
 * report model in `_reportModel` and asks `GenerateReportAsync`, through `GiveKey`, for a JSON key
 * list.
 */
using System.Text;
using AlriTec;
using System.Text.Json;



namespace AlriTec
{
    public partial class ReportGenerator : IDisposable
    {
        /// <summary>
        /// Builds the definitions in three passes. Every scan fetches its first batch with
        /// bufferReadCounter 1 and later batches with the caller's readCounter. The text-package
        /// pass overwrites descriptions by list position, so it must run after all definitions
        /// exist.
        /// </summary>
        public async Task<ReportDefinitions> GenerateReportDefinitions(string programName, int readCounter, string textPackageId)
        {
            ReportDefinitions reportDefinitions = new ReportDefinitions();
            reportDefinitions.reportDefinition = new List<ReportDefinition>();
            reportDefinitions.reportFont = new List<ReportFont>();

            int definitionCounter = 0;
            if (Callback != null)
            {
                _message = "리포트 정의 파일을 읽기를 요청합니다.";
                Callback(ref _message);
            }

            // Each row of bufferTable is a dictionary keyed by the column names passed to
            // InitTableAsync; any row["..."] lookup below needs its name in that list.
            string tTableName = "tRemPara";
            GarpDataSet dataSet = new GarpDataSet();


            dataSet = await GarpTable.InitTableAsync(_socket, tTableName, new List<string>{"Lptag", "LpText1", "LpText2", "LpItalic", "LpOr", "LpPagesz", "LpSize",
                                                                                   "LpPitch", "LpFamily", "LpBold", "LpLF", "LpTitel1", "LpPagemode",
                                                                                   "LpKopf1", "LpFußab1", "LpKopf1abst", "LpKopf2", "LpKopffix", "LpTitel2",
                                                                                   "LpTitel2equ", "LpTitel1equ", "LpFuszab2", "LpKopf2equ", "LpKopf1equ", "LpFuszab1abst",
                                                                                   "LpFooter", "LpFußfix" });
            // Scans tags from programName plus "Ö" up to programName padded to 20 with 'Ö'; a
            // programName of 20 or more characters is not padded.
            dataSet.SetRange(programName + "Ö", programName.PadRight(20, 'Ö'));
            dataSet.bufferRead = true;
            dataSet.bufferReadCounter = 1;
            await dataSet.First();
            while (!dataSet.Eof)
            {

                foreach (Dictionary<string, string> row in dataSet.bufferTable)
                {
                    // Tags whose remainder after removing programName parses as a decimal count as
                    // numbered rows. Each one adds two definitions, with offsets 0 and 6, and the
                    // pre-increment numbers them 1 and 2 for the first such row, 3 and 4 for the
                    // next.
                    if (decimal.TryParse(row["Lptag"].Replace(programName, ""), out _))
                    {
                        ReportGenerator.UpdateReportDefinitions(programName, reportDefinitions, ++definitionCounter, row, 0);
                        ReportGenerator.UpdateReportDefinitions(programName, reportDefinitions, ++definitionCounter, row, 6);
                    }
                    if (row["Lptag"].Replace(programName, "").Trim().Equals("LpSeitenformat"))
                    {
                        // short.Parse throws on an empty or non-numeric field, so every numeric
                        // column read in these named rows must be filled. LpText2 must hold at
                        // least 4 characters for the Substring below.
                        reportDefinitions.PageWidht = short.Parse(row["LpKopf2"]);
                        reportDefinitions.PageFormat = row["LpText2"].Substring(0, 4).Trim(); //"A4  "
                        reportDefinitions.HeaderEqual = row["LpOr"].Equals("J") ? true : false;
                        reportDefinitions.FootEqual = row["LpPagesz"].Equals("J") ? true : false;
                        // FootFixed is true only when LpPagemode holds exactly "LpSchrift";
                        // HeaderEqual and FootEqual need exactly "J".
                        reportDefinitions.FootFixed = row["LpPagemode"].Equals("LpSchrift") ? true : false;
                        if (Callback != null)
                        {
                            _message = "→" + System.Text.Json.JsonSerializer.Serialize(row["LpPitch"]);
                            Callback(ref _message);
                        }
                    }
                    if (row["Lptag"].Replace(programName, "").Trim().Equals("LpZusatz01"))
                    {
                        reportDefinitions.ExtraLine1 = short.Parse(row["LpKopf2"]);
                        reportDefinitions.ExtraLine2 = short.Parse(row["LpTitel2equ"]);
                        reportDefinitions.ExtraLine3 = short.Parse(row["LpKopf2equ"]);
                        reportDefinitions.ExtraLine4 = short.Parse(row["LpFooter"]);
                    }
                    if (row["Lptag"].Replace(programName, "").Trim().Equals("LpZusatz02"))
                    {
                        reportDefinitions.ExtraLine5 = short.Parse(row["LpKopf2"]);
                        reportDefinitions.ExtraLine6 = short.Parse(row["LpTitel2equ"]);
                        reportDefinitions.ExtraLine7 = short.Parse(row["LpKopf2equ"]);
                        reportDefinitions.ExtraLine8 = short.Parse(row["LpFooter"]);
                    }
                    if (row["Lptag"].Replace(programName, "").Trim().Equals("LpAbstand"))
                    {
                        reportDefinitions.StartHeader1 = short.Parse(row["LpKopf1abst"]);
                        reportDefinitions.StartHeader2 = short.Parse(row["LpTitel2"]);
                        reportDefinitions.StartFoot1 = short.Parse(row["LpFuszab2"]);
                        reportDefinitions.StartFoot2 = short.Parse(row["LpFuszab1abst"]);
                        reportDefinitions.LengthHeader1 = short.Parse(row["LpKopf2"]);
                        reportDefinitions.LengthHeader2 = short.Parse(row["LpTitel2equ"]);
                        reportDefinitions.LengthFoot1 = short.Parse(row["LpKopf2equ"]);
                        reportDefinitions.LengthFoot2 = short.Parse(row["LpFooter"]);
                    }
                    // Substring(1) drops the first character of the untrimmed remainder. A
                    // remainder " LpSchrift01" gives GarpName "LpSchrift01". Because of the else,
                    // a font row is never also treated as a file row.
                    if (row["Lptag"].Replace(programName, "").Trim().StartsWith("LpSchrift"))
                    {
                        ReportFont fontDefinition = new ReportFont
                        {
                            GarpName = row["Lptag"].Replace(programName, "").Substring(1).Trim(),
                            FontName = row["LpText1"],
                            Size = int.Parse(row["LpKopf2equ"].Trim()),
                            Bold = row["LpKopf1abst"].Trim().Equals("J") ? true : false,
                            Italic = row["LpItalic"].Equals("J") ? true : false
                        };
                        reportDefinitions.reportFont.Add(fontDefinition);
                    }
                    // files in use 
                    else if (row["Lptag"].Replace(programName, "").Trim().StartsWith("LpDatei"))
                    {
                        // Null or empty texts become empty strings, and the two parts are joined
                        // with no separator.
                        string text = string.IsNullOrEmpty(row["LpText1"]) ? string.Empty : row["LpText1"];
                        string dat = string.IsNullOrEmpty(row["LpText2"]) ? string.Empty : row["LpText2"];
                        reportDefinitions.Note.Add(text + dat);
                    }
                }

                // bufferRead is set again before each Next so the following batch is also read
                // into bufferTable, now with the caller's batch counter.
                dataSet.bufferRead = true;
                dataSet.bufferReadCounter = readCounter;
                await dataSet.Next();
            }

            if (Callback != null)
            {
                _message = "리포트 정의 파일을 읽기를 완료합니다.";
                Callback(ref _message);
            }

            // constructing the pakage to be added to the definitions of the report   

            List<string> calendarConformTableFilter = new List<string>
            {
            "kalender-abweichung",
            "kalender-ausnahmen",
            "kalender-feiertage",
            "kalender-gruppe",
            "kalender-vfp",
            "kalender-wahltage",
            "kalender-wochentag",
            "mit-dialoge",
            "쟋",
            "LpSeitenformat",
            "LpZusatz01",
            "LpZusatz02",
            "LpAbstand",
            "mit-felder",
            "LpSchrift",
            "mit-indexe",
            "mit-info-felder",
            "J",
            "mit-report",
            "mit-tabellen",
            "kalender-zeitfenster",
            "kennzahl-header",
            "kennzahl-kopf",
            "kopfdaten",
            "kurztabellen",
            "feierstagsplan",
            "kupp-stanzgitter",
            "mit-message",
            "쟤잶",
            "mit-script-order",
            "mit-script",
            "LpDatei",
            "not",
            "tabellen",
            "textbausteine",
            "version",
            "voreinstellung-feiertage",
            "wochentagsplan",
            "tabellen-imprt",
            "reserve-01",
            "reserve-02",
            "reserve-03",
            "reserve-04",
            "reserve-05",
            "reserve-06",
            "reserve-07",
            "reserve-08",
            "reserve-09"
            };

            // Each filter entry owns one 70-character slot, placed by its list index. The 48
            // entries give a 3360-character buffer of spaces, so unmatched slots stay blank.
            const int EntryLength = 70; // length of each entry
            int totalLength = calendarConformTableFilter.Count * EntryLength; // total length of the entire thing
            StringBuilder textPackage = new StringBuilder(new string(' ', totalLength));


            // The range reuses the same dataset and covers tags from programName plus
            // "tcTableName" up to that prefix followed by 32 'Ö'.
            dataSet.SetRange(programName + "tcTableName", programName + "tcTableNameÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖÖ");
            dataSet.bufferRead = true;
            dataSet.bufferReadCounter = 1;
            await dataSet.First();
            while (!dataSet.Eof)
            {
                foreach (Dictionary<string, string> row in dataSet.bufferTable)
                {
                    Console.WriteLine($"fields found: Field0={row["Lptag"]}, Field1={row["LpText1"]}, Field2={row["LpText2"]}");


                    // Find index in your list
                    string key = row["Lptag"].Replace(programName + "tcTableNameÖ", "").Trim();
                    // IndexOf returns -1 for keys not in the filter, and those rows are skipped. A
                    // tag "ABCtcTableNameÖversion" with programName "ABC" gives key "version",
                    // index 35, slot start 2450.
                    int index = calendarConformTableFilter.IndexOf(key);

                    Console.WriteLine($"KEY={key}, INDEX={index}, SET={readCounter}");

                    // If found, update the StringBuilder chunk
                    if (index >= 0)
                    {
                        // `??` only replaces null; an empty text still pads to 35 spaces.
                        string desc1 = row["LpText1"] ?? string.Empty;
                        string desc2 = row["LpText2"] ?? string.Empty;

                        // A later row with the same key replaces the slot written by an earlier
                        // one.
                        int startPos = index * EntryLength;

                        // Insert new chunk without overwriting others
                        textPackage.Remove(startPos, EntryLength);
                        // The slot keeps 70 characters only while each text fits in 35, because
                        // PadRight pads but does not cut. A longer text lengthens the buffer and
                        // moves every later slot to the right.
                        textPackage.Insert(startPos, desc1.PadRight(35) + desc2.PadRight(35));
                    }
                }
                dataSet.bufferRead = true;
                dataSet.bufferReadCounter = readCounter;
                await dataSet.Next();
            }
            reportDefinitions.TextPackage = textPackage.ToString();
            System.Console.WriteLine("reportDefinitions.TextPackage = " + reportDefinitions.TextPackage);


            foreach (ReportDefinition tmpDefinition in reportDefinitions.reportDefinition)
            {
                // FX1 is a 1-based start and FX2 a length into the package. Padding to FX1+FX2
                // keeps Substring inside the string. FX1 "71" and FX2 "35" pad to 106 and take
                // characters 70 to 104, the first half of the second slot.
                if (tmpDefinition.Source.StartsWith("쟤잶"))
                {
                    // as this is the need to retrive a filed with the name which is constructed within the program 
                    tmpDefinition.Description = reportDefinitions.TextPackage.PadRight(int.Parse(tmpDefinition.FX1) + int.Parse(tmpDefinition.FX2)).Substring(int.Parse(tmpDefinition.FX1) - 1, int.Parse(tmpDefinition.FX2));
                }
            }

            if (Callback != null)
            {
                _message = "→ [Texto Rem para archivos de calendario] adicionado";
                Callback(ref _message);
            }
            // This fixed entry is appended after all definitions read from the table, so the
            // text-package pass below can reach it only if enough rows follow.
            reportDefinitions.reportDefinition.Add(new ReportDefinition
            {
                CELL = 900,
                KEY = "쟋",
                Description = "Rem-Tabelle-90-Calendar-conform",
                KD3 = "tRemTable",
                FX4 = "쟅",
                FX5 = "쟅",
                VISIBLE = true
            });



            for (int i = 1; i <= 50; i++)
            {
                reportDefinitions.reportDefinition.Add(new ReportDefinition
                {
                    CELL = int.Parse($"{"쟋"}{i.ToString().PadLeft(2, '0')}"),
                    KEY = $"{"쟋"}{i.ToString().PadLeft(2, '0')}",
                    Description = $"Rem-Tabelle-90-conform {900 + i}",
                    KD3 = "tRemTable",
                    FX4 = "쟅",
                    FX5 = "쟅",
                    VISIBLE = true
                });
            }
            if (Callback != null)
            {
                _message = "→ [" + textPackageId + "]에 대한 기타 텍스트가 추가되었습니다";
                Callback(ref _message);
            }



            // process all non-garpp text packages, which are related to the report but are not part of the report definition
            if (!string.IsNullOrEmpty(textPackageId))
            {

                // The pre-increment in the loop makes the first row write index 0.
                definitionCounter = -1; // setting -1 for the start counting at 0

                // Lowercases the first character and skips the second. "ABCD" gives "aCD". A
                // programName of one character makes Substring(2) throw.
                string textKeyPrefix = programName.Substring(0, 1).ToLower() + programName.Substring(2);
                // Scans keys from prefix plus "Ö" plus the package id up to prefix plus "999" plus
                // the id.
                dataSet.SetRange(textKeyPrefix + "Ö" + textPackageId, textKeyPrefix + "".PadRight(3, '9') + textPackageId);
                dataSet.bufferRead = true;
                dataSet.bufferReadCounter = 1;
                await dataSet.First();
                while (!dataSet.Eof)
                {
                    // Each row fills two neighbouring definitions by list position: LpText1 goes
                    // to an even index and LpText2 to the next odd one. The third row writes
                    // indices 4 and 5. A missing text clears the description, and rows beyond the
                    // list end are ignored.
                    foreach (Dictionary<string, string> row in dataSet.bufferTable)
                    {
                        string value = "";
                        definitionCounter++;
                        if (!string.IsNullOrEmpty(row["LpText1"]))
                        {
                            value = row["LpText1"];
                        }

                        if (definitionCounter < reportDefinitions.reportDefinition.Count)
                        {
                            reportDefinitions.reportDefinition[definitionCounter].Description = value;
                        }
                        definitionCounter++;

                        value = "";
                        if (!string.IsNullOrEmpty(row["LpText2"]))
                        {
                            value = row["LpText2"];
                        }
                        if (definitionCounter < reportDefinitions.reportDefinition.Count)
                        {
                            reportDefinitions.reportDefinition[definitionCounter].Description = value;
                        }
                    }
                    dataSet.bufferRead = true;
                    dataSet.bufferReadCounter = readCounter;
                    await dataSet.Next();
                }
            }
            return reportDefinitions;
        }



        /// <summary>
        /// A null reportJson keeps the model already stored in `_reportModel`. The JSON string
        /// returned by GiveKey must be an array of key/value pairs, or deserialization fails.
        /// </summary>
        public async Task<List<KeyValuePair<string, string>>> SetRange(string reportJson = null, string key = "Ö")
        {
            if (reportJson != null)
            {
                _reportModel = System.Text.Json.JsonSerializer.Deserialize<ReportModel>(reportJson);
            }

            string keys = await GiveKey("J", 0, -1, key, "");
            return System.Text.Json.JsonSerializer.Deserialize<List<KeyValuePair<string, string>>>(keys);
        }

        /// <summary>
        /// Forwards to GenerateReportAsync with the arguments reordered: mode goes first and
        /// outputType last.
        /// </summary>
        private async Task<string> GiveKey(string outputType, int outputIndex, int bufferSize, string selection, string mode) => await GenerateReportAsync(mode, outputIndex, bufferSize, selection, outputType);
    }
}
