/*
 * Builds the 'C','R' read request with the shared 192-byte file layout and keeps the returned data
 * in sucBUF.
 */
using System;
using System.Text;

namespace AlriTec
{
	public class FileReadPackage : HeaderPackage
	{	
		public byte		sicTYP	=	0x00;	// 1	char 
		public short	sicFNR		=	0;		// 2	short
		public short	sicFMO		=	1;		// 2	short
		public int		sicRBN		=	0;		// 4	int
		public short	sucLGD;					// 2	short:	Result data length
		public byte[]	sicFNM	=	new byte[128];	// 128	filename
		public byte[] 	sFill3	=	new byte[3];	// 3	fill to long
		public short	sicMLD		=	1;		// 2	short
		public byte[]	sFill7	=	new byte[2];	// 2	fill to long
		public byte[]	sucBUF	=	new byte[0];	// read package
		
		//default constructor
		public FileReadPackage(){
			si0Fn1 = Convert.ToByte('C');
			si0Fn2 = Convert.ToByte('R');
			// Overrides the field initializer, so read requests send 0 here where open and close
			// send 1.
			sicMLD = 0;
			sicFMO = 1;
		}

		public void SetFNM(string value)
		{
			byte[] p1 = Utils.CpISO8859Encoding.GetBytes(value);
			System.Array.Copy(p1, 0, sicFNM, 0, value.Length);
			GarpUtilities.Fill(sicFNM, p1.Length, sicFNM.Length, (byte)' ');
		}

		public void setFNR(short value)
		{
			this.sicFNR = value;
		}

		public void setBol(string value)
		{
			this.FillBlankRight(value, si0Bol);
		}

		public byte[] GetBUF() 
		{
			// Returns the empty initial array until a reply with a body arrives; the array is the
			// package's own, not a copy.
			return this.sucBUF;
		}

		public override void WriteObject(System.IO.BinaryWriter writer)
		{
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
			if (si0Lgd > 48) {
				sucLGD = reader.ReadInt16();
				sucBUF = new byte[sucLGD];
				// ReadBytes replaces the array allocated on the line above and can return fewer
				// than sucLGD bytes at stream end.
				sucBUF = reader.ReadBytes(sucLGD);
			}
		}
	}
}
