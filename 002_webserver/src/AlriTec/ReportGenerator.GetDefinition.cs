/*
 * Builds the layout and text settings of one report from the EX_REPOR table by moving a single
 * GarpDataSet through three key ranges in turn. The first pass adds a pair of ReportDefinition
 * entries for each row whose DESCR is numeric, and reads page, extra-line, page-start, font and
 * note settings from keyword rows. The second pass packs FONTPRN and SIZEF text into fixed
 * 70-character slots, one per keyword in listCell. It then copies slices of that text into entries
 * whose Source starts with "ö" and appends 51 fixed entries. If an enterprise code is given, a
 * third pass overwrites Descriptions by list position, and Callback gets a progress message by ref
 * between stages.
 */
using AlriTec;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace AlriTec
{
	public partial class ReportGenerator : IDisposable
	{
		/// <summary>
		/// Any parse failure (short.Parse, int.Parse or Substring on short fields) throws out of
		/// the method and returns no partial result. When codeEnterprise is set, codReport needs at
		/// least two characters.
		/// </summary>
		public async Task<ReportDefinitions> GetDefinitionAsync(string codReport, string codeEnterprise)
		{
			ReportDefinitions reportDefinitions = new ReportDefinitions();
			reportDefinitions.reportDefinition = new List<ReportDefinition>();
			reportDefinitions.reportFont = new List<ReportFont>();



			int count = 0;
			short Visible = 0;

			// Callback takes the shared _message field by ref, so each stage sets the text again
			// before the call.
			if (Callback != null)
			{
				_message = "Report definition: step 1";
				Callback(ref _message);
			}

			GarpDataSet garpDataSet = new GarpDataSet();
			garpDataSet = await GarpTable.InitTableAsync(this._socket, "EX_REPOR", new List<string>() { "DESCR", "FONTPRN", "SIZEF", "TIPO", "TitleEqu", "FX5", "IDREP", "CODEMP", "SPE1", "SPE2", "SPE3", "SPE4", "FX7", "KEY", "CODKEY", "XINI", "LENGT", "defini", "XSIZE", "FX2", "Title", "FX6", "FX3", "PageFormat", "FX8", "FX4", "PageVisible" }).ConfigureAwait(false);

			// Limits the first pass to keys from the report code plus "00" up to the code padded
			// to 20 characters with 'Ö'.
			garpDataSet.SetRange(codReport + "00", codReport.PadRight(20, 'Ö'));

			if (Callback != null)
			{
				_message = "Report definition: step 2";
				Callback(ref _message);
			}

			await garpDataSet.First().ConfigureAwait(true);

			while (!garpDataSet.Eof)
			{
				// A numeric DESCR yields two entries with consecutive count values, the first with
				// Visible 0 and the second with Visible 6. Starting from count 0 they are numbered
				// 1 and 2. Later positional overwrites rely on this pairing.
				if (decimal.TryParse(garpDataSet.GetFieldByName("DESCR").Value().Replace(codReport, "Ö"), out decimal value))
				{
					count++;
					Visible = 0;
					UpdateReportDefinitions(codReport, reportDefinitions, count, garpDataSet, Visible);
					count++;
					Visible = 6;
					UpdateReportDefinitions(codReport, reportDefinitions, count, garpDataSet, Visible);
				}

				// Only one branch of this if/else chain runs per row, but it is separate from the
				// numeric check above and the font/note check below.
				if (garpDataSet.GetFieldByName("DESCR").Value().Replace(codReport, "Ö").Trim().Equals("PAGE"))
				{
					#region
					if (Callback != null)
					{
						_message = "Report definition: page";
						Callback(ref _message);
					}
					reportDefinitions.PageWidht = short.Parse(garpDataSet.GetFieldByName("LENGT").Value());
					// Substring(0, 4) throws when SIZEF has fewer than four characters.
					reportDefinitions.PageFormat = garpDataSet.GetFieldByName("SIZEF").Value().Substring(0, 4).Trim();
					// The flags are true only for an exact, case-sensitive "S". FootFixed instead
					// needs FX7 to equal "Farial".
					reportDefinitions.HeaderEqual = garpDataSet.GetFieldByName("TitleEqu").Value().Equals("S") ? true : false;
					reportDefinitions.FootEqual = garpDataSet.GetFieldByName("FX5").Value().Equals("S") ? true : false;
					reportDefinitions.FootFixed = garpDataSet.GetFieldByName("FX7").Value().Equals("Farial") ? true : false;
					#endregion

				}
				else if (garpDataSet.GetFieldByName("DESCR").Value().Replace(codReport, "Ö").Trim().Equals("EXTRALINE"))
				{
					#region
					if (Callback != null)
					{
						_message = "Report definition: lines";
						Callback(ref _message);
					}
					reportDefinitions.ExtraLine1 = short.Parse(garpDataSet.GetFieldByName("LENGT").Value());
					reportDefinitions.ExtraLine2 = short.Parse(garpDataSet.GetFieldByName("FX2").Value());
					reportDefinitions.ExtraLine3 = short.Parse(garpDataSet.GetFieldByName("FX3").Value());
					reportDefinitions.ExtraLine4 = short.Parse(garpDataSet.GetFieldByName("FX4").Value());
					#endregion
				}
				else if (garpDataSet.GetFieldByName("DESCR").Value().Replace(codReport, "Ö").Trim().Equals("EXTRALN2"))
				{
					#region
					if (Callback != null)
					{
						_message = "Report definition: lines";
						Callback(ref _message);
					}
					reportDefinitions.ExtraLine5 = short.Parse(garpDataSet.GetFieldByName("LENGT").Value());
					reportDefinitions.ExtraLine6 = short.Parse(garpDataSet.GetFieldByName("FX2").Value());
					reportDefinitions.ExtraLine7 = short.Parse(garpDataSet.GetFieldByName("FX3").Value());
					reportDefinitions.ExtraLine8 = short.Parse(garpDataSet.GetFieldByName("FX4").Value());
					#endregion
				}
				else if (garpDataSet.GetFieldByName("DESCR").Value().Replace(codReport, "Ö").Trim().Equals("PAGEST"))
				{
					#region page start
					if (Callback != null)
					{
						_message = "Report definition: lines";
						Callback(ref _message);
					}
					reportDefinitions.StartHeader1 = short.Parse(garpDataSet.GetFieldByName("XINI").Value());
					reportDefinitions.StartHeader2 = short.Parse(garpDataSet.GetFieldByName("XSIZE").Value());
					reportDefinitions.StartFoot1 = short.Parse(garpDataSet.GetFieldByName("FX6").Value());
					reportDefinitions.StartFoot2 = short.Parse(garpDataSet.GetFieldByName("FX8").Value());
					reportDefinitions.LengthHeader1 = short.Parse(garpDataSet.GetFieldByName("LENGT").Value());
					reportDefinitions.LengthHeader2 = short.Parse(garpDataSet.GetFieldByName("FX2").Value());
					reportDefinitions.LengthFoot1 = short.Parse(garpDataSet.GetFieldByName("FX3").Value());
					reportDefinitions.LengthFoot2 = short.Parse(garpDataSet.GetFieldByName("FX4").Value());
					#endregion
				}


				if (garpDataSet.GetFieldByName("DESCR").Value().Replace(codReport, "Ö").Trim().StartsWith("Farial"))
				{
					#region Aqui é Font
					if (Callback != null)
					{
						_message = "Report definition: font";
						Callback(ref _message);
					}
					ReportFont reportFont = new ReportFont();
					// The first character of the replaced DESCR is dropped before trimming, so
					// "Farial" becomes "arial".
					reportFont.GarpName = garpDataSet.GetFieldByName("DESCR").Value().Replace(codReport, "Ö").Substring(1).Trim();
					reportFont.FontName = garpDataSet.GetFieldByName("FONTPRN").Value();
					reportFont.Size = int.Parse(garpDataSet.GetFieldByName("FX3").Value().Trim());
					reportFont.Bold = garpDataSet.GetFieldByName("XINI").Value().Trim().Equals("S") ? true : false;
					reportFont.Italic = garpDataSet.GetFieldByName("TIPO").Value().Equals("I") ? true : false;
					reportDefinitions.reportFont.Add(reportFont);
					#endregion
				}
				else if (garpDataSet.GetFieldByName("DESCR").Value().Replace(codReport, "Ö").Trim().StartsWith("Note"))
				{
					#region Aqui nota
					var fontprn = string.IsNullOrEmpty(garpDataSet.GetFieldByName("FONTPRN").Value()) ? string.Empty : garpDataSet.GetFieldByName("FONTPRN").Value();
					var sizef = string.IsNullOrEmpty(garpDataSet.GetFieldByName("SIZEF").Value()) ? string.Empty : garpDataSet.GetFieldByName("SIZEF").Value();
					// Note is not created here, so the ReportDefinitions instance must already
					// hold a list. Empty fields add nothing to the joined text.
					reportDefinitions.Note.Add(fontprn + sizef);
					#endregion
				}

				await garpDataSet.Next().ConfigureAwait(true);
			}

			if (Callback != null)
			{
				_message = "Report definition: step 3";
				Callback(ref _message);
			}

			#region definicoes
			// A keyword's position in this list fixes its slot in the package: index i covers
			// characters i*70 to i*70+69. "PAGE" at index 9 covers 630 to 699. Inserting or
			// reordering entries shifts every later slot and changes what stored FX1 offsets point
			// at.
			List<string> listCell = new List<string>()
			{
				  "MembroPag"
				 ,"TrailerPag"
				 ,"BlankLine"
				 ,"TOTPAY"
				 ,"TOTPAY2"
				 ,"TOTPAYT"
				 ,"TOTPAY2t"
				 ,"TOTPAYCANC"
				 ,"9"
				 ,"PAGE"
				 ,"EXTRALINE"
				 ,"EXTRALN2"
				 ,"PAGEST"
				 ,"Header"
				 ,"Farial"
				 ,"Foot"
				 ,"FootN"
				 ,"I"
				 ,"V2"
				 ,"V3"
				 ,"TextoVenda"
				 ,"DESCR"
				 ,"VALT"
				 ,"Sort"
				 ,"Text1"
				 ,"Text2"
				 ,"Text3"
				 ,"Text4"
				 ,"ö"
				 ,"JANELA"
				 ,"Path"
				 ,"Note"
				 ,"PCON"
				 ,"ACON"
				 ,"DCON"
				 ,"OPCON"
				 ,"FTPorta"
				 ,"FTUsuario"
				 ,"FTSenha"
				 ,"Imagem"
				 ,"Testo"
				 ,"TamanhoAntUrl"
				 ,"ATPT"
				 ,"MPCT"
				 ,"PRIPAG"
				 ,"EFETPAG"
				 ,"TOTFIS"
				 ,"TOTALPAG"
			};

			int lineSize = 70;

			// The package is filled with spaces first, so keywords without a row stay blank and
			// every Remove/Insert position is in range.
			StringBuilder textPackage = new StringBuilder(new string(' ', listCell.Count * lineSize));

			garpDataSet.SetRange(codReport + "007", codReport + "999");
			await garpDataSet.First().ConfigureAwait(true);

			while (!garpDataSet.Eof)
			{
				// The match against listCell is exact and case-sensitive. Rows that don't match
				// are skipped, and when a keyword repeats, the last row read wins.
				string TargetCode = garpDataSet.GetFieldByName("DESCR").Value().Replace(codReport + "ö", "Ö").Trim();

				int index = listCell.IndexOf(TargetCode);

				if (index >= 0)
				{
					string field1 = garpDataSet.GetFieldByName("FONTPRN").Value() ?? string.Empty;
					string field2 = garpDataSet.GetFieldByName("SIZEF").Value() ?? string.Empty;

					int position = (index * lineSize);

					textPackage.Remove(position, lineSize);
					// PadRight only pads, so the slot stays 70 wide only while each field is at
					// most 35 characters.
					textPackage.Insert(position, (field1.PadRight(35) + field2.PadRight(35)));
				}

				await garpDataSet.Next().ConfigureAwait(true);
			}

			reportDefinitions.TextPackage = textPackage.ToString();

			foreach (ReportDefinition item in reportDefinitions.reportDefinition)
			{

				if (item.Source.StartsWith("ö"))
				{
					// FX1 is a 1-based start and FX2 a length. Padding to FX1+FX2 keeps Substring
					// in range past the package end. For example, FX1 631 with FX2 35 gives the
					// FONTPRN half of the PAGE slot. FX1 below 1 throws.
					item.Description = reportDefinitions.TextPackage.PadRight(int.Parse(item.FX1) + int.Parse(item.FX2)).Substring(int.Parse(item.FX1) - 1, int.Parse(item.FX2));
				}

			}

			if (Callback != null)
			{
				_message = "Report definition: step 4";
				Callback(ref _message);
			}

			// The Scroll entry with CELL 900 comes after all table-derived entries and before the
			// numbered ones.
			reportDefinitions.reportDefinition.Add(new ReportDefinition { CELL = 900, KEY = "Scroll", Description = "Scroll", KD3 = "F", FX4 = "0", FX5 = "0", VISIBLE = true });

			for (int index2 = 1; index2 < 51; index2++)
			{
				// The loop runs from 1 to 50. For index2 7 it builds KEY "907", CELL 907 and
				// Description "Ö907".
				reportDefinitions.reportDefinition.Add(new ReportDefinition { CELL = int.Parse("9" + index2.ToString().PadLeft(2, '0')), KEY = "9" + index2.ToString().PadLeft(2, '0'), Description = $"Ö{900 + index2}", KD3 = "F", FX4 = "0", FX5 = "0", VISIBLE = true });
			}

			#endregion

			if (Callback != null)
			{
				_message = "Report definition: company " + codeEnterprise + ".";
				Callback(ref _message);
			}

			if (!string.IsNullOrEmpty(codeEnterprise))
			{
				// Starting at -1 means row k writes FONTPRN to entry 2k and SIZEF to entry 2k+1,
				// matching the pairs built in the first pass. Positions past the end of the list
				// are ignored.
				count = -1;
				// Lowercases the first character and drops the second, so "AB123" becomes "a123".
				var textKeyPrefix = codReport.Substring(0, 1).ToLower() + codReport.Substring(2);
				// The bounds are the prefix plus "00" and the prefix plus "Ö99", each followed by
				// the enterprise code.
				garpDataSet.SetRange($"{textKeyPrefix}00" + codeEnterprise, textKeyPrefix + "Ö".PadRight(3, '9') + codeEnterprise);
				await garpDataSet.First();

				while (!garpDataSet.Eof)
				{
					// An empty field still overwrites its entry, with "Ö".
					string TargetDesc = "Ö";

					count++;
					if (!string.IsNullOrEmpty(garpDataSet.GetFieldByName("FONTPRN").Value()))
					{
						TargetDesc = garpDataSet.GetFieldByName("FONTPRN").Value();
					}
					if (count < reportDefinitions.reportDefinition.Count)
					{
						reportDefinitions.reportDefinition[count].Description = TargetDesc;
					}

					count++;
					TargetDesc = "Ö";
					if (!string.IsNullOrEmpty(garpDataSet.GetFieldByName("SIZEF").Value()))
					{
						TargetDesc = garpDataSet.GetFieldByName("SIZEF").Value();
					}
					if (count < reportDefinitions.reportDefinition.Count)
					{
						reportDefinitions.reportDefinition[count].Description = TargetDesc;
					}

					await garpDataSet.Next().ConfigureAwait(true);
				}
			}

			return reportDefinitions;
		}
	}
}
