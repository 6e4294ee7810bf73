/*
 * Builds a fixed-size outgoing request that extends the header package with a two-byte value, a
 * 100-byte block and 20 field entries. The constructor adds the body length to the header length,
 * and WriteObject uses that length to decide whether the body is written after the header.
 */
using System.IO;
namespace AlriTec;

public class FilterPacket : HeaderPackage
{
    public class FilterFieldPackage
    {
        public short sinFno;
        public byte sinTyp;
        public byte sinUpc;

        public byte[] sinVal = new byte[60];
    }
    public short sinDdn;
    public byte[] sinVlk = new byte[100];

    public FilterFieldPackage[] sinFtb = new FilterFieldPackage[20];
    public FilterPacket()
        : base()
    {
        for (int i = 0; i < sinFtb.Length; i++)
            sinFtb[i] = new FilterFieldPackage();
        // The body is 2 (sinDdn) + 100 (sinVlk) + 20 × (2 + 1 + 1 + 60) = 1382 bytes, so the
        // header length grows by exactly the size WriteObject emits.
        si0Lgd = (short)(1382 + si0Lgd);
    }
    public override void WriteObject(BinaryWriter writer)
    {
        base.WriteObject(writer);
        // The body is appended only when the header length exceeds 48. Lowering si0Lgd to 48 or
        // less makes this packet send only the header.
        if (si0Lgd > 48)
        {
            writer.Write(ConvertShort(sinDdn));
            writer.Write(sinVlk);
            for (var i = 0; i < sinFtb.Length; i++)
            {
                writer.Write(ConvertShort(sinFtb[i].sinFno));
                writer.Write(sinFtb[i].sinTyp);
                writer.Write(sinFtb[i].sinUpc);
                // Each sinVal is written in full at 60 bytes, so replacing it with an array of
                // another size changes the packet length without changing si0Lgd.
                writer.Write(sinFtb[i].sinVal);
            }
        }
    }
    /// <summary>
    /// Only the header part is parsed. The filter fields are not filled from a response.
    /// </summary>
    public override void ReadObject(BinaryReader reader)
    {
        base.ReadObject(reader);
    }
    public override string toString()
    {
        return a.ho.잿();
    }
}
