/*
 * Four header-plus-body messages for a file service: a close request ('C','C') with a fixed body,
 * a length message carrying one int, a result message with a length-prefixed byte buffer, and a
 * file-number reply holding one short. Each class sets its body length in si0Lgd before calling
 * the base WriteObject, then writes its own fields. ReadObject lets the base read the header first
 * and reads a body only when si0Lgd exceeds 48.
 */
using System;

namespace AlriTec
{
	public class FileClosePackage : HeaderPackage
	{	
		
		public byte		sicTYP	=	0x00;	// 1	char 
		public short	sicFNR		=	0;		// 2	short
		public short	sicFMO		=	0;		// 2	short
		public int		sicRBN		=	0;		// 4	int
		public byte[]	sicFNM	=	new byte[128];	// 128	filename
		public byte[]	sFill3	=	new byte[3];	// 3	fill to long
		public short	sicMLD		=	1;		// 2	short
		public byte[]	sFill7	=	new byte[2];	// 2	fill to long
		
		//default constructor
		public FileClosePackage()
		{
			si0Fn1 = Convert.ToByte('C');
			si0Fn2 = Convert.ToByte('C');
		}

		public void setFNR(short value)
		{
			this.sicFNR = value;
		}

		public void setBol(string value)
		{
			FillBlankRight(value, si0Bol);
		}

		public override void WriteObject(System.IO.BinaryWriter writer)
		{
			// 48 header bytes plus 1+128+3+2+2+4+2+2 = 144 body bytes gives 192; the write order
			// below, not the declaration order, is the wire layout.
			this.si0Lgd	= 192;
			base.WriteObject(writer);
			writer.Write(this.sicTYP);
			writer.Write(this.sicFNM);
			writer.Write(this.sFill3);
			writer.Write(this.sicFNR);
			writer.Write(this.sicFMO);
			writer.Write(this.sicRBN);
			writer.Write(this.sicMLD);
			writer.Write(this.sFill7);
		}

		public override void ReadObject(System.IO.BinaryReader reader)
		{
			base.ReadObject(reader);
		}
	}

	public class FileLengthPackage : HeaderPackage
	{
		public int iLgd;

		public override void WriteObject(System.IO.BinaryWriter writer)
		{
			// 48 header bytes plus the 4-byte iLgd.
			this.si0Lgd	= 52;
			base.WriteObject(writer);
			writer.Write(this.iLgd);
		}

		public override void ReadObject(System.IO.BinaryReader reader)
		{
			base.ReadObject(reader);
			this.iLgd = reader.ReadInt32();
		}
	}
	
	public class FileResultPackage : HeaderPackage
	{
		public short sucLGD;
		public byte[] sucBUF;
		
		public override void WriteObject(System.IO.BinaryWriter writer)
		{
			base.WriteObject(writer);
			if (this.si0Lgd > 48) 
			{
				writer.Write(this.sucLGD);
				// sucBUF must be non-null when si0Lgd exceeds 48; sucLGD is not checked against
				// its length.
				writer.Write(this.sucBUF, 0, this.sucBUF.Length);
			}
		}
		
		public override void ReadObject(System.IO.BinaryReader reader)
		{
			base.ReadObject(reader);
			if (this.si0Lgd > 48) 
			{
				this.sucLGD = reader.ReadInt16();
				if (this.sucBUF == null || this.sucBUF.Length != (this.si0Lgd - 47)) 
				{
					this.sucBUF = new byte[sucLGD];
				}

				// ReadBytes returns a new array of at most sucLGD bytes, shorter if the stream
				// ends first, and a negative sucLGD throws.
				this.sucBUF = reader.ReadBytes(this.sucLGD);
			}
		}
	}

	public class FileNumberPackage : HeaderPackage
	{
		public short sucLGD;
		
		public override void WriteObject(System.IO.BinaryWriter writer)
		{
			base.WriteObject(writer);
		}
		
		public override void ReadObject(System.IO.BinaryReader reader)
		{
			base.ReadObject(reader);
			// Unlike the result package, the short is passed through ConvertShort before it is
			// stored.
			sucLGD = ConvertShort(reader.ReadInt16());
		}
	}
}
