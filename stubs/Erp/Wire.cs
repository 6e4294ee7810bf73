// ERP stand-in: reading a request packet and writing an answer packet (48-byte Garp header, little-endian, cp850).
using System.Text;

namespace Erp;

/// <summary>A request packet as the client sent it (sized by the HTTP body length).</summary>
public sealed class Request(byte[] bytes)
{
    public static readonly Encoding Cp850 = CodePagesEncodingProvider.Instance.GetEncoding(850)!;

    public byte[] Bytes { get; } = bytes;
    public string Fn => Cp850.GetString(Bytes, 0, Math.Min(4, Bytes.Length));
    public string Company => Text(8, 3);

    public short Short(int at) => at + 2 <= Bytes.Length ? BitConverter.ToInt16(Bytes, at) : (short)0;
    public int Int(int at) => at + 4 <= Bytes.Length ? BitConverter.ToInt32(Bytes, at) : 0;
    public byte Byte(int at) => at < Bytes.Length ? Bytes[at] : (byte)' ';
    public char Char(int at) => (char)Byte(at);

    /// <summary>Text at an offset, without trailing blanks and NULs.</summary>
    public string Text(int at, int length) => Cp850.GetString(Raw(at, length)).TrimEnd(' ', '\0');

    public byte[] Raw(int at, int length)
    {
        if (at >= Bytes.Length) return [];
        return Bytes[at..Math.Min(Bytes.Length, at + length)];
    }
}

/// <summary>An answer packet: the header, then the body; si0Lgd is set to the true length at the end.</summary>
public sealed class Answer
{
    private readonly MemoryStream stream = new();
    private readonly BinaryWriter writer;

    public Answer(string fn, Request request, short ret = 0) : this(fn, request.Raw(8, 6), ret)
    {
    }

    public Answer(string fn, byte[] bolAid, short ret = 0)
    {
        writer = new BinaryWriter(stream);
        Header(fn, bolAid, ret);
    }

    public int Length => (int)stream.Length;

    /// <summary>Writes a 48-byte header (also used for the sub-packets of a buffered read).</summary>
    public Answer Header(string fn, byte[] bolAid, short ret = 0)
    {
        Fixed(fn, 4);
        writer.Write(ret);
        writer.Write((short)0);
        writer.Write(bolAid.Length == 6 ? bolAid : new byte[6]);
        writer.Write(new byte[32]);
        writer.Write((short)48);
        return this;
    }

    public Answer Short(int value) { writer.Write((short)value); return this; }
    public Answer Int(int value) { writer.Write(value); return this; }
    public Answer Byte(char value) { writer.Write((byte)value); return this; }
    public Answer Bytes(byte[] value) { writer.Write(value); return this; }

    /// <summary>cp850 text, blank padded or cut to the width.</summary>
    public Answer Fixed(string text, int width)
    {
        var bytes = Request.Cp850.GetBytes(text.Length > width ? text[..width] : text.PadRight(width));
        writer.Write(bytes, 0, width);
        return this;
    }

    /// <summary>Sets the si0Lgd of the header at the given offset to a length.</summary>
    public Answer SetLength(int headerAt, int length)
    {
        writer.Flush();
        var buffer = stream.GetBuffer();
        BitConverter.TryWriteBytes(buffer.AsSpan(headerAt + 46, 2), unchecked((short)length));
        return this;
    }

    public byte[] ToArray() => SetLength(0, Length).stream.ToArray();
}
