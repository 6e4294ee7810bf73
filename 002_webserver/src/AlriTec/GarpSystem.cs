/*
 * Fetches item image bytes from a remote server through a GarpSocket, and sends a login request
 * over the same socket. Each file operation builds an IOInPacket whose function bytes are 'C' plus
 * 'O' (open), 'R' (read) or 'C' (close), writes the company code into the header's si0Bol field,
 * and passes request and reply objects to TransactAsync. TransactAsync serializes the request with
 * WriteObject and fills the reply with ReadObject. The file number that OpenServerFile returns
 * must be passed to the later read and close calls. Every packet starts with the fixed 48-byte
 * HeaderPackage block, and its si0Lgd field gives the total length, so a value above 48 means a
 * payload follows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using static a.ho;     

namespace AlriTec;

public class GarpSystem
{
    private GarpSocket garpSocket;
    private String company = string.Empty;
    private String sessionId = string.Empty;
    /// <summary>
    /// Directory prefix for image lookups. GetImage joins it with the socket's directory separator,
    /// the item name and an extension.
    /// </summary>
    public string path = a.ho.잿();
    /// <summary>
    /// Copies the company and session id from the socket once, so later changes to the socket's
    /// values are not seen here.
    /// </summary>
    public GarpSystem(GarpSocket socket)
    {
        garpSocket = socket;
        company = socket.company;
        sessionId = socket.sessionId;
    }
    public async Task<byte[]> GetImage(String item)
    {
        // The four extensions are tried in this order, and the first file that opens wins.
        String[] exts = new String[] { 쟙잩(), 쟙쟳(), 쟙잚(), 쟙쟠() };
        byte[] data = null;

        // A rejected name returns null without touching the server, the same result as when no
        // extension matches.
        if (!IsItemFileName(item))
            return data;

        foreach (String ext in exts)
        {
            data = null;
            var file = $"{path}{garpSocket.OSGarpDirectorySeparator}{item}{ext}";
            // OpenServerFile returns -1 when the server reports no file and also when the request
            // throws, so both cases move on to the next extension.
            short filenumber = await OpenServerFile(file, true);
            // Waits 100 ms after every open attempt, whether or not it succeeded.
            await Task.Delay(100);
            if (filenumber != -1)
            {
                data = await ReadServerFileAsync(filenumber, file);
                await CloseServerFile(filenumber);
                break;
            }
        }

      return data;
    }
    /// <summary>
    /// Rejects null names and any name containing "..", '/', '\\' or the server's separator string,
    /// so the item stays a single name appended to path. For example, "A100" passes and "x/A100"
    /// fails.
    /// </summary>
    private bool IsItemFileName(String item)
    {
        if (item == null)
            return false;
        return !item.Contains("..")
            && item.IndexOfAny(new[] { '/', '\\' }) < 0
            && !item.Contains(garpSocket.OSGarpDirectorySeparator);
    }
    /// <summary>
    /// Empty UNM or TRM values are replaced with defaults. The same LoginPackage object is used as
    /// both request and reply, so si0Ret and sinMXU are read from it after the transaction.
    /// </summary>
    public async Task AutoLogin(String UID, string UNM, string TRM, string MXU)
    {
        String devicename = Environment.MachineName;

        if (string.IsNullOrEmpty(UNM))
           UNM = 잴쟑();
        if (string.IsNullOrEmpty(TRM))
           TRM = 잴읺();


        LoginPackage login = new LoginPackage();
        login.SetCompany(this.company);
        login.setFN2('i');
        login.setUID(UID);
        login.setUNM(UNM);
        login.setMID(devicename);
        login.setTRM(TRM);
        login.setMXU(MXU);

        try
        {
            await this.garpSocket.TransactAsync(login, login).ConfigureAwait(true);
            // Return codes 301, 302 and 303 each add a message to the shared
            // GarpSocket.ErrorMessage list. Code 303 also appends sinMXU, and other codes add
            // nothing.
            if (login.si0Ret == 301)
                GarpSocket.ErrorMessage.Add(잴읾());
            if (login.si0Ret == 302)
                GarpSocket.ErrorMessage.Add(잴쟱());
            if (login.si0Ret == 303)
                GarpSocket.ErrorMessage.Add(잴쟋() + login.sinMXU.ToString());

        }
        catch (Exception ex)
        {
            // Exceptions are recorded in the list and not rethrown, so callers must check
            // ErrorMessage to detect failure.
            GarpSocket.ErrorMessage.Add(ex.Message);
        }
    }

    public async Task<short> OpenServerFile(string filename, bool relative)
    {
        short fileNumber = -1;
        try
        {
            var write = new IOInPacket();
            var read = new IOFileNumberUtPacket();
            write.si0Fn1 = 0x43; //'C';
            write.si0Fn2 = 0x4F; //'O';

            byte[] name;
            try
            {
                name = Utils.CpISO8859Encoding.GetBytes(filename);
            }
            catch (Exception ex)
            {
                // If CodePagesEncodingProvider for ISO-8859-1 could not load
                name = Utils.Utf8Encoding.GetBytes(filename);
            }


            // sFnm holds 128 bytes. A longer encoded name makes Array.Copy throw, which the outer
            // catch turns into a -1 result. A shorter name is padded with spaces up to 128 bytes.
            Array.Copy(name, 0, write.sFnm, 0, name.Length);
            GarpUtilities.Fill(write.sFnm, name.Length, write.sFnm.Length, (byte)0x20);
            write.FillBlankRight(this.company, write.si0Bol);
            write.iFileMode = 1;
            await this.garpSocket.TransactAsync(write, read).ConfigureAwait(true);
            fileNumber = read.iFileNumber;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }

        return fileNumber;
    }

    /// <summary>
    /// Has no exception handling, so transport errors reach the caller.
    /// </summary>
    public async Task CloseServerFile(short filenumber)
    {
        var write = new IOInPacket();
        var read = new IOUtPacket();
        write.si0Fn1 = 0x43; //'C';
        write.si0Fn2 = 0x43; //'C';
        write.iFileNr = filenumber;
        write.FillBlankRight(this.company, write.si0Bol);
        write.iFileMode = 1;
        await this.garpSocket.TransactAsync(write, read).ConfigureAwait(true);
    }
    public async Task<byte[]> ReadServerFileAsync(short filenumber, string fileName)
    {   
        var write = new IOInPacket();
        var read = new IOUtPacket();
        // 11500 is the full chunk size. Seeding read.iLgd with it makes the loop run at least
        // once.
        short iRead = 11500;
        write.si0Fn1 = 0x43; //'C';
        write.si0Fn2 = 0x52; //'R';
        write.iFileNr = filenumber;
        write.iMaxlen = 0;
        write.FillBlankRight(this.company, write.si0Bol);
        write.iFileMode = 1;
        read.iLgd = iRead;
        int iRx = 0;
        List<byte[]> chunks = new List<byte[]>();

        // The loop continues while each reply carries exactly 11500 bytes. For a 25000-byte file
        // the replies would be 11500, 11500 and 2000 bytes, and the loop stops after the third. A
        // file that is an exact multiple of 11500 ends on a reply with no payload.
        while (read.iLgd == iRead)
        {
            try
            {
                read.cBuf = null;
                // The request is the same on every pass and carries no offset.
                await this.garpSocket.TransactAsync(write, read).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                throw;
            }
            // A reply whose si0Lgd is 48 or less is header only. It ends the loop without adding a
            // chunk.
            if (read.si0Lgd <= 48)
                break;
            // ReadObject assigns the array returned by ReadBytes, so each list entry is its own
            // chunk.
            chunks.Add(read.cBuf);
            iRx += read.iLgd;
        }

        var data = new byte[iRx];
        iRx = 0;
        for (int i = 0; i < chunks.Count; i++)
        {
            var chunk = chunks[i];
            Array.Copy(chunk, 0, data, iRx, chunk.Length);
            iRx += chunk.Length;
        }

        return data;
    }
    public class IOInPacket : HeaderPackage
    {
        public byte sTyp;
        public byte[] sFnm = new byte[128];
        public byte[] sFill = new byte[3];
        public short iFileNr;
        public short iFileMode;
        public int iRelBNbr;
        public short iMaxlen;
        public byte[] cBuf = new byte[2];
        public void setRemoteFileName(String filename)
        {
            GarpUtilities.Fill(sFnm, 0, sFnm.Length, (byte)0);
        }
        public override void WriteObject(BinaryWriter writer)
        {
            // 190 is the 48-byte header plus sTyp (1), sFnm (128), sFill (3), iFileNr (2),
            // iFileMode (2), iRelBNbr (4) and iMaxlen (2). The default 2-byte cBuf gives 192.
            si0Lgd = (short)(190 + cBuf.Length);
            base.WriteObject(writer);
            writer.Write(sTyp);
            writer.Write(sFnm);
            writer.Write(sFill);
            writer.Write(iFileNr);
            writer.Write(iFileMode);
            writer.Write(iRelBNbr);
            writer.Write(iMaxlen);
            writer.Write(cBuf);
        }
    }
    public class IOLgdUtPacket : HeaderPackage
    {
        public int iLgd;
        public override void WriteObject(BinaryWriter writer)
        {
            // 52 is the 48-byte header plus the 4-byte iLgd.
            si0Lgd = 52;
            base.WriteObject(writer);
            writer.Write(iLgd);
        }
        public override void ReadObject(BinaryReader reader)
        {
            base.ReadObject(reader);
            iLgd = (short)reader.ReadInt32();
        }
    }
    public class IOUtPacket : HeaderPackage
    {
        public short iLgd;
        public byte[] cBuf;
        public override void WriteObject(BinaryWriter writer)
        {
            base.WriteObject(writer);
            if (si0Lgd > 48)
            {
                writer.Write(iLgd);
                writer.Write(cBuf, 0, cBuf.Length);
            }
        }
        public override void ReadObject(BinaryReader reader)
        {
            base.ReadObject(reader);
            // A payload is read only when si0Lgd exceeds the 48-byte header. It is a 16-bit count
            // followed by that many bytes.
            if (si0Lgd > 48)
            {
                iLgd = reader.ReadInt16();
                if (cBuf == null || cBuf.Length != (si0Lgd - 47))
                {
                    cBuf = new byte[iLgd];
                }
                cBuf = reader.ReadBytes(iLgd);
            }
        }
    }

    public class IOFileNumberUtPacket : HeaderPackage
    {
        public short iFileNumber;
        public override void WriteObject(BinaryWriter writer)
        {
            base.WriteObject(writer);
        }
        public override void ReadObject(BinaryReader reader)
        {
            base.ReadObject(reader);
            // The file number is the 16-bit value right after the header. ConvertShort returns it
            // unchanged.
            iFileNumber = ConvertShort(reader.ReadInt16());
        }
    }

}

/// <summary>
/// The field order of WriteObject and ReadObject defines the 48-byte header: four function bytes,
/// two 16-bit codes, 3 + 3 + 32 bytes, and the 16-bit total length.
/// </summary>
public class HeaderPackage
{
    /// <summary>
    /// The function bytes default to spaces, and each request sets the ones it uses.
    /// </summary>
    public byte si0Fn1 = 0x20; //' ';
    public byte si0Fn2 = 0x20; //' ';
    public byte si0Fn3 = 0x20; //' ';
    public byte si0Fn4 = 0x20; //' ';

    public short si0Ret;
    public short si0Re2;

    public byte[] si0Bol = new byte[3];
    public byte[] si0Aid = new byte[3];
    public byte[] si0Res = new byte[32];

    public short si0Lgd = 48;

    public virtual void WriteObject(BinaryWriter writer)
    {
        writer.Write(si0Fn1);
        writer.Write(si0Fn2);
        writer.Write(si0Fn3);
        writer.Write(si0Fn4);

        writer.Write(si0Ret);
        writer.Write(si0Re2);
        writer.Write(si0Bol);
        writer.Write(si0Aid);
        writer.Write(si0Res);
        writer.Write(si0Lgd);
    }

    public virtual void ReadObject(BinaryReader reader)
    {
        // Any read error is swallowed, so on a short reply the remaining fields keep their earlier
        // values.
        try
        {
            si0Fn1 = reader.ReadByte();
            si0Fn2 = reader.ReadByte();
            si0Fn3 = reader.ReadByte();
            si0Fn4 = reader.ReadByte();
            si0Ret = reader.ReadInt16();
            si0Re2 = reader.ReadInt16();
            si0Bol = reader.ReadBytes(si0Bol.Length);
            si0Aid = reader.ReadBytes(si0Aid.Length);
            si0Res = reader.ReadBytes(si0Res.Length);
            si0Lgd = reader.ReadInt16();
        }
        catch (Exception ex)
        {
        }
    }

    protected int ConvertInt(int data)
    {
        return data;
    }

    protected short ConvertShort(short data)
    {
        return data;
    }

    protected void FillNullRight(String data, byte[] dest)
    {
        FillCharRight(data, dest, (char)0x00);
    }

    protected void FillNullLeft(String data, byte[] dest)
    {
        FillCharLeft(data, dest, (char)0x00);
    }
    public void FillBlankLeft(String data, byte[] dest)
    {
        FillCharLeft(data, dest, (char)0x20);
    }
    public void SetCompany(String value)
    {
        this.FillBlankRight(value, this.si0Bol);
    }
    public void FillBlankRight(String data, byte[] dest)
    {
        FillCharRight(data, dest, (char)0x20);
    }
    public void FillBlankRightISO(String data, byte[] dest)
    {
        FillCharRightISO(data, dest, (char)0x20);
    }

    public void FillBlankRightUtf8(String data, byte[] dest)
    {
        FillCharRightUtf8(data, dest, (char)0x20);
    }

    /// <summary>
    /// Encodes the text as code page 850, copies as much as fits, then fills the rest with token.
    /// For example, "AB" in the 3-byte si0Bol becomes 'A','B',' '. An exception leaves dest as far
    /// as it had been written.
    /// </summary>
    public void FillCharRight(String data,  byte[] dest, char token)
    {
        try
        {
            byte[] buf = Utils.Cp850Encoding.GetBytes(data);
            Array.Copy(buf, 0, dest, 0, Math.Min(buf.Length, dest.Length));
            GarpUtilities.Fill(dest, buf.Length, dest.Length, (byte)token);
        }
        catch (Exception ex)
        {
        }
    }
    /// <summary>
    /// Same left-aligned fill as FillCharRight, but it uses ISO-8859-1 and falls back to UTF-8 when
    /// that encoding is unavailable.
    /// </summary>
    public void FillCharRightISO(String data, byte[] dest, char token)
    {
        byte[] buf;
        try
        {
            buf = Utils.CpISO8859Encoding.GetBytes(data);
        }
        catch (Exception ex)
        {
            // If CodePagesEncodingProvider for ISO-8859-1 could not load
            buf = System.Text.Encoding.UTF8.GetBytes(data);
        }

        Array.Copy(buf, 0, dest, 0, Math.Min(buf.Length, dest.Length));
        GarpUtilities.Fill(dest, buf.Length, dest.Length, (byte)token);
    }

    /// <summary>
    /// Uses Utils.Utf8Encoding and falls back to the framework's UTF-8 if that throws.
    /// </summary>
    public void FillCharRightUtf8(String data, byte[] dest, char token)
    {
        byte[] buf;
        try
        {
            buf = Utils.Utf8Encoding.GetBytes(data);
        }
        catch (Exception ex)
        {
            buf = System.Text.Encoding.UTF8.GetBytes(data);
        }

        Array.Copy(buf, 0, dest, 0, Math.Min(buf.Length, dest.Length));
        GarpUtilities.Fill(dest, buf.Length, dest.Length, (byte)token);
    }

    /// <summary>
    /// Right-aligns the encoded text and pads on the left. For example, "7" in 3 bytes with a space
    /// token gives ' ',' ','7'. When the text is longer than dest, length is 0 and only the first
    /// dest.Length bytes of the text are kept.
    /// </summary>
    public void FillCharLeft(String data, byte[] dest, char token)
    {
        try
        {
            byte[] cBuf = Utils.Cp850Encoding.GetBytes(data);
            int length = dest.Length - cBuf.Length < 0 ? 0 : dest.Length - cBuf.Length;
            for (int i = 0; i < dest.Length; ++i)
            {
                dest[i] = (i < length ? Convert.ToByte(token) : cBuf[i - length]);
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Builds a semicolon-separated dump with each header byte cast directly to a char.
    /// </summary>
    public virtual string toString()
    {
        System.Text.StringBuilder buffer = new System.Text.StringBuilder();
        buffer.Append(((char)si0Fn1) + ";");
        buffer.Append(((char)si0Fn2) + ";");
        buffer.Append(((char)si0Fn3) + ";");
        buffer.Append(((char)si0Fn4) + ";");
        buffer.Append(si0Ret.ToString() + ";");
        buffer.Append(si0Re2.ToString() + ";");
        for (int i = 0; i < si0Bol.Length; i++)
        {
            buffer.Append((char)si0Bol[i]);
        }
        buffer.Append(";");
        for (int i = 0; i < si0Res.Length; i++)
        {
            buffer.Append((char)si0Res[i]);
        }
        buffer.Append(";" + si0Aid?.ToString() + ";");
        buffer.Append(si0Lgd);
        return buffer.ToString();
    }
    public String ConvertBytesToString(byte[] bytes, int iRx)

{

      // The array has one slot more than iRx. Slots the decoder does not fill stay '\0' and remain
      // in the returned string.
      char[] chars = new char[iRx + 1];

      Utils.Cp850Encoding.GetDecoder()

          .GetChars(bytes, 0, iRx, chars, 0);
      return new String(chars);

  }

}
