/*
 * Loads a report layout from table PP1008 into a ReportDefinitions object and runs a report on the
 * server, returning the collected cell text as JSON. Each HPK class lays out one request package
 * on top of HeaderPackage and adds its fixed byte count to si0Lgd. Every transaction goes over the
 * shared _socket with _company set. The private RawReportAsync sets the call order: read the D, S
 * and F records, ask for the printer id, get a temp name, store the patched D and S records under
 * it, write F, run and loop over the replies, then delete. Callback and _message report progress
 * along the way.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;


namespace AlriTec {
	public partial class ReportGenerator: IDisposable {
	  
    /// <summary>
    /// Package for reading one report record with si0Fn1..3 set to 'F','R','R'. WriteObject sends
    /// only the fixed part after the base header. ReadObject brings the record back in Rest.
    /// </summary>
    private class HPK000 : HeaderPackage
    {
      public byte FunKod;
      public byte compNetto;
      public byte plFormat;
      public byte Flag1;
      public byte Flag2;
      public byte[] txt = new byte[7];
      public byte[] TID = new byte[128];
      public byte[] FromRow = new byte[11500];
      public byte[] Rest = new byte[11500];

      public HPK000()
      {
        // 140 is the byte count WriteObject adds after the base: 1 FunKod + 7 txt + 4 flag bytes +
        // 128 TID.
        si0Lgd += 140;
      }
      public override void WriteObject(BinaryWriter writer)
      {
        base.WriteObject(writer);
        writer.Write(FunKod);
        writer.Write(txt);
        writer.Write(compNetto);
        writer.Write(plFormat);
        writer.Write(Flag1);
        writer.Write(Flag2);
        writer.Write(TID);
      }
      public override void ReadObject(BinaryReader reader)
      {
        base.ReadObject(reader);
        int strlen = si0Lgd;
        // A reply longer than a short can hold comes back negative and is read here as unsigned.
        // For example, -100 gives 32768 + (32768 - 100) = 65436.
        if (si0Lgd < 0)
        {
          strlen = 32768 + (32768 - si0Lgd * -1);
        }
        // The byte count in si0Lgd includes 48 bytes before the record, so only the rest is read.
        // ReadBytes returns fewer bytes if the stream ends early.
        Rest = reader.ReadBytes(strlen - 48);
      }

      public void Settxt(string text)
      {
        FillBlankRight(text, txt);
      }

      public void SetTitle(string text)
      {
        FillBlankRight(text, TID);
      }

      /// <summary>
      /// Array.Copy throws if text is longer than the 11500-byte FromRow. A shorter text leaves the
      /// tail as it was.
      /// </summary>
      public void SetFromRow(byte[] text)
      {
        Array.Copy(text, FromRow, text.Length);
      }

      /// <summary>
      /// Returns Rest as ReadObject replaced it, so the array's length follows the reply's si0Lgd
      /// and not the size set before the call.
      /// </summary>
      public byte[] GetFromRow()
      {
        return Rest;
      }

      public override string toString()
      {
        return "";
      }
    }

    /// <summary>
    /// Package for storing a record under a temp name ('F','R','M'). Unlike HPK000, WriteObject
    /// sends the record itself after the fixed 140 bytes.
    /// </summary>
    private class HPK005 : HeaderPackage
    {
      public byte FunKod;
      public byte[] txt = new byte[7];
      public byte flag1 = 0x20;
      public byte flag2 = 0x20;
      public byte flag3 = 0x20;
      public byte flag4 = 0x20;
      public byte[] TID = new byte[128];
      public byte[] Rest = new byte[11500];
      public int lenRest = 11500;

      public HPK005()
      {
        // Counts the fixed 140 bytes plus the default 11500-byte Rest. SetFromRow later replaces
        // this total with one based on the actual data length.
        si0Lgd += (short)(140 + lenRest);
      }
      public override void WriteObject(BinaryWriter writer)
      {
        base.WriteObject(writer);
        writer.Write(FunKod);
        writer.Write(txt);
        writer.Write(flag1);
        writer.Write(flag2);
        writer.Write(flag3);
        writer.Write(flag4);
        writer.Write(TID);
        writer.Write(Rest);
      }
      public override void ReadObject(BinaryReader reader)
      {
        base.ReadObject(reader);
        if (si0Lgd < 0)
          si0Lgd = (short)(32768 - si0Lgd * -1 + 32767);
      }

      public void Settxt(string text)
      {
        FillBlankRight(text, txt);
      }
      public void SetTID(string text)
      {
        FillBlankRight(text, TID);
      }
      /// <summary>
      /// Works on a copy, so the caller's array keeps its last byte. Only the copy sent in Rest
      /// ends in zero.
      /// </summary>
      public void SetFromRow(byte[] text)
      {
        byte[] ntext = new byte[text.Length];
        text.CopyTo(ntext, 0);
        ntext[ntext.Length - 1] = (byte)0;
        text = ntext;
        Rest = new byte[text.Length];
        Array.Copy(text, Rest, text.Length);
        lenRest = text.Length;
        // 0xBC is 188, which is 48 plus the 140 fixed bytes. For example, 11501 bytes of data give
        // si0Lgd 11689.
        si0Lgd = (short)(0xBC + lenRest);
      }


      public override string toString() {
        return "";
	    }
    }

    /// <summary>
    /// Package that asks for a temp file name ('F','R','T'). It sends only the base header and
    /// reads the 128-byte name back into TID.
    /// </summary>
    private class HPK00C : HeaderPackage
    {
      public byte[] TID = new byte[128];

      public HPK00C()
      {

      }
      public override void WriteObject(BinaryWriter writer)
      {
        base.WriteObject(writer);

      }
      public override void ReadObject(BinaryReader reader)
      {
        base.ReadObject(reader);
        // The read length is taken from the field, so the name is always read as 128 bytes and
        // never from si0Lgd.
        TID = reader.ReadBytes(TID.Length);
      }
      public string GetTID()
      {
        // Decodes all 128 bytes as code page 850 without trimming. Callers get any padding the
        // reply holds.
        return Utils.Cp850Encoding.GetString(TID);
      }
      public override string toString()
      {
        return "";
      }
    }

    /// <summary>
    /// Package that writes the F record into the temp file ('F','R','W'). Its fixed part is the
    /// same 140 bytes as HPK000. SetRecord fills Record, but WriteObject does not send it.
    /// </summary>
    private class HPK001 : HeaderPackage
    {
      public byte funktion;
      public byte[] txt = new byte[7];
      public byte compNetto = System.Convert.ToByte(' ');
      public byte plFormat = System.Convert.ToByte('P');
      public byte Flag1 = System.Convert.ToByte(' ');
      public byte Flag2 = (byte)' ';
      public byte[] TID = new byte[128];
      public byte[] Record = new byte[11500];

      public HPK001()
      {
        // 140 matches the fields WriteObject writes after the base header.
        si0Lgd += 140;
      }
      public override void WriteObject(BinaryWriter writer)
      {
        base.WriteObject(writer);

        writer.Write(funktion);
        writer.Write(txt);
        writer.Write(compNetto);
        writer.Write(plFormat);
        writer.Write(Flag1);
        writer.Write(Flag2);
        writer.Write(TID);

      }
      public override void ReadObject(BinaryReader reader)
      {
        base.ReadObject(reader);
      }

      public void Settxt(string text)
      {
        FillBlankRight(text, txt);
      }

      public void SetTID(string text)
      {

        FillBlankRight(text, TID);

      }

      public void SetRecord(byte[] text)
      {
        Array.Copy(text, Record, text.Length);
      }

      public override string toString()
      {
        return "";
      }
    }

    /// <summary>
    /// Package that deletes the temp file ('F','R','D'). It has the same 140-byte fixed layout,
    /// with four single flag bytes in place of compNetto and plFormat.
    /// </summary>
    private class HPK004 : HeaderPackage
    {
      public byte funktion;
      public byte[] txt = new byte[7];
      public byte flag1;
      public byte flag2;
      public byte flag3;
      public byte flag4;
      public byte[] TID = new byte[128];

      public HPK004()
      {
        si0Lgd += 140;
      }
      public override void WriteObject(BinaryWriter writer)
      {
        base.WriteObject(writer);

        writer.Write(funktion);
        writer.Write(txt);
        writer.Write(flag1);
        writer.Write(flag2);
        writer.Write(flag3);
        writer.Write(flag4);
        writer.Write(TID);
      }
      public override void ReadObject(BinaryReader reader)
      {
        base.ReadObject(reader);
      }

      public void Settxt(string text)
      {
        FillBlankRight(text, txt);
      }

      public void SetTID(string text)
      {
        FillBlankRight(text,TID);
      }

      public override string toString()
      {
        return "";
      }
    }

    /// <summary>
    /// Package used for the whole run conversation. The same instance goes out and comes back on
    /// each turn, so Record carries reply data from one turn to the next.
    /// </summary>
    private class HPK003 : HeaderPackage
    {
      public byte funktion;
      public byte flag4;
      public int lenRest = 0;
      public byte[] txt = new byte[7];
      public byte flag1 = System.Convert.ToByte(' ');
      public byte flag2 = (byte)'P';
      public byte flag3 = System.Convert.ToByte(' ');
      public byte[] TID = new byte[128];
      public byte[] Record = new byte[11500];

      public HPK003()
      {
        si0Lgd += 140;
      }
      public override void WriteObject(BinaryWriter writer)
      {
        base.WriteObject(writer);
        // A funktion of 'Q' switches to answer mode: only Record goes out, with none of the fixed
        // fields. runTheReportDefinitionRawAsync uses it to return a filled-in dialog value.
        if (!funktion.Equals((byte)'Q'))
        {
          writer.Write(funktion);
          writer.Write(txt);
          writer.Write(flag1);
          writer.Write(flag2);
          writer.Write(flag3);
          writer.Write(flag4);
          writer.Write(TID);
        }
        else
        {
          writer.Write(Record);
        }
      }
      public override void ReadObject(BinaryReader reader)
      {
        base.ReadObject(reader);
        // When the reply's si0Lgd is 48 or less, Record is not touched and keeps the previous
        // turn's contents.
        if (si0Lgd > (48))
        {
          Record = reader.ReadBytes(si0Lgd - 48);
        }
      }

      public void Settxt(string text)
      {
        FillBlankRight(text, txt);
      }

      public void SetTID(string text)
      {
        FillBlankRight(text, TID);
      }

      /// <summary>
      /// Works on a copy with its last byte zeroed. It sets si0Lgd to 48 plus the record length, to
      /// match how ReadObject takes si0Lgd - 48 bytes.
      /// </summary>
      public void SetRecord(byte[] text)
      {
        byte[] ntext = new byte[text.Length];
        text.CopyTo(ntext, 0);
        ntext[ntext.Length - 1] = (byte)0;
        text = ntext;

        lenRest = text.Length;
        Record = new byte[text.Length];
        Array.Copy(text, Record, text.Length);
        si0Lgd = (short)(48 + lenRest);
      }


      /// <summary>
      /// True while the reply's si0Fn4 is not 'X' and si0Ret is zero. This drives the run loop.
      /// </summary>
      public bool GetRetkod()
      {
        return (si0Fn4 != (byte)'X' && si0Ret == 0x00);
      }

      public override string toString()
      {
        return "";
      }
    }

    /// <summary>
    /// Package asking for the printer id ('F','S'). It sends a short 8-byte request and reads a
    /// larger fixed reply of page settings.
    /// </summary>
    private class HPK008 : HeaderPackage
    {
      public byte funktion;
      public byte subFunktion;
      public byte compNetto;
      public byte plFormat;
      public byte Flag1;
      public byte Flag2;
      public byte Flag3;
      public byte linkChar = System.Convert.ToByte('R');
      public byte endChar = System.Convert.ToByte('*');
      public byte[] PaperSize = new byte[2];
      public byte[] UserText = new byte[4];
      public byte[] mar1 = new byte[2];
      public byte[] mar2 = new byte[4];
      public byte[] mar3 = new byte[32];
      public byte[] mar4 = new byte[35];
      public short PageWidht;
      public short PageHeight;
      public short PageWordStart; 
      public short PageExtra1;
      public short PageExtra2;
      public byte Orientation;
      public byte[] Fill1 = new byte[4];
      public byte[] PreText = new byte[30];
      public byte[] postText = new byte[30];
      public byte Scale1;
      public byte Scale2;

      public HPK008()
      {
        // 8 bytes = linkChar + endChar + 2 PaperSize + 4 UserText, the only fields WriteObject
        // sends.
        si0Lgd += 8;
      }
      public override void WriteObject(BinaryWriter writer)
      {
        base.WriteObject(writer);
        writer.Write(linkChar);
        writer.Write(endChar);
        writer.Write(PaperSize);
        writer.Write(UserText);
      }
      public override void ReadObject(BinaryReader reader)
      {
        base.ReadObject(reader);
        // The read order below, not the field declaration order, sets the reply layout: 157 bytes
        // in all. The shorts are read little-endian by BinaryReader. Nothing is read when si0Lgd
        // is 48 or less.
        if (si0Lgd > (48))
        {
          funktion = reader.ReadByte();
          subFunktion = reader.ReadByte();
          mar1 = reader.ReadBytes(mar1.Length);
          mar2 = reader.ReadBytes(mar2.Length);
          mar3 = reader.ReadBytes(mar3.Length);
          mar4 = reader.ReadBytes(mar4.Length);
          compNetto = reader.ReadByte();


          PageWidht = reader.ReadInt16();
          PageHeight = reader.ReadInt16();
          PageWordStart = reader.ReadInt16();
          PageExtra1 = reader.ReadInt16();
          PageExtra2 = reader.ReadInt16();
          Orientation = reader.ReadByte();
          Flag1 = reader.ReadByte();
          Flag2 = reader.ReadByte();
          plFormat = reader.ReadByte();
          Flag3 = reader.ReadByte();
          Fill1 = reader.ReadBytes(Fill1.Length);
          PreText = reader.ReadBytes(PreText.Length);
          postText = reader.ReadBytes(postText.Length);
          Scale1 = reader.ReadByte();
          Scale2 = reader.ReadByte();
        }
      }
      public void SetPaperSize(string text)
      {
        FillBlankRight(text, PaperSize);
      }
      public void SetTID(string text)
      {
        FillBlankRight(text, UserText);
      }
      /// <summary>
      /// Turns the compNetto byte into a char. If ReadObject skipped the body, the result is '\0'.
      /// </summary>
      public char GetFlag()
      {
        return System.Convert.ToChar(compNetto);
      }

      public override string toString()
      {
        return "";
      }
    }

    /// <summary>
    /// Holds a list of ReportPage objects behind the Rows property.
    /// </summary>
    public class ReportRecord{
		    List<ReportPage> rows;

		    public List<ReportPage> Rows{
			    get { return rows;}
			    set { rows = value;}
		    }

		    public ReportRecord(){
        }
    }
  
    /// <summary>
    /// One page kept as a fixed 11500-byte buffer, the same size as the records used elsewhere
    /// here.
    /// </summary>
    public class ReportPage{
      public byte[] Rows = new byte[11500];

      public ReportPage(){
      }
    }

    /// <summary>
    /// One font mapping read from a '#' row: the layout font name in GarpName, plus the font name,
    /// size and bold/italic flags.
    /// </summary>
    public class ReportFont{
		    string GarpFontName;
		    string TrueFontName;
		    int TrueFontSize;
		    bool TrueFontBold;
		    bool TrueFontItalic;

		    public string GarpName{
			    get { return GarpFontName;}
			    set { GarpFontName = value;}
		    }

		    public string FontName{
			    get { return TrueFontName;}
			    set { TrueFontName = value;}
		    }

		    public int Size{
			    get { return TrueFontSize;}
			    set { TrueFontSize = value;}
		    }

		    public bool Bold{
			    get { return TrueFontBold;}
			    set { TrueFontBold = value;}
		    }

		    public bool Italic{
			    get { return TrueFontItalic;}
			    set { TrueFontItalic = value;}
		    }
    }

    /// <summary>
    /// Plain holder for one text cell: id, row, column, length and value.
    /// </summary>
    public class ReportRaw{
        private short row_id;
        private short row_n;
        private short col_n;
        private short ant;
        private string text;

        public short ID{
            get { return row_id;}
            set { row_id = value;}
        }

        public short ROW{
            get { return row_n;}
            set { row_n =value;}
        }

        public short COL{
            get { return col_n;}
            set { col_n =value;}
        }

        public short LEN{
            get { return ant;}
            set { ant =value;}
        }

        public string VAL{
            get { return text;}
            set { text =value;}
        }
    }

		/// <summary>
		/// Scans this report's rows in PP1008 and builds the definitions and fonts from them, then
		/// the fixed-width font package and the page settings. With getAll false, only keys from
		/// reportId+"0" to reportId+"6" are scanned.
		/// </summary>
		public async Task<ReportDefinitions> GetReportAsync(string reportId, bool getAll=false){

			ReportDefinitions definitions = new ReportDefinitions();
			definitions.reportDefinition = new List<ReportDefinition>();
			definitions.reportFont = new List<ReportFont>();

			int reportRows=0;
			int rowIndex;
			GarpDataSet ds = new GarpDataSet();

			// The 10301..103012 and 10401..104012 fields are the two column groups that
			// ReportsDefinitionRow reads with offset 0 or 6.
			ds = await GarpTable.InitTableAsync(_socket, "PP1008", new List<string>(27){"1020","1030","1031","1050","1051","1052","1053","1054","1055","1056","1057","1058","1059","1060","1061","1062","1063","1064","1065","1066","1070","1071","1072","1073","1074","1080","1081","10301","10302","10303","10304","10305","10306","10307","10308","10309","103010","103011","103012","10401","10402","10403","10404","10405","10406","10407","10408","10409","104010","104011","104012","1090"}).ConfigureAwait(true);

			if (getAll){
				// The upper bound is reportId padded to 20 characters with 'Ö'. For example, "R1"
				// becomes "R1" followed by 18 'Ö'.
				ds.SetRange(reportId + "9999", reportId.PadRight(20,'Ö'));
			}else{
				ds.SetRange(reportId + "0", reportId + "6");
			}

			await ds.First();
			while(!ds.Eof){
				reportRows++;
				rowIndex=0;
				// Each table row is turned into two definitions, one for rowIndex 0 and one for
				// rowIndex 6.
				UpdateReportDefinitions(reportId, definitions, reportRows, ds, rowIndex);
				rowIndex=6;
				UpdateReportDefinitions(reportId, definitions, reportRows, ds, rowIndex);

				// The key in 1020 has every occurrence of reportId removed before the match. For
				// example, with reportId "R1", "R1_MASTER" becomes "_MASTER".
				if(ds.GetFieldByName("1020").Value().Replace(reportId, string.Empty).Trim().Equals("_MASTER")){
					// short.Parse throws on an empty or non-numeric field. That ends the whole
					// method with the exception.
					definitions.PageWidht = short.Parse(ds.GetFieldByName("1054").Value());
					definitions.PageFormat = ds.GetFieldByName("1031").Value().Substring(0,4).Trim();
					// 'E' in 1055/1056 marks headers or footers as equal, and 'X' in 1059 marks
					// the footer as fixed. Any other value gives false.
					definitions.HeaderEqual = ds.GetFieldByName("1055").Value().Equals("E")?true:false;
					definitions.FootEqual = ds.GetFieldByName("1056").Value().Equals("E")?true:false;
					definitions.FootFixed = ds.GetFieldByName("1059").Value().Equals("X")?true:false;
				}

				if(ds.GetFieldByName("1020").Value().Replace(reportId, string.Empty).Trim().Equals("_OUTER1")){
					definitions.ExtraLine1 = short.Parse(ds.GetFieldByName("1054").Value());
					definitions.ExtraLine2 = short.Parse(ds.GetFieldByName("1052").Value());
					definitions.ExtraLine3 = short.Parse(ds.GetFieldByName("1051").Value());
					definitions.ExtraLine4 = short.Parse(ds.GetFieldByName("1059").Value());
				}
				if(ds.GetFieldByName("1020").Value().Replace(reportId, string.Empty).Trim().Equals("_OUTER2")){
					definitions.ExtraLine5 = short.Parse(ds.GetFieldByName("1054").Value());
					definitions.ExtraLine6 = short.Parse(ds.GetFieldByName("1052").Value());
					definitions.ExtraLine7 = short.Parse(ds.GetFieldByName("1051").Value());
					definitions.ExtraLine8 = short.Parse(ds.GetFieldByName("1059").Value());
				}

				if(ds.GetFieldByName("1020").Value().Replace(reportId, string.Empty).Trim().Equals("_SEGMENT")){
					definitions.StartHeader1 = short.Parse(ds.GetFieldByName("1053").Value());
					definitions.StartHeader2 = short.Parse(ds.GetFieldByName("1055").Value());
					definitions.StartFoot1 = short.Parse(ds.GetFieldByName("1058").Value());
					definitions.StartFoot2 = short.Parse(ds.GetFieldByName("1060").Value());
					definitions.LengthHeader1 = short.Parse(ds.GetFieldByName("1054").Value());
					definitions.LengthHeader2 = short.Parse(ds.GetFieldByName("1052").Value());
					definitions.LengthFoot1 = short.Parse(ds.GetFieldByName("1051").Value());
					definitions.LengthFoot2 = short.Parse(ds.GetFieldByName("1059").Value());
				}

				// A '#' key defines a font. GarpName is what follows the '#'. Size must parse as
				// an int, 'J' in 1053 means bold and 'K' in 1055 means italic.
				if(ds.GetFieldByName("1020").Value().Replace(reportId, string.Empty).Trim().StartsWith("#")){
					ReportFont font = new ReportFont(){
						GarpName = ds.GetFieldByName("1020").Value().Replace(reportId, string.Empty).Substring(1).Trim()
						,FontName = ds.GetFieldByName("1030").Value()
						,Size = int.Parse(ds.GetFieldByName("1051").Value().Trim())
						,Bold = ds.GetFieldByName("1053").Value().Trim().Equals("J")?true:false
						,Italic = ds.GetFieldByName("1055").Value().Equals("K")?true:false};
        
          definitions.reportFont.Add(font);
				}

				await ds.Next();
			}

			// 48 keys. For each one, the row reportId+"#"+key is looked up, and its font name and
			// size are added to TextPackage in this fixed order.
			List<string> fontKeys = new List<string>(50){"1080","1081","1082","1083","1084","1085","1086","1087"
				,"1097"
				,"_MASTER","_OUTER1","_OUTER2","_SEGMENT","_GARP"
				,"1070","1090","#","1091"
				,"1074","1063","1011","1012","1013","1014","1015"
				,"1032","1071","1033","1072","1016","1017","1018","1019","1020","1021","1022","1023","1029"
				,"1043","1036","1034","1037","1038","1039","1040","1041","1042"
				,"1047"};

			string fontName = string.Empty;
			string fontSize = string.Empty;

			foreach(string fontKey in fontKeys){
				fontName = string.Empty;
				fontSize = string.Empty;
        ds.SetRange(string.Empty, string.Empty);
        bool Found = await ds.Find(reportId + "#" + fontKey).ConfigureAwait(true);
				if(Found){
					if(!string.IsNullOrEmpty(ds.GetFieldByName("1030").Value())){
						fontName =ds.GetFieldByName("1030").Value();
					}
					if(!string.IsNullOrEmpty(ds.GetFieldByName("1031").Value())){
						fontSize = ds.GetFieldByName("1031").Value();
					}
				}
        // Each key adds 35 + 35 characters, so the list adds 3360 in all. A missing key adds 70
        // spaces. PadRight does not cut, so a value over 35 characters shifts every later
        // position.
        definitions.TextPackage += fontName.PadRight(35) + fontSize.PadRight(35);
      }
			// Font align 35 positions

      try {
        await ds.Find(reportId + "_OUTER1").ConfigureAwait(true);
        definitions.PageOrientation = ds.GetFieldByName("1073").Value();

        await ds.Find(reportId + "_OUTER2").ConfigureAwait(true);
        // Padding to 35 first makes Substring(0,30) safe for short values. Longer values are cut
        // to 30 characters.
        definitions.PageBackgrundImage1 = ds.GetFieldByName("1030").Value().PadRight(35,' ').Substring(0,30).Trim();
        definitions.PageBackgrundImage2 = ds.GetFieldByName("1031").Value().PadRight(35,' ').Substring(0,30).Trim();

      } catch {}


			return definitions;
		}

    /// <summary>
    /// Same result as GetReportAsync with getAll true, but it reads rows in batches through
    /// bufferTable instead of field by field. It also reports progress through Callback.
    /// </summary>
    public async Task<ReportDefinitions> GetReportBufferedAsync(string reportId)
    {

      ReportDefinitions definitions = new ReportDefinitions();
      definitions.reportDefinition = new List<ReportDefinition>();
      definitions.reportFont = new List<ReportFont>();

      int reportRows = 0;
      int rowIndex;
      GarpDataSet ds = new GarpDataSet();

      if (Callback != null)
      {
        _message = "Loading Layout ";
        Callback(ref _message);
      }

      ds = await GarpTable.InitTableAsync(_socket, "PP1008", new List<string>(27) { "1020", "1030", "1031", "1050", "1051", "1052", "1053", "1054", "1055", "1056", "1057", "1058", "1059", "1060", "1061", "1062", "1063", "1064", "1065", "1066", "1070", "1071", "1072", "1073", "1074", "1080", "1081", "10301", "10302", "10303", "10304", "10305", "10306", "10307", "10308", "10309", "103010", "103011", "103012", "10401", "10402", "10403", "10404", "10405", "10406", "10407", "10408", "10409", "104010", "104011", "104012", "1090" }).ConfigureAwait(true);

      // Always uses the wide range. The narrow "0".."6" range is not offered here.
      ds.SetRange(reportId + "9999", reportId.PadRight(20, 'Ö'));
      // The counter is 1 for the first fetch and 50 for every fetch after it.
      ds.bufferRead = true;
      ds.bufferReadCounter = 1;
      await ds.First();
      while (!ds.Eof)
      {
        ds.bufferRead = true;
        ds.bufferReadCounter = 50;
        // Each buffered row is a dictionary keyed by field name. The indexer throws if a field in
        // the list above is missing from it.
        foreach (Dictionary<string, string> row in ds.bufferTable){
          reportRows++;
          rowIndex = 0;
          // Uses the dictionary overload, so the same two definitions per row are built as in
          // GetReportAsync.
          UpdateReportDefinitions(reportId, definitions, reportRows, row, rowIndex);
          rowIndex = 6;
          UpdateReportDefinitions(reportId, definitions, reportRows, row, rowIndex);

          if (row["1020"].Replace(reportId, string.Empty).Trim().Equals("_MASTER"))
          {
            definitions.PageWidht = short.Parse(row["1054"]);
            definitions.PageFormat = row["1031"].Substring(0, 4).Trim();
            definitions.HeaderEqual = row["1055"].Equals("E") ? true : false;
            definitions.FootEqual = row["1056"].Equals("E") ? true : false;
            definitions.FootFixed = row["1059"].Equals("X") ? true : false;
          }

          if (row["1020"].Replace(reportId, string.Empty).Trim().Equals("_OUTER1"))
          {
            definitions.ExtraLine1 = short.Parse(row["1054"]);
            definitions.ExtraLine2 = short.Parse(row["1052"]);
            definitions.ExtraLine3 = short.Parse(row["1051"]);
            definitions.ExtraLine4 = short.Parse(row["1059"]);
          }
          if (row["1020"].Replace(reportId, string.Empty).Trim().Equals("_OUTER2"))
          {
            definitions.ExtraLine5 = short.Parse(row["1054"]);
            definitions.ExtraLine6 = short.Parse(row["1052"]);
            definitions.ExtraLine7 = short.Parse(row["1051"]);
            definitions.ExtraLine8 = short.Parse(row["1059"]);
          }

          if (row["1020"].Replace(reportId, string.Empty).Trim().Equals("_SEGMENT"))
          {
            definitions.StartHeader1 = short.Parse(row["1053"]);
            definitions.StartHeader2 = short.Parse(row["1055"]);
            definitions.StartFoot1 = short.Parse(row["1058"]);
            definitions.StartFoot2 = short.Parse(row["1060"]);
            definitions.LengthHeader1 = short.Parse(row["1054"]);
            definitions.LengthHeader2 = short.Parse(row["1052"]);
            definitions.LengthFoot1 = short.Parse(row["1051"]);
            definitions.LengthFoot2 = short.Parse(row["1059"]);
          }

          if (row["1020"].Replace(reportId, string.Empty).Trim().StartsWith("#"))
          {
            ReportFont font = new ReportFont()
            {
              GarpName = row["1020"].Replace(reportId, string.Empty).Substring(1).Trim()
              ,FontName = row["1030"]
              ,Size = int.Parse(row["1051"].Trim())
              ,Bold = row["1053"].Trim().Equals("J") ? true : false
              ,Italic = row["1055"].Equals("K") ? true : false
            };

            definitions.reportFont.Add(font);
          }
        }

        await ds.Next();
      }

      if (Callback != null)
      {
        // reportRows counts buffered rows, not table fetches.
        _message = "Text Layout " + reportRows + " ready";
        Callback(ref _message);
      }

			List<string> fontKeys = new List<string>(50){"1080","1081","1082","1083","1084","1085","1086","1087"
				,"1097"
				,"_MASTER","_OUTER1","_OUTER2","_SEGMENT","_GARP"
				,"1070","1090","#","1091"
				,"1074","1063","1011","1012","1013","1014","1015"
				,"1032","1071","1033","1072","1016","1017","1018","1019","1020","1021","1022","1023","1029"
				,"1043","1036","1034","1037","1038","1039","1040","1041","1042"
				,"1047"};

			string fontName = string.Empty;
			string fontSize = string.Empty;

      // Same 48-key font package as in GetReportAsync, built from single Find calls and not from
      // the buffer.
      foreach (string fontKey in fontKeys){
        fontName = string.Empty;
        fontSize = string.Empty;
        ds.SetRange(string.Empty, string.Empty);
        bool Found = await ds.Find(reportId + "#" + fontKey).ConfigureAwait(true);
        if (Found)
        {
          if (!string.IsNullOrEmpty(ds.GetFieldByName("1030").Value()))
          {
            fontName = ds.GetFieldByName("1030").Value();
          }
          if(!string.IsNullOrEmpty(ds.GetFieldByName("1031").Value())){
						fontSize = ds.GetFieldByName("1031").Value();
					}
				}
        definitions.TextPackage += fontName.PadRight(35) + fontSize.PadRight(35);
      }
			// Font align 35 positions

      try{
        await ds.Find(reportId + "_OUTER1").ConfigureAwait(true);
        definitions.PageOrientation = ds.GetFieldByName("1073").Value();
      } catch {}

      try{
        await ds.Find(reportId + "_OUTER2").ConfigureAwait(true);
        definitions.PageBackgrundImage1 = ds.GetFieldByName("1030").Value().PadRight(35, ' ').Substring(0, 30).Trim();
        definitions.PageBackgrundImage2 = ds.GetFieldByName("1031").Value().PadRight(35, ' ').Substring(0, 30).Trim();
      } catch {}

      return definitions;
    }

    public async Task<bool> RunReportAsync(string reportId, Dictionary<string, string> dialogs, string fileName, string from, string to, bool appendFile, string date, string intervalFile){
      if (!appendFile && File.Exists(fileName)) {
        File.Delete(fileName);
      }
      return false;
    }

    /// <summary>
    /// Runs the report in 'I' mode to collect the dialog questions. It returns each dialog key with
    /// the value that was sent back.
    /// </summary>
    public async Task<List<KeyValuePair<string,string>>> GetReportDialogAsync(string reportId){

			List<KeyValuePair<string,string>> definitions = new List<KeyValuePair<string,string>>();
      int[] cells = new int[0];
      int breakCell = 0;
      string from = string.Empty;
      string to = string.Empty;
      string date = string.Empty;
      bool previewData = false;

      Dictionary<string,string> dialogs = new Dictionary<string, string>();

      try {
        // Ten arguments with a string fifth select the private overload, which returns the raw
        // JSON string.
        string raw = await RawReportAsync(reportId, dialogs, cells, breakCell, "I", from, to, date, previewData, "").ConfigureAwait(true);

        // Any failure, including bad JSON, leaves the empty list in place.
        definitions = JsonSerializer.Deserialize<List<KeyValuePair<string,string>>>(raw);
      } catch{}

      return definitions;
    }

    /// <summary>
    /// Runs the report in 'Z' mode. It turns the JSON into lines, each a list of (cell, text)
    /// pairs. Any failure returns an empty list.
    /// </summary>
    public async Task<List<List<KeyValuePair<int, string>>>> RawReportAsync(string reportId, Dictionary<string, string> dialogs, int[] cells, int breakCell, string from = "", string to = "", string date = "", bool previewData = false, string intervalFile = "")
    {
      var lines = new List<List<KeyValuePair<int, string>>>();
      try
      {
        string raw = await RawReportAsync(reportId, dialogs, cells, breakCell, "Z", from, to, date, previewData, intervalFile)
            .ConfigureAwait(true);
        lines = JsonSerializer.Deserialize<List<List<KeyValuePair<int, string>>>>(raw);
      }
      catch {
      }
      return lines;
    }

    /// <summary>
    /// Builds one definition from the current dataset row and adds it to reportDef. Source 0 reads
    /// text field 1070 and groups 10301..10306 / 10401..10406. Any positive Source reads 1090 and
    /// shifts the group numbers by Source.
    /// </summary>
    private static ReportDefinition ReportsDefinitionRow(string reportId, ReportDefinitions reportDef, int rowIndex, GarpDataSet ds, int Source)
    {
      bool hidden = false;
      bool masterPage = false;
      ReportGenerator.ReportDefinition row = new ReportGenerator.ReportDefinition();

      string isTarget = "1070";
      if (Source > 0) isTarget = "1090";

      string rowText = string.Empty;
      string rowFlags1 = string.Empty;
      string rowFlags2 = string.Empty;
      string rowFlags3 = string.Empty;
      string rowFlags4 = string.Empty;
      string rowFlags5 = string.Empty;
      string rowFlags6 = string.Empty;

      if (!string.IsNullOrEmpty(ds.GetFieldByName(isTarget).Value()))
      {
        rowText = ds.GetFieldByName(isTarget).Value();
      }
      // Field names are built by joining strings. For example, Source 6 turns 1 + 6 into "10407",
      // and 6 + 6 into "104012".
      if (!string.IsNullOrEmpty(ds.GetFieldByName("1040" + (1 + Source).ToString()).Value()))
      {
        rowFlags1 = ds.GetFieldByName("1040" + (1 + Source).ToString()).Value().Trim();
      }
      if (!string.IsNullOrEmpty(ds.GetFieldByName("1040" + (2 + Source).ToString()).Value()))
      {
        rowFlags2 = ds.GetFieldByName("1040" + (2 + Source).ToString()).Value().Trim();
      }
      if (!string.IsNullOrEmpty(ds.GetFieldByName("1040" + (3 + Source).ToString()).Value()))
      {
        rowFlags3 = ds.GetFieldByName("1040" + (3 + Source).ToString()).Value().Trim();
      }
      if (!string.IsNullOrEmpty(ds.GetFieldByName("1040" + (4 + Source).ToString()).Value()))
      {
        rowFlags4 = ds.GetFieldByName("1040" + (4 + Source).ToString()).Value().Trim();
      }
      if (!string.IsNullOrEmpty(ds.GetFieldByName("1040" + (5 + Source).ToString()).Value()))
      {
        rowFlags5 = ds.GetFieldByName("1040" + (5 + Source).ToString()).Value().Trim();
      }
      if (!string.IsNullOrEmpty(ds.GetFieldByName("1040" + (6 + Source).ToString()).Value()))
      {
        rowFlags6 = ds.GetFieldByName("1040" + (6 + Source).ToString()).Value().Trim();
      }


      // The text is padded to 40 first, so the Substring calls never throw. Font is the character
      // at 30, Terms the one at 31, and Source everything from 33 on. A 10-character text gives a
      // blank Font, a blank Terms and a blank Source.
      row = new ReportGenerator.ReportDefinition()
      {
        KEY = ds.GetFieldByName("1020").Value().Trim()
        ,
        Font = rowText.PadRight(40).Substring(30, 1)
        ,
        Terms = rowText.PadRight(40).Substring(31, 1)
        ,
        Source = rowText.PadRight(40).Substring(33)
        ,
        TXT = rowText
        ,
        KD3 = rowFlags3
        ,
        CELL = rowIndex
        ,
        FX3 = ds.GetFieldByName("1030" + (3 + Source).ToString()).Value().Trim()
        ,
        FX5 = ds.GetFieldByName("1030" + (5 + Source).ToString()).Value().Trim()
        ,
        FX4 = ds.GetFieldByName("1030" + (4 + Source).ToString()).Value().Trim()
        ,
        KD1 = rowFlags1
        ,
        KD2 = rowFlags2
        ,
        KD4 = rowFlags4
        ,
        KD5 = rowFlags5
        ,
        KD6 = rowFlags6
        ,
        FX1 = ds.GetFieldByName("1030" + (1 + Source).ToString()).Value().Trim()
        ,
        FX2 = ds.GetFieldByName("1030" + (2 + Source).ToString()).Value().Trim()
        ,
        FX6 = ds.GetFieldByName("1030" + (6 + Source).ToString()).Value().Trim()
      };


      hidden = false;

      if (row.KEY.Trim().Equals(reportId.Trim() + "_MASTER")) masterPage = true;

      // A KD3 code from this set marks the row as hidden. Any other code, including an empty one,
      // leaves it shown.
      if (row.KD3.Equals("P")) hidden = true;
      if (row.KD3.Equals("Y")) hidden = true;
      if (row.KD3.Equals("T")) hidden = true;
      if (row.KD3.Equals("S")) hidden = true;
      if (row.KD3.Equals("3")) hidden = true;
      if (row.KD3.Equals("R")) hidden = true;
      if (row.KD3.Equals("4")) hidden = true;
      if (row.KD3.Equals("5")) hidden = true;
      if (row.KD3.Equals("7")) hidden = true;
      if (row.KD3.Equals("9")) hidden = true;
      if (row.KD3.Equals("D")) hidden = true;
      if (row.KD3.Equals("X")) hidden = true;

      // These checks run last and override the codes. A blank Source, a "0" in FX3, FX4 or FX5, or
      // the report's _MASTER row always ends with hidden false.
      if (row.Source.Trim().Equals(string.Empty)) hidden = false;
      if (row.FX3.Trim().Equals("0")) hidden = false;
      if (row.FX4.Equals("0")) hidden = false;
      if (row.FX5.Equals("0")) hidden = false;
      if (masterPage) hidden = false;

      // VISIBLE gets the hidden value exactly as computed, so it is true for the flagged rows.
      row.VISIBLE = hidden;

      reportDef.reportDefinition.Add(row);

      return row;
    }

    /// <summary>
    /// Same rules as the dataset overload, but reads from a buffered row. A field missing from the
    /// dictionary throws KeyNotFoundException rather than giving an empty value.
    /// </summary>
    private static ReportDefinition ReportsDefinitionRow(string reportId, ReportDefinitions reportDef, int rowIndex, System.Collections.Generic.Dictionary<string,string> rowData, int Source)
    {
      bool hidden = false;
      bool masterPage = false;
      ReportGenerator.ReportDefinition row = new ReportGenerator.ReportDefinition();

      string isTarget = "1070";
      if (Source > 0) isTarget = "1090";

      string rowText = string.Empty;
      string rowFlags1 = string.Empty;
      string rowFlags2 = string.Empty;
      string rowFlags3 = string.Empty;
      string rowFlags4 = string.Empty;
      string rowFlags5 = string.Empty;
      string rowFlags6 = string.Empty;

      if (!string.IsNullOrEmpty(rowData[isTarget]))
      {
        rowText = rowData[isTarget];
      }
      if (!string.IsNullOrEmpty(rowData["1040" + (1 + Source).ToString()]))
      {
        rowFlags1 = rowData["1040" + (1 + Source).ToString()].Trim();
      }
      if (!string.IsNullOrEmpty(rowData["1040" + (2 + Source).ToString()]))
      {
        rowFlags2 = rowData["1040" + (2 + Source).ToString()].Trim();
      }
      if (!string.IsNullOrEmpty(rowData["1040" + (3 + Source).ToString()]))
      {
        rowFlags3 = rowData["1040" + (3 + Source).ToString()].Trim();
      }
      if (!string.IsNullOrEmpty(rowData["1040" + (4 + Source).ToString()]))
      {
        rowFlags4 = rowData["1040" + (4 + Source).ToString()].Trim();
      }
      if (!string.IsNullOrEmpty(rowData["1040" + (5 + Source).ToString()]))
      {
        rowFlags5 = rowData["1040" + (5 + Source).ToString()].Trim();
      }
      if (!string.IsNullOrEmpty(rowData["1040" + (6 + Source).ToString()]))
      {
        rowFlags6 = rowData["1040" + (6 + Source).ToString()].Trim();
      }

      row = new ReportGenerator.ReportDefinition()
      {
        KEY = rowData["1020"].Trim()
        ,
        Font = rowText.PadRight(40).Substring(30, 1)
        ,
        Terms = rowText.PadRight(40).Substring(31, 1)
        ,
        Source = rowText.PadRight(40).Substring(33)
        ,
        TXT = rowText
        ,
        KD3 = rowFlags3
        ,
        CELL = rowIndex
        ,
        FX3 = rowData["1030" + (3 + Source).ToString()].Trim()
        ,
        FX5 = rowData["1030" + (5 + Source).ToString()].Trim()
        ,
        FX4 = rowData["1030" + (4 + Source).ToString()].Trim()
        ,
        KD1 = rowFlags1
        ,
        KD2 = rowFlags2
        ,
        KD4 = rowFlags4
        ,
        KD5 = rowFlags5
        ,
        KD6 = rowFlags6
        ,
        FX1 = rowData["1030" + (1 + Source).ToString()].Trim()
        ,
        FX2 = rowData["1030" + (2 + Source).ToString()].Trim()
        ,
        FX6 = rowData["1030" + (6 + Source).ToString()].Trim()
      };


      hidden = false;

      if (row.KEY.Trim().Equals(reportId.Trim() + "_MASTER")) masterPage = true;

      if (row.KD3.Equals("P")) hidden = true;
      if (row.KD3.Equals("Y")) hidden = true;
      if (row.KD3.Equals("T")) hidden = true;
      if (row.KD3.Equals("S")) hidden = true;
      if (row.KD3.Equals("3")) hidden = true;
      if (row.KD3.Equals("R")) hidden = true;
      if (row.KD3.Equals("4")) hidden = true;
      if (row.KD3.Equals("5")) hidden = true;
      if (row.KD3.Equals("7")) hidden = true;
      if (row.KD3.Equals("9")) hidden = true;
      if (row.KD3.Equals("D")) hidden = true;
      if (row.KD3.Equals("X")) hidden = true;

      if (row.Source.Trim().Equals(string.Empty)) hidden = false;
      if (row.FX3.Trim().Equals("0")) hidden = false;
      if (row.FX4.Equals("0")) hidden = false;
      if (row.FX5.Equals("0")) hidden = false;
      if (masterPage) hidden = false;

      row.VISIBLE = hidden;

      reportDef.reportDefinition.Add(row);

      return row;
    }

    /// <summary>
    /// Carries out one full report run on the server and returns the JSON from
    /// runTheReportDefinitionRawAsync. Any exception is dropped, the remaining steps are skipped
    /// and an empty string is returned. A failure after the temp file exists also skips the delete.
    /// </summary>
    private async Task<string> RawReportAsync(string reportId, Dictionary<string,string> dialogs, int[] cells, int breakCell, string direction, string from="", string to="", string date="", bool previewData=false, string intervalFile="")
    {
      string data = string.Empty;
      try
      {
        string fileName = string.Empty;
        char language = ' ';
        byte[] descriptionRecord = new byte[11500];
        byte[] selectionRecord = new byte[11500];
        byte[] formatRecord = new byte[11500];

        // Only PageFormat is used from the layout, to ask for the printer id.
        ReportDefinitions definitions = await GetReportAsync(reportId, false).ConfigureAwait(true);

        // The three reads send the same report name, differing only in the record type 'D', 'S' or
        // 'F'. fileName is still empty at this point.
        descriptionRecord = await readTheReportDefinitionAsync('D', reportId, fileName, descriptionRecord, language).ConfigureAwait(true);
        selectionRecord = await readTheReportDefinitionAsync('S', reportId, fileName, selectionRecord, language).ConfigureAwait(true);
        formatRecord = await readTheReportDefinitionAsync('F', reportId, fileName, formatRecord, language).ConfigureAwait(true);

        char printerId = await GetprinterIDAsync(definitions.PageFormat, _socket.guid).ConfigureAwait(true);

        // Byte 56 of the description is set to 'T', or to 'D' when the printer id is 'D'. This
        // happens only when the reply was longer than 244 bytes.
        if (descriptionRecord.Length > 244) descriptionRecord[56] = System.Convert.ToByte('T');
        if (printerId.Equals('D') && descriptionRecord.Length > 244) descriptionRecord[56] = System.Convert.ToByte('D');

        // The temp name gets the D and S records and becomes the target of the run and the delete.
        fileName = await tempfileTheReportExecutionAsync().ConfigureAwait(true);

        await memorizeTheReportDefinitionAsync('D', fileName, descriptionRecord, language).ConfigureAwait(true);

        // One zero byte is added, so the zero that HPK005.SetFromRow puts on its copy's last byte
        // lands on this extra byte and not on the selection data.
        byte[] ntext = new byte[selectionRecord.Length + 1];
        selectionRecord.CopyTo(ntext, 0);
        ntext[ntext.Length - 1] = (byte)0;
        selectionRecord = ntext;

        // Same 'T'/'D' choice as for the description, at byte 740, when the extended record is
        // longer than 928 bytes.
        if (selectionRecord.Length > 928) selectionRecord[740] = System.Convert.ToByte('T');
        if (printerId.Equals('D') && selectionRecord.Length > 928) selectionRecord[740] = System.Convert.ToByte('D');

        // From is padded with spaces and to with 'Ö', to 20 characters each. Only the first 20 are
        // written. For example, from "100" fills bytes 805..807 and spaces fill 808..824.
        from = from.PadRight(20, ' ');
        to = to.PadRight(20, 'Ö');
        for (int i = 0; i < 20; i++)
        {
          selectionRecord[805 + i] = System.Convert.ToByte(from[i]);
          selectionRecord[825 + i] = System.Convert.ToByte(to[i]);
        }
        // An interval file takes the place of both bounds: its 40 characters overwrite bytes
        // 805..844.
        if (!string.IsNullOrEmpty(intervalFile))
        {
          intervalFile = intervalFile.PadRight(40, ' ');
          for (int i = 0; i < 40; i++)
          {
            selectionRecord[805 + i] = System.Convert.ToByte(intervalFile[i]);
          }
        }
        // The date is copied at byte 620 at its full length, with no padding or cut.
        if (!string.IsNullOrEmpty(date))
        {
          for (int i = 0; i < date.Length; i++)
          {
            selectionRecord[620 + i] = System.Convert.ToByte(date[i]);
          }
        }

        await memorizeTheReportDefinitionAsync('S', fileName, selectionRecord, language).ConfigureAwait(true);
        await writeTheReportDefinitionAsync('F', reportId, fileName, language).ConfigureAwait(true);

        // direction[0] becomes the package's si0Fn3 and also picks which list the result
        // serializes ('I' for dialogs, otherwise lines).
        data = await runTheReportDefinitionRawAsync('F', reportId, fileName, dialogs, cells, breakCell, direction[0], previewData)
                          .ConfigureAwait(true);
        await deleteTheReportDefinitionAsync(' ', string.Empty, fileName).ConfigureAwait(true); 
        if (Callback != null)
        {
          _message = "Report ready";
          Callback(ref _message);
        }
      }
      catch (Exception)
      {
      }
      // Empty when any step threw before the run finished.
      return data;
    }

    /// <summary>
    /// Asks the server for a temp name and returns the 128 TID bytes decoded. A failed transaction
    /// is dropped, and whatever TID holds is decoded and returned.
    /// </summary>
    public async Task<string> tempfileTheReportExecutionAsync()
    {
      string tempFileName = string.Empty;

      HPK00C usage = new HPK00C();
      usage.si0Fn1 = System.Convert.ToByte('F');
      usage.si0Fn2 = System.Convert.ToByte('R');
      usage.si0Fn3 = System.Convert.ToByte('T');
      usage.si0Fn4 = 0x20;
      usage.SetCompany(_company);

      try
      {
        await _socket.TransactAsync(usage, usage).ConfigureAwait(true);
      }
      catch (Exception)
      {
      }

      tempFileName = usage.GetTID();
      return tempFileName;
    }

    /// <summary>
    /// Reads one report record of type typeOfMission ('D', 'S' or 'F') for report. It returns the
    /// bytes the reply gave in Rest. On a failed transaction it returns Rest as it stood before the
    /// call.
    /// </summary>
    public async Task<byte[]> readTheReportDefinitionAsync(char typeOfMission, string report, string fileName, byte[] data, char language)
    {
      HPK000 usage = new HPK000();
      usage.si0Fn1 = System.Convert.ToByte('F');
      usage.si0Fn2 = System.Convert.ToByte('R');
      usage.si0Fn3 = System.Convert.ToByte('R');
      usage.si0Fn4 = 0x20;
      usage.FunKod = System.Convert.ToByte(typeOfMission);
      usage.Settxt(report);
      usage.compNetto = System.Convert.ToByte(language);
      usage.plFormat = System.Convert.ToByte('P');
      usage.Flag1 = 0x20;
      usage.Flag2 = 0x00;
      usage.SetTitle(report);
      // The 31218-byte buffer for 'D' is returned only if the transaction fails. A read reply
      // replaces Rest with its own length.
      if (typeOfMission.Equals('D')) usage.Rest = new byte[31218];
      // data must be at most 11500 bytes, or Array.Copy throws before any transaction.
      usage.SetFromRow(data);
      usage.SetCompany(_company);
      try
      {
        await _socket.TransactAsync(usage, usage).ConfigureAwait(true);
      }
      catch (Exception) { }
      return usage.GetFromRow();
    }
    /// <summary>
    /// Stores data under the temp fileName as record type typeOfMission. It returns false only when
    /// the transaction throws.
    /// </summary>
    public async Task<bool> memorizeTheReportDefinitionAsync(char typeOfMission, string fileName, byte[] data, char language)
    {
      bool result = true;
      HPK005 usage = new HPK005();
      usage.si0Fn1 = System.Convert.ToByte('F');
      usage.si0Fn2 = System.Convert.ToByte('R');
      usage.si0Fn3 = System.Convert.ToByte('M');
      usage.si0Fn4 = 0x20;
      usage.FunKod = System.Convert.ToByte(typeOfMission);
      usage.SetTID(fileName);
      usage.SetCompany(_company);
      usage.flag1 = System.Convert.ToByte(language);
      usage.flag2 = System.Convert.ToByte(' ');
      // Both branches end in SetFromRow, which resizes Rest and resets lenRest and si0Lgd from
      // data. The 'D' branch ends with the same package state as the other.
      if (typeOfMission.Equals('D'))
      {
        usage.Rest = new byte[data.Length];
        usage.lenRest = data.Length;
        usage.SetFromRow(data);
      }
      else
      {
        usage.SetFromRow(data);
      }
      try
      {
        await _socket.TransactAsync(usage, usage).ConfigureAwait(true);
      }
      catch (Exception) { result = false; }
      return result;
    }

    /// <summary>
    /// Asks the server to write record type typeOfMission of report into the temp file. It returns
    /// false only when the transaction throws.
    /// </summary>
    public async Task<bool> writeTheReportDefinitionAsync(char typeOfMission, string report, string fileName, char language)
    {
      bool result = true;
      HPK001 usage = new HPK001();
      usage.si0Fn1 = System.Convert.ToByte('F');
      usage.si0Fn2 = System.Convert.ToByte('R');
      usage.si0Fn3 = System.Convert.ToByte('W');
      usage.si0Fn4 = 0x20;
      usage.funktion = System.Convert.ToByte(typeOfMission);
      usage.Settxt(report);
      usage.compNetto = System.Convert.ToByte(language);
      usage.plFormat = System.Convert.ToByte('P');
      usage.Flag1 = 0x20;
      usage.Flag2 = 0x00;
      usage.SetCompany(_company);
      usage.SetTID(fileName);
      try
      {
        await _socket.TransactAsync(usage, usage).ConfigureAwait(true); 
      }
      catch (Exception) { result = false; }
      return result;
    }
    /// <summary>
    /// Deletes the temp file. RawReportAsync calls it with a blank type and an empty report, so
    /// only the TID names what to delete.
    /// </summary>
    public async Task<bool> deleteTheReportDefinitionAsync(char typeOfMission, string report, string fileName)
    {
      bool result = true;
      HPK004 usage = new HPK004();
      usage.si0Fn1 = System.Convert.ToByte('F');
      usage.si0Fn2 = System.Convert.ToByte('R');
      usage.si0Fn3 = System.Convert.ToByte('D');
      usage.si0Fn4 = 0x20;
      usage.funktion = System.Convert.ToByte(typeOfMission);
      usage.Settxt(report);
      usage.flag1 = 0x20;
      usage.flag2 = System.Convert.ToByte('P');
      usage.flag3 = 0x20;
      usage.flag4 = 0x00;
      usage.SetCompany(_company);
      usage.SetTID(fileName);
      try
      {
        await _socket.TransactAsync(usage, usage).ConfigureAwait(true); 
      }
      catch (Exception) { result = false; }
      return result;
    }

    /// <summary>
    /// Starts the run and then answers the server turn by turn until GetRetkod turns false or a
    /// transaction throws. Dialog prompts are answered from dialogs, and cell records are gathered
    /// into lines split at breakCell. Only cells listed in cells are kept.
    /// </summary>
    public async Task<string> runTheReportDefinitionRawAsync(char typeOfMission, string report, string fileName, Dictionary<string, string> dialogs, int[] cells, int breakCell, char runMethod, bool previewData = false)
    {
      string data = string.Empty;
      bool sendReply = true;
      var lines = new List<List<KeyValuePair<int, string>>>();
      List<KeyValuePair<int, string>> line = null;
      var dialogLines = new List<KeyValuePair<string, string>>();

      HPK003 usage = new HPK003();
      usage.si0Fn1 = System.Convert.ToByte('F');
      usage.si0Fn2 = System.Convert.ToByte('R');
      usage.si0Fn3 = System.Convert.ToByte(runMethod);
      usage.funktion = System.Convert.ToByte(typeOfMission);
      usage.Settxt(report);
      usage.flag1 = 0x20;
      usage.flag2 = System.Convert.ToByte('P');
      usage.flag3 = 0x20;
      usage.flag4 = 0x00;
      usage.SetCompany(_company);
      usage.SetTID(fileName);

      try
      {
        // The first reply decides whether the loop runs at all. An error return code or 'X' in
        // si0Fn4 skips it and returns empty JSON.
        await _socket.TransactAsync(usage, usage).ConfigureAwait(true);

        while (usage.GetRetkod())
        {
          // Reset on every turn, so only a dialog answer goes out in 'Q' mode and all other
          // replies are sent with the full fixed part.
          usage.funktion = System.Convert.ToByte(typeOfMission);
          // An 'L','?' header is a dialog prompt. The answer reuses the received Record and sends
          // it back with si0Fn3/si0Fn4 set to 'I'.
          if (usage.si0Fn1.Equals(System.Convert.ToByte('L')) && usage.si0Fn2.Equals(System.Convert.ToByte('?')))
          {
            usage.si0Fn1 = System.Convert.ToByte('L');
            usage.si0Fn2 = System.Convert.ToByte('?');
            usage.si0Fn3 = System.Convert.ToByte('I');
            usage.si0Fn4 = System.Convert.ToByte('I');
            usage.funktion = System.Convert.ToByte('Q');
            usage.Record[0] = System.Convert.ToByte('B');

            string key = string.Empty;
            string value = string.Empty;
            byte[] nbytes = new byte[20];
            // Bytes 20..39 hold the dialog key, trimmed after decoding.
            System.Array.Copy(usage.Record, 20, nbytes, 0, 20);
            key = Utils.Cp850Encoding.GetString(nbytes).Trim();

            // Everything from byte 41 to the end is the current value. Its length sets the space
            // for the answer.
            nbytes = new byte[usage.Record.Length - 41];
            System.Array.Copy(usage.Record, 41, nbytes, 0, usage.Record.Length-41);
            value = Utils.Cp850Encoding.GetString(nbytes);

            string dialogValue = string.Empty;

            // With no match in dialogs, the value the server sent goes back as it came.
            if (dialogs.TryGetValue(key, out dialogValue))
            {
              value = dialogValue;
            }

            // The answer is written into a buffer of the same length and copied back at 41, so
            // Record keeps its size.
            usage.FillBlankRight(value, nbytes);
            System.Array.Copy(nbytes, 0, usage.Record, 41, nbytes.Length);
            sendReply = true;
            dialogLines.Add(new KeyValuePair<string, string>(key, value));
          }
          else if(usage.si0Fn1.Equals(System.Convert.ToByte('S')))
          {
            // An 'S' reply is not echoed. The next turn passes null as the request and only reads
            // into usage.
            sendReply = false;
          }
          else
          {
            // Any other reply is a row of cells. The record is read little-endian from its start.
            using (MemoryStream ms = new MemoryStream(usage.Record))
            {
              using (BinaryReader reader = new BinaryReader(ms, Utils.Cp850Encoding))
              {

                // 18 header bytes are skipped, then the short before the entries is read as the
                // count.
                reader.ReadBytes(3);
                reader.ReadBytes(1);
                reader.ReadInt16();
                reader.ReadBytes(1);
                reader.ReadBytes(11);
                short ant = reader.ReadInt16();

                // Reads ant - 1 entries, each 10 bytes plus its text. A short Record makes
                // ReadInt16 throw EndOfStreamException, which ends the whole loop through the
                // outer catch.
                for (int i = 0; i < ant - 1; i++)
                {
                  short cell = reader.ReadInt16();
                  short l_kod = reader.ReadInt16();
                  short l1 = reader.ReadInt16();
                  byte l1b = reader.ReadByte();
                  byte l1bb = reader.ReadByte();
                  short textLength = reader.ReadInt16();
                  byte[] bytes = reader.ReadBytes(textLength);
                  string cellText = Utils.Cp850Encoding.GetString(bytes);

                  // Cells not listed in cells are read past and dropped.
                  if (Array.IndexOf(cells, (int)cell) > -1)
                  {
                    // The break cell closes the open line and starts a new one. For example, with
                    // cells {1,2,3} and breakCell 1, cell order 1,2,3,1,2 gives [1,2,3], and then
                    // [1,2] when the loop ends.
                    if (cell == breakCell)
                    {
                      if (line != null)
                      {
                        lines.Add(line);
                        // Only the first 15 finished lines are sent to Callback as previews.
                        if (Callback != null && lines.Count <= 15)
                        {
                          _message = "Preview " + JsonSerializer.Serialize(line);
                          Callback(ref _message);
                        }
                      }
                      line = new List<KeyValuePair<int, string>>();
                    }
                    if (line == null)
                    {
                      line = new List<KeyValuePair<int, string>>();
                    }
                    line.Add(new KeyValuePair<int, string>(cell, cellText));
                  }
                }
              }
            }
          }

          if (sendReply)
          {
            await _socket.TransactAsync(usage, usage).ConfigureAwait(true);
          }
          else
          {
            await _socket.TransactAsync(null, usage).ConfigureAwait(true);
          }
        }
      }
      catch (Exception ex)
      {
        // Logs the failing method and message. Lines gathered so far are still returned below.
        GarpSocket.ErrorMessage.Add(String.Format("PCDryrun={0}:{1}: {2}", System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message));
        if(Callback != null){
			    _message = "Not possible"+ ex.Message + "please Login again";
			    Callback(ref _message);
			  }
      }
      // The last line has no following break cell, so it is added here.
      if (line != null)
      {
        lines.Add(line);
      }

      if (runMethod.Equals('I'))
      {
        data = JsonSerializer.Serialize(dialogLines);
      }
      else
      {
        data = JsonSerializer.Serialize(lines);
      }
      return data;
    }

    /// <summary>
    /// Asks which printer id goes with pageFormat. It sends the first two characters as paper size
    /// and guid in the 4-byte UserText.
    /// </summary>
    public async Task<char> GetprinterIDAsync(string pageFormat, string guid)
    {
      char printerId = 'S';
      HPK008 usage = new HPK008();
      usage.si0Fn1 = System.Convert.ToByte('F');
      usage.si0Fn2 = System.Convert.ToByte('S');
      usage.SetPaperSize(pageFormat);
      usage.SetTID(guid);
      usage.SetCompany(_company);
      try
      {
        await _socket.TransactAsync(usage, usage).ConfigureAwait(true);
        // Stays 'S' only when the transaction throws. A reply with no body gives '\0'.
        printerId = usage.GetFlag();
      }
      catch { }
      return printerId;
    }
	}
}
