/*
 * Builds fixed-layout binary requests for two accounting queries, sends them through a GarpSocket
 * and turns the binary replies into a string or a result tree. Each public query creates a private
 * header object, fills it through setters, and passes that same object to TransactAsync as both
 * arguments, so the getters read afterwards only return fields that ReadObject fills. The
 * account-plan query joins two reply fields into one string. The balance query reshapes five rows
 * of 13-byte cells into labelled lists of period balances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace AlriTec;

public class Accounting
{
    private GarpSocket _garpSocket;
    private string _company = string.Empty;
    private string _rar = string.Empty;
    /// <summary>
    /// Passed by reference to Callback handlers, so a handler can replace the string this instance
    /// keeps.
    /// </summary>
    private string _onCompletionMsg = char.ConvertFromUtf32(5);
    public delegate void CallbackEventhandler(ref string Message);
    public event CallbackEventhandler Callback;

    /// <summary>
    /// Company and session id are copied once here. GetAccountBalance later reads
    /// _garpSocket.company directly, but AccountPlanForCompaniesAsync uses this copy.
    /// </summary>
    public Accounting(GarpSocket socket)
    {
        this._garpSocket = socket;
        this._company = socket.company;
        this._rar = socket.sessionId;
        if (Callback != null)
        {
            _onCompletionMsg = char.ConvertFromUtf32(6);
            Callback(ref _onCompletionMsg);
        }
    }

    /// <summary>
    /// The constructor adds 10 to si0Lgd because WriteObject appends 3 + 1 + 6 = 10 bytes after the
    /// base header. Changing any field width means updating that count.
    /// </summary>
    private class AccountPlanHeader : HeaderPackage
    {
        private byte si0Fnr;
        private byte[] bor = new byte[3];
        private byte pin = (byte)' ';
        private byte[] dat = new byte[6];
        private byte[] kop = new byte[3];

        public AccountPlanHeader()
            : base()
        {
            si0Fn1 = Convert.ToByte('F');
            si0Fn2 = Convert.ToByte('B');
            si0Fn3 = Convert.ToByte('K');
            si0Fn4 = (byte)' ';
            si0Lgd += 10;
        }

        public override void WriteObject(BinaryWriter writer)
        {
            base.WriteObject(writer);

            // The order of these writes is the wire layout that follows the base header.
            writer.Write(this.bor);
            writer.Write(this.pin);
            writer.Write(this.dat);
        }

        public override void ReadObject(BinaryReader reader)
        {
            base.ReadObject(reader);

            // The reply carries 3 bytes of kop and then one byte of si0Fnr after the base header.
            // ReadBytes returns fewer bytes if the stream ends early.
            this.kop = reader.ReadBytes(this.kop.Length);
            this.si0Fnr = reader.ReadByte();
        }

        public void SetBor(string s)
        {
            FillBlankRight(s, bor);
        }

        public void SetDat(string s)
        {
            FillBlankRight(s, dat);
        }

        public void SetPin(char c)
        {
            pin = (byte)c;
        }

        public string GetKop()
        {
            return Utils.Cp850Encoding.GetString(kop);
        }

        public string GetSi0Fnr()
        {
            return Utils.Cp850Encoding.GetString(new byte[] { si0Fnr });
        }
    }

    /// <summary>
    /// The 36 added to si0Lgd is the sum of the bytes WriteObject appends:
    /// 1+1+1+1+3+1+2+6+4+6+2+6+1+1 = 36, with kst counting as 2.
    /// </summary>
    private class AccountBalancesHeader : HeaderPackage
    {
        private byte si0Fnr;
        private byte rpt;
        private byte tpt;
        private byte si0B;
        public short kst;
        private byte spr;
        private byte rea;
        private byte prs;
        private byte sts;
        private byte fn2;
        private byte rse = (byte)'B';
        private byte pin = (byte)' ';
        private byte[] bor = new byte[3];
        private byte[] dat = new byte[6];
        private byte[] rar = new byte[4];
        private byte[] bol = new byte[6];
        private byte[] pro = new byte[2];
        private byte[] ext = new byte[6];
        private byte[] filler = new byte[3];

        public InstanceData[] instanceData = new InstanceData[5];

        public AccountBalancesHeader()
            : base()
        {
            si0Fn1 = Convert.ToByte('F');
            si0Fn2 = Convert.ToByte('B');
            si0Fn3 = (byte)' ';
            si0Fn4 = (byte)' ';
            si0Lgd += 36;
        }

        public override void WriteObject(BinaryWriter writer)
        {
            base.WriteObject(writer);

            writer.Write(this.rse);
            writer.Write(this.si0Fnr);
            writer.Write(this.rpt);
            writer.Write(this.pin);
            writer.Write(this.bor);
            writer.Write(this.tpt);
            // kst is a short, so BinaryWriter writes it as 2 bytes, little-endian.
            writer.Write(this.kst);
            writer.Write(this.dat);
            writer.Write(this.rar);
            writer.Write(this.bol);
            writer.Write(this.pro);
            writer.Write(this.ext);
            writer.Write(this.spr);
            writer.Write(this.rea);
        }

        public override void ReadObject(BinaryReader reader)
        {
            base.ReadObject(reader);

            // After the base header the reply holds 3 filler bytes, four single status bytes, then
            // 5 × 25 cells of 13 bytes, which is 1625 bytes of cell data.
            this.filler = reader.ReadBytes(this.filler.Length);
            this.si0B = reader.ReadByte();
            this.sts = reader.ReadByte();
            this.prs = reader.ReadByte();
            this.fn2 = reader.ReadByte();

            // The array is rebuilt on every read, so cells from an earlier reply are never kept.
            this.instanceData = new InstanceData[5];

            for (int i = 0; i < 5; i++)
            {
                this.instanceData[i] = new InstanceData { list = new DataCell[25] };
                for (int j = 0; j < 25; j++)
                {
                    this.instanceData[i].list[j] = new DataCell();
                    // The new cell's 13-byte array sets the read count, and is then replaced by
                    // the bytes actually read.
                    this.instanceData[i].list[j].data = reader.ReadBytes(this.instanceData[i].list[j].data.Length);
                }
            }
        }

        public void SetSi0Fnr(string s)
        {
            // Null or empty input falls back to a.ho._nemu(). Only the first character is stored,
            // so "AB" stores 'A'.
            if (string.IsNullOrEmpty(s)) s = a.ho._nemu();

            this.si0Fnr = (byte)s[0];
        }

        public void SetRpt(string s)
        {
            if (string.IsNullOrEmpty(s)) s = a.ho._nemu();

            this.rpt = (byte)s[0];
        }

        public void SetBor(string s)
        {
            FillBlankRight(s, bor);
        }

        public void SetTpt(char c)
        {
            tpt = (byte)c;
        }

        public void SetDat(string s)
        {
            FillBlankRight(s, dat);
        }

        public void SetRar(string s)
        {
            // Null or empty input falls back to a.ho._nemx() before being written into the 4-byte
            // rar field.
            if (string.IsNullOrEmpty(s)) s = a.ho._nemx();

            FillBlankRight(s, rar);
        }

        public void SetBol(string s)
        {
            if (string.IsNullOrEmpty(s)) s = a.ho._nemx();

            FillBlankRight(s, bol);
        }

        public void SetPro(string s)
        {
            if (string.IsNullOrEmpty(s)) s = a.ho._nemx();

            FillBlankRight(s, pro);
        }

        public void SetExt(string s)
        {
            FillBlankRight(s, ext);
        }

        public void SetSpr(string s)
        {
            if (string.IsNullOrEmpty(s)) s = a.ho._1st();

            spr = (byte)s[0];
        }

        public string GetFiller()
        {
            return Utils.Cp850Encoding.GetString(filler);
        }

        public string GetSi0B()
        {
            return Utils.Cp850Encoding.GetString(new byte[] { si0B });
        }

        public string GetSts()
        {
            return Utils.Cp850Encoding.GetString(new byte[] { sts });
        }

        public string GetPrs()
        {
            return Utils.Cp850Encoding.GetString(new byte[] { prs });
        }

        public string GetFn2()
        {
            return Utils.Cp850Encoding.GetString(new byte[] { fn2 });
        }

        /// <summary>
        /// Indexes are unchecked: indx must be 0–4 and jndx 0–24. Before ReadObject has run, the
        /// array entries are null and this throws.
        /// </summary>
        public string GetCell(int indx, int jndx)
        {
            return Utils.Cp850Encoding.GetString(instanceData[indx].list[jndx].data);
        }
    }

    /// <summary>
    /// One reply row of 25 fixed-width cells.
    /// </summary>
    private class InstanceData
    {
        public DataCell[] list = new DataCell[25];
    }

    private class DataCell
    {
        public byte[] data = new byte[13];
    }

    /// <summary>
    /// Result tree for the balance query: one TYP entry per reply row, each holding that row's
    /// period balances.
    /// </summary>
    public class AccountBalancesResult
    {
        public string BOL { get; set; }
        public string RAR { get; set; }
        public string KST { get; set; }
        public string PRO { get; set; }
        public string EXT { get; set; }
        public List<AccountBalancesTypes> TYP { get; set; }
    }

    public class AccountBalancesTypes
    {
        public string TYP { get; set; }
        public List<AccountBalancesPeriod> PER { get; set; }
    }

    public class AccountBalancesPeriod
    {
        public string SLD { get; set; }
    }

    /// <summary>
    /// Sends the account-plan request for the socket's company and returns the reply's kop and
    /// si0Fnr decoded as code page 850. Exceptions from TransactAsync reach the caller unchanged.
    /// </summary>
    public async Task<string> AccountPlanForCompaniesAsync(string BOR, string DAT)
    {
        string result = string.Empty;

        AccountPlanHeader request = new AccountPlanHeader();

        request.SetCompany(this._company);
        request.SetBor(this._company);

        if (!string.IsNullOrEmpty(BOR))
        {
            // BOR is known to be non-empty here, so PadRight(1) leaves it unchanged and only its
            // first character is sent; "AB" sends 'A'.
            request.SetPin(BOR.PadRight(1)[0]);
        }
        else
        {
            request.SetPin(' ');
        }

        request.SetBor(this._company);

        // With an empty DAT, dat keeps the six zero bytes it was created with.
        if (!string.IsNullOrEmpty(DAT)) request.SetDat(DAT);

        try
        {
            await this._garpSocket.TransactAsync(request, request).ConfigureAwait(false);
        }
        catch (Exception) { throw; }

        // kop decodes to 3 characters and si0Fnr to 1, so the result is a 4-character string.
        result = request.GetKop() + request.GetSi0Fnr();

        return result;
    }

    /// <summary>
    /// Builds the balance request from the arguments plus values from a.ho, sends it, and maps the
    /// reply into an AccountBalancesResult. There is no catch, so transport errors propagate to the
    /// caller.
    /// </summary>
    public async Task<AccountBalancesResult> GetAccountBalance(string RAR, string KTO, string KST, string PRO, string EXT, string KTT)
    {
        AccountBalancesResult result = new AccountBalancesResult();

        AccountBalancesHeader request = new AccountBalancesHeader();

        request.SetCompany(_garpSocket.company);
        request.SetSi0Fnr(a.ho._nemw());
        request.SetRpt(a.ho._nemu());
        request.SetBor(_garpSocket.company);
        // The first character of RAR goes into tpt. An empty or null RAR sends a blank.
        request.SetTpt(string.IsNullOrEmpty(RAR) ? ' ' : RAR[0]);
        // "12" gives 12. Null, non-numeric text, or a value outside the short range such as
        // "40000" gives 0.
        request.kst = short.TryParse(KST, out var kst) ? kst : (short)0;
        request.SetDat(KTO);
        request.SetRar(RAR);
        request.SetBol(KTT);
        request.SetPro(PRO);
        request.SetExt(EXT);
        request.SetSpr(a.ho._1st());

        await this._garpSocket.TransactAsync(request, request).ConfigureAwait(false);

        // Result fields are taken from the reply bytes: filler to BOL, sts to KST, prs to PRO and
        // fn2 to EXT.
        result = new AccountBalancesResult
        {
            BOL = request.GetFiller(),
            KST = request.GetSts(),
            PRO = request.GetPrs(),
            EXT = request.GetFn2(),
            TYP = new List<AccountBalancesTypes>()
        };

        for (int i = 0; i < 5; i++)
        {
            var typ = new AccountBalancesTypes();

            // The row index picks the label. Row 0 gets a.ho._2(), and rows 1–4 follow the order
            // of the cases below.
            switch (i)
            {
                case 0:
                    typ.TYP = a.ho._2();
                    break;
                case 1:
                    typ.TYP = a.ho._CT();
                    break;
                case 2:
                    typ.TYP = a.ho._ECN();
                    break;
                case 3:
                    typ.TYP = a.ho._ECL();
                    break;
                case 4:
                    typ.TYP = a.ho._IJU();
                    break;
            }

            typ.PER = new List<AccountBalancesPeriod>();

            // Only the first 24 of each row's 25 cells become periods. Each cell is trimmed, so
            // blank padding does not reach the caller.
            for (int j = 0; j < 24; j++)
            {
                var period = new AccountBalancesPeriod
                {
                    SLD = request.GetCell(i, j).Trim()
                };
                typ.PER.Add(period);
            }

            result.TYP.Add(typ);
        }

        return result;
    }
}
