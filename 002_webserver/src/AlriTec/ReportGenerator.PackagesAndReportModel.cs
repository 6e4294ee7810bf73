/*
 * Defines the binary packages that ReportGenerator writes to and reads from a stream, plus the
 * plain classes that hold report models, dialogs, columns and page definitions. Each package
 * extends HeaderPackage: WriteObject lets the base write first and then appends its own fields in
 * a fixed order, and ReadObject lets the base read first and then uses the inherited si0Lgd to
 * decide how many body bytes follow. Constructors and the SetData methods grow or reset si0Lgd by
 * the byte size of the body they will write, so the Set methods have to be called before
 * WriteObject for the written bytes and si0Lgd to agree. ReportModel also keeps one static,
 * lock-guarded list shared by every caller in the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using static System.Convert;

namespace AlriTec;

public partial class ReportGenerator : IDisposable
{
    /// <summary>
    /// Sends the 140-byte field block and, on reading, takes back a body whose size comes from
    /// si0Lgd.
    /// </summary>
    private class ReadPackage : HeaderPackage
    {
        public byte Function;

        /// <summary>
        /// Fixed 7 bytes on the wire; SetName fills it through FillBlankRight and never replaces
        /// the array.
        /// </summary>
        public byte[] Name = new byte[7];

        public byte Flag1;

        public byte Flag2;

        public byte Flag3;

        public byte Flag4;

        /// <summary>
        /// Fixed 128 bytes on the wire, filled by SetFileName.
        /// </summary>
        public byte[] FileName = new byte[128];

        public byte[] Data = new byte[11500];

        public byte[] ResponseData = new byte[11500];

        public int DataLength;

        public ReadPackage()
        {
            // Function, Name, four flags and FileName add up to 1 + 7 + 4 + 128 = 140 bytes, the
            // body WriteObject writes after the base part.
            si0Lgd += 140;
        }

        /// <summary>
        /// The order of the writes below is the order of bytes on the wire; moving one shifts every
        /// later field.
        /// </summary>
        public override void WriteObject(BinaryWriter writer)
        {
            base.WriteObject(writer);
            writer.Write(Function);
            writer.Write(Name);
            writer.Write(Flag1);
            writer.Write(Flag2);
            writer.Write(Flag3);
            writer.Write(Flag4);
            writer.Write(FileName);
        }

        public override void ReadObject(BinaryReader reader)
        {
            base.ReadObject(reader);
            // A negative si0Lgd becomes its unsigned 16-bit value: 32768 + (32768 - 1) for -1
            // gives 65535, and -20000 gives 45536.
            int num = si0Lgd;
            if (si0Lgd < 0) num = 32768 + (32768 - si0Lgd * -1);
            // The body is the size minus 48, so a size of 1048 reads 1000 bytes; ReadBytes returns
            // fewer if the stream ends first, and a size below 48 gives a negative count, which
            // makes ReadBytes throw.
            ResponseData = reader.ReadBytes(num - 48);
        }

        public void SetName(string value)
        {
            FillBlankRight(value, Name);
        }

        public void SetFileName(string value)
        {
            FillBlankRight(value, FileName);
        }

        public void SetData(byte[] data)
        {
            // Copies into the fixed 11500-byte buffer: longer input makes Array.Copy throw
            // ArgumentException, shorter input leaves the rest of the buffer as it was, and null
            // throws.
            Array.Copy(data, Data, data.Length);
        }

        public byte[] GetResponseData()
        {
            return ResponseData;
        }

        public override string toString()
        {
            return a.ho.잿();
        }
    }

    /// <summary>
    /// Its body is the 140-byte field block followed by all of Data, so si0Lgd has to follow Data's
    /// length.
    /// </summary>
    private class WritePackage : HeaderPackage
    {
        public byte Function;

        public byte[] Name = new byte[7];

        /// <summary>
        /// 32 is the ASCII code for a space; all four flags start with it.
        /// </summary>
        public byte Flag1 = 32;

        public byte Flag2 = 32;

        public byte Flag3 = 32;

        public byte Flag4 = 32;

        public byte[] FileName = new byte[128];

        public byte[] Data = new byte[11500];

        /// <summary>
        /// Starts equal to Data's initial size; SetFixedLengthData sizes its buffer by this value,
        /// and SetData changes it.
        /// </summary>
        public int DataLength = 11500;

        public WritePackage()
        {
            // Adds the 140 field bytes and then the default 11500 data bytes; both casts cut the
            // sum to 16 bits, so a starting value above 21127 would wrap to negative.
            var num = (short)(si0Lgd + 140);
            si0Lgd = (short)(num + DataLength);
        }

        public override void WriteObject(BinaryWriter writer)
        {
            base.WriteObject(writer);
            writer.Write(Function);
            writer.Write(Name);
            writer.Write(Flag1);
            writer.Write(Flag2);
            writer.Write(Flag3);
            writer.Write(Flag4);
            writer.Write(FileName);
            // Writes every byte of Data, so Data's length, not DataLength, sets how many body
            // bytes go out.
            writer.Write(Data);
        }

        public override void ReadObject(BinaryReader reader)
        {
            base.ReadObject(reader);
            if (si0Lgd < 0) si0Lgd = (short)(32768 - si0Lgd * -1 + 32767);
        }

        public void SetName(string value)
        {
            FillBlankRight(value, Name);
        }

        public void SetFileName(string value)
        {
            FillBlankRight(value, FileName);
        }

        public void SetData(byte[] data)
        {
            // Copies into a new array of the same length and sets its last byte to 0, so the
            // caller's array is untouched; a 5-byte input keeps 4 of its bytes plus a zero, and an
            // empty array throws on array[^1].
            var array = new byte[data.Length];
            data.CopyTo(array, 0);
            array[^1] = 0;
            data = array;
            Data = new byte[array.Length];
            Array.Copy(data, Data, data.Length);
            DataLength = data.Length;
            // 188 is the 48 bytes the read methods subtract plus the 140 field bytes; a 5-byte
            // input gives 193.
            si0Lgd = (short)(188 + DataLength);
        }

        /// <summary>
        /// The buffer is DataLength bytes (11500 unless SetData changed it): shorter input is
        /// zero-padded, longer input makes CopyTo throw ArgumentException, and an input exactly
        /// DataLength long loses its last byte to the forced 0.
        /// </summary>
        public void SetFixedLengthData(byte[] data)
        {
            var array = new byte[DataLength];
            data.CopyTo(array, 0);
            array[^1] = 0;
            data = array;
            Data = new byte[DataLength];
            Array.Copy(data, Data, data.Length);
            si0Lgd = (short)(188 + DataLength);
        }

        public override string toString()
        {
            return a.ho.잿();
        }
    }

    /// <summary>
    /// Sends the 140-byte field block and reads a 128-byte response right after the base part.
    /// </summary>
    private class QueryPackage : HeaderPackage
    {
        public byte Function;

        public byte[] Name = new byte[7];

        public byte Flag1 = 32;

        public byte Flag2 = 32;

        public byte Flag3 = 32;

        public byte Flag4 = 32;

        public byte[] FileName = new byte[128];

        public byte[] Response = new byte[128];

        public QueryPackage()
        {
            si0Lgd += 140;
        }

        public override void WriteObject(BinaryWriter writer)
        {
            base.WriteObject(writer);
            writer.Write(Function);
            writer.Write(Name);
            writer.Write(Flag1);
            writer.Write(Flag2);
            writer.Write(Flag3);
            writer.Write(Flag4);
            writer.Write(FileName);
        }

        public override void ReadObject(BinaryReader reader)
        {
            base.ReadObject(reader);
            // ReadBytes returns fewer than 128 bytes if the stream ends early, so Response can be
            // shorter than its initial size.
            Response = reader.ReadBytes(Response.Length);
        }

        public void SetName(string value)
        {
            FillBlankRight(value, Name);
        }

        public void SetFileName(string value)
        {
            FillBlankRight(value, FileName);
        }

        public string GetResponseText()
        {
            // Decodes every byte of Response with Utils.Cp850Encoding, so any trailing padding
            // bytes become characters in the result.
            return Utils.Cp850Encoding.GetString(Response);
        }

        public override string toString()
        {
            return a.ho.잿();
        }
    }

    private class DataPackage : HeaderPackage
    {
        public byte Function;

        public byte[] Name = new byte[7];

        /// <summary>
        /// Convert.ToByte turns ' ' into 32 and 'P' into 80, so the flags go out as 32, 80, 32 and
        /// 32.
        /// </summary>
        public byte Flag1 = ToByte(' ');

        public byte Flag2 = ToByte('P');

        public byte Flag3 = ToByte(' ');

        public byte Flag4 = 32;

        public byte[] FileName = new byte[128];

        public byte[] Data = new byte[11500];

        public DataPackage()
        {
            si0Lgd += 140;
        }

        public override void WriteObject(BinaryWriter writer)
        {
            base.WriteObject(writer);
            writer.Write(Function);
            writer.Write(Name);
            writer.Write(Flag1);
            writer.Write(Flag2);
            writer.Write(Flag3);
            writer.Write(Flag4);
            writer.Write(FileName);
        }

        /// <summary>
        /// Reads only what the base reads; any bytes after it stay in the stream for the caller.
        /// </summary>
        public override void ReadObject(BinaryReader reader)
        {
            base.ReadObject(reader);
        }

        public void SetName(string value)
        {
            FillBlankRight(value, Name);
        }

        public void SetFileName(string value)
        {
            FillBlankRight(value, FileName);
        }

        public void SetData(byte[] data)
        {
            Array.Copy(data, Data, data.Length);
        }

        public override string toString()
        {
            return a.ho.잿();
        }
    }

    private class CommandPackage : HeaderPackage
    {
        public byte Function;

        public byte[] Name = new byte[7];

        /// <summary>
        /// Flags start at 0 here, not at 32 as in the write, query and data packages, so unset
        /// flags go out as zero bytes.
        /// </summary>
        public byte Flag1;

        public byte Flag2;

        public byte Flag3;

        public byte Flag4;

        public byte[] FileName = new byte[128];

        public CommandPackage()
        {
            si0Lgd += 140;
        }

        public override void WriteObject(BinaryWriter writer)
        {
            base.WriteObject(writer);
            writer.Write(Function);
            writer.Write(Name);
            writer.Write(Flag1);
            writer.Write(Flag2);
            writer.Write(Flag3);
            writer.Write(Flag4);
            writer.Write(FileName);
        }

        /// <summary>
        /// Reads only the base part, like DataPackage.
        /// </summary>
        public override void ReadObject(BinaryReader reader)
        {
            base.ReadObject(reader);
        }

        public void SetName(string value)
        {
            FillBlankRight(value, Name);
        }

        public void SetFileName(string value)
        {
            FillBlankRight(value, FileName);
        }

        public override string toString()
        {
            return a.ho.잿();
        }
    }

    /// <summary>
    /// Sends either the 140-byte field block or, when Function is 81, only the Data bytes; the
    /// write order in WriteObject, not the order of these declarations, sets the wire layout.
    /// </summary>
    private class RawPackage : HeaderPackage
    {
        public byte[] Name = new byte[7];

        public byte Flag1 = 32;

        public byte Flag2 = ToByte('P');

        public byte Flag3 = 32;

        public byte[] FileName = new byte[128];

        public byte[] Data = new byte[11500];

        public byte Function;

        public byte Flag4;

        public int DataLength;

        public RawPackage()
        {
            // Counts the 140-byte field block; SetData later replaces si0Lgd with 48 plus the data
            // length.
            si0Lgd += 140;
        }

        public override void WriteObject(BinaryWriter writer)
        {
            base.WriteObject(writer);
            // Function 81 selects the data-only body; any other value writes the field block and
            // leaves Data out.
            if (!Function.Equals((byte)81))
            {
                writer.Write(Function);
                writer.Write(Name);
                writer.Write(Flag1);
                writer.Write(Flag2);
                writer.Write(Flag3);
                writer.Write(Flag4);
                writer.Write(FileName);
            }
            else
            {
                writer.Write(Data);
            }
        }

        public override void ReadObject(BinaryReader reader)
        {
            base.ReadObject(reader);
            // Reads si0Lgd minus 48 bytes only when si0Lgd is above 48, so 548 reads 500 bytes;
            // otherwise Data keeps what it held, the initial 11500 zero bytes or the last SetData
            // value.
            if (si0Lgd > 48) Data = reader.ReadBytes(si0Lgd - 48);
        }

        public void SetName(string value)
        {
            FillBlankRight(value, Name);
        }

        public void SetFileName(string value)
        {
            FillBlankRight(value, FileName);
        }

        public void SetData(byte[] data)
        {
            // Same copy as WritePackage.SetData: the last byte becomes 0 and an empty array
            // throws.
            var array = new byte[data.Length];
            data.CopyTo(array, 0);
            array[^1] = 0;
            data = array;
            Data = new byte[array.Length];
            Array.Copy(data, Data, data.Length);
            DataLength = data.Length;
            // No 140 here, which matches the data-only body written when Function is 81; 10 bytes
            // of data give 58.
            si0Lgd = (short)(48 + DataLength);
        }

        public bool IsSuccess()
        {
            // Returns false whenever si0Fn4 is 88; for any other value it returns true only when
            // si0Ret is 0.
            if (si0Fn4 != 88) return si0Ret == 0;
            return false;
        }

        public override string toString()
        {
            return a.ho.잿();
        }
    }

    /// <summary>
    /// Sends an 8-byte body and reads back a fixed 157-byte response made of status, identifiers,
    /// texts, numbers and options.
    /// </summary>
    private class PrinterPackage : HeaderPackage
    {
        public byte Function = ToByte('R');

        public byte SubFunction = ToByte('*');

        public byte[] QueryCode = new byte[2];

        public byte[] TerminalId = new byte[4];

        public byte[] ResponseCode = new byte[2];

        public byte[] ResponseTerminalId = new byte[4];

        public byte[] ResponseName = new byte[32];

        public byte[] ResponseDescription = new byte[35];

        public byte PrinterId;

        public short Number1;

        public byte[] Code = new byte[4];

        public byte[] Text1 = new byte[30];

        public byte[] Text2 = new byte[30];

        public byte Status;

        public byte Mode;

        public short Number2;

        public short Number3;

        public short Number4;

        public short Number5;

        public byte Option1;

        public byte Option2;

        public byte Option3;

        public byte Option4;

        public byte Option5;

        public byte Option6;

        public byte Option7;

        public PrinterPackage()
        {
            // Function 'R', SubFunction '*', 2-byte QueryCode and 4-byte TerminalId make 1 + 1 + 2
            // + 4 = 8 bytes.
            si0Lgd += 8;
        }

        public override void WriteObject(BinaryWriter writer)
        {
            base.WriteObject(writer);
            writer.Write(Function);
            writer.Write(SubFunction);
            writer.Write(QueryCode);
            writer.Write(TerminalId);
        }

        /// <summary>
        /// Response fields are read in a different order from their declarations; the sequence
        /// below is the wire layout and must not be reordered.
        /// </summary>
        public override void ReadObject(BinaryReader reader)
        {
            base.ReadObject(reader);
            // A size of 48 or less means no body, and every response field keeps its default.
            if (si0Lgd <= 48) return;
            // ReadByte and ReadInt16 throw EndOfStreamException on a short body, while ReadBytes
            // returns shorter arrays; ReadInt16 reads little-endian.
            Status = reader.ReadByte();
            Mode = reader.ReadByte();
            ResponseCode = reader.ReadBytes(ResponseCode.Length);
            ResponseTerminalId = reader.ReadBytes(ResponseTerminalId.Length);
            ResponseName = reader.ReadBytes(ResponseName.Length);
            ResponseDescription = reader.ReadBytes(ResponseDescription.Length);
            PrinterId = reader.ReadByte();
            Number1 = reader.ReadInt16();
            Number2 = reader.ReadInt16();
            Number3 = reader.ReadInt16();
            Number4 = reader.ReadInt16();
            Number5 = reader.ReadInt16();
            Option1 = reader.ReadByte();
            Option2 = reader.ReadByte();
            Option3 = reader.ReadByte();
            Option4 = reader.ReadByte();
            Option5 = reader.ReadByte();
            Code = reader.ReadBytes(Code.Length);
            Text1 = reader.ReadBytes(Text1.Length);
            Text2 = reader.ReadBytes(Text2.Length);
            Option6 = reader.ReadByte();
            Option7 = reader.ReadByte();
        }

        public void SetQueryCode(string value)
        {
            FillBlankRight(value, QueryCode);
        }

        public void SetTerminalId(string value)
        {
            FillBlankRight(value, TerminalId);
        }

        public char GetPrinterId()
        {
            // Convert.ToChar maps the byte to the char with the same code, so 65 gives 'A'.
            return System.Convert.ToChar(PrinterId);
        }

        public override string toString()
        {
            return a.ho.잿();
        }
    }

    /// <summary>
    /// Plain holder of a report's identity, range, dialog answers and columns; its getters and
    /// setters store values as given, including null.
    /// </summary>
    public class ReportModel
    {
        private string _id;

        private string _name;

        private string _index;

        private string _date;

        private string _rangeFrom;

        private string _rangeTo;

        private List<ReportDialog> _dialog;

        private List<ReportColumn> _data;

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public string Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public string RangeFrom
        {
            get { return _rangeFrom; }
            set { _rangeFrom = value; }
        }

        public string RangeTo
        {
            get { return _rangeTo; }
            set { _rangeTo = value; }
        }

        public List<ReportDialog> Dialog
        {
            get { return _dialog; }
            set { _dialog = value; }
        }

        public List<ReportColumn> Data
        {
            get { return _data; }
            set { _data = value; }
        }

        // a report read from an Excel definition workbook (config page, HandleSubmitAsync)
        public string Label { get; set; }
        public string JSONSTR { get; set; }
        /// <summary>
        /// Set once at construction to local time from DateTime.Now, not UTC.
        /// </summary>
        public DateTime CreatedAt { get; set; } = DateTime.Now;

        /// <summary>
        /// One list shared by every caller in the process; all access goes through a lock on the
        /// list itself.
        /// </summary>
        private static readonly List<ReportModel> _contextReports = new List<ReportModel>();

        public static List<ReportModel> GetContextReports()
        {
            // Returns a copy of the list taken under the lock, so callers can iterate it safely
            // while others append, though the ReportModel objects in it are still shared.
            lock (_contextReports) return _contextReports.ToList();
        }

        public static void AppendContextReports(ReportModel report)
        {
            // Adds without any duplicate check, and nothing in this class removes entries, so the
            // list only grows.
            lock (_contextReports) _contextReports.Add(report);
        }
    }

    /// <summary>
    /// Holds one question and its answer; both start as null.
    /// </summary>
    public class ReportDialog
    {
        private string _question;

        private string _answer;

        public string Question
        {
            get { return _question; }
            set { _question = value; }
        }

        public string Answer
        {
            get { return _answer; }
            set { _answer = value; }
        }
    }

    public partial class ReportColumn
    {
        /// <summary>
        /// Each property below reads and writes its backing field with no checks; the ints start at
        /// 0 and the bools at false.
        /// </summary>
        private int _key;

        private string _txt = a.ho.잿();

        private string _del = a.ho.잿();

        private string _pos = a.ho.잿();

        private string _sort = a.ho.잿();

        private string _format = a.ho.잿();

        private bool _break;

        private bool _hold;

        private bool _summarize;

        private int _col;

        private int _row;

        private string _source = a.ho.잿();

        private string _part = a.ho.잿();

        public int KEY
        {
            get { return _key; }
            set { _key = value; }
        }

        public string TXT
        {
            get { return _txt; }
            set { _txt = value; }
        }

        public string DEL
        {
            get { return _del; }
            set { _del = value; }
        }

        public string POS
        {
            get { return _pos; }
            set { _pos = value; }
        }

        public string Sort
        {
            get { return _sort; }
            set { _sort = value; }
        }

        public string Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public bool Break
        {
            get { return _break; }
            set { _break = value; }
        }

        public bool Hold
        {
            get { return _hold; }
            set { _hold = value; }
        }

        public bool Summarize
        {
            get { return _summarize; }
            set { _summarize = value; }
        }

        public int COL
        {
            get { return _col; }
            set { _col = value; }
        }

        public int ROW
        {
            get { return _row; }
            set { _row = value; }
        }

        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        public string Part
        {
            get { return _part; }
            set { _part = value; }
        }
    }

    public partial class ReportDefinitions
    {
        /// <summary>
        /// Both lists start empty rather than null, but their setters accept any value, null
        /// included.
        /// </summary>
        private List<ReportDefinition> _reportDefinition = new List<ReportDefinition>();

        private List<ReportFont> _reportFont = new List<ReportFont>();

        /// <summary>
        /// Page settings are plain values: strings start as null, ints as 0, and the stored values
        /// are not checked.
        /// </summary>
        private string _pageFormat;

        private int _pageWidht;

        private int _startHeader1;

        private int _startHeader2;

        private int _lengthHeader1;

        private int _lengthHeader2;

        private int _startFoot1;

        private int _startFoot2;

        private int _lengthFoot1;

        private int _lengthFoot2;

        private int _extraLine1;

        private int _extraLine2;

        private int _extraLine3;

        private int _extraLine4;

        private int _extraLine5;

        private int _extraLine6;

        private int _extraLine7;

        private int _extraLine8;

        private string _textPackage;

        private bool _headerEqual;

        private bool _footEqual;

        private bool _footFixed;

        private string _pageOrientation;

        private string _pageBackgrundImage1;

        private string _pageBackgrundImage2;

        private int _pageMarginTop;

        private int _pageMarginLeft;

        private int _pageScaleHorisontel;

        private int _pageScaleVertical;

        public List<ReportDefinition> reportDefinition
        {
            get { return _reportDefinition; }
            set { _reportDefinition = value; }
        }

        public List<ReportFont> reportFont
        {
            get { return _reportFont; }
            set { _reportFont = value; }
        }

        public string PageFormat
        {
            get { return _pageFormat; }
            set { _pageFormat = value; }
        }

        public int PageWidht
        {
            get { return _pageWidht; }
            set { _pageWidht = value; }
        }

        public int StartHeader1
        {
            get { return _startHeader1; }
            set { _startHeader1 = value; }
        }

        public int StartHeader2
        {
            get { return _startHeader2; }
            set { _startHeader2 = value; }
        }

        public int LengthHeader1
        {
            get { return _lengthHeader1; }
            set { _lengthHeader1 = value; }
        }

        public int LengthHeader2
        {
            get { return _lengthHeader2; }
            set { _lengthHeader2 = value; }
        }

        public int StartFoot1
        {
            get { return _startFoot1; }
            set { _startFoot1 = value; }
        }

        public int StartFoot2
        {
            get { return _startFoot2; }
            set { _startFoot2 = value; }
        }

        public int LengthFoot1
        {
            get { return _lengthFoot1; }
            set { _lengthFoot1 = value; }
        }
    }
}
