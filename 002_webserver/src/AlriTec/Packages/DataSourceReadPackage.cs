/*
 * Reads one record from a data source ('D','R'). The request carries mode, option, record number,
 * bank, flags, a key number, three 64-byte keys and the wanted field numbers. The reply brings a
 * status block followed by one length-prefixed entry per returned field. The request layout
 * matches the buffered read's, but the reply here holds a single record.
 */
using System;
using System.Text;
using AlriTec;

namespace AlriTec.Packages
{
	internal class DataSourceReadPackage : AlriTec.HeaderPackage {
		public short requestMode;
		public short requestOption;
		public int recordNumber;
		public byte readFlag1;
		public byte readFlag2;
		public short keyNumber;
		public short fieldCount;
		public short resultValue;
		public short resultStatus;
		public int resultRecordNumber;
		public short resultFieldCount;
		public byte[] bank = new byte[2];
		public byte[] key1 = new byte[64];
		public byte[] key2 = new byte[64];
		public byte[] key3 = new byte[64];
		public short[] fieldNumbers = new short[999];
		public byte[] resultKey = new byte[64];
		public AlriTec.tabReadDataSourceFieldPackage[] resultFields = new AlriTec.tabReadDataSourceFieldPackage[0];
		public DataSourceReadPackage() {
			base.si0Fn1 = System.Convert.ToByte('D');
			base.si0Fn2 = System.Convert.ToByte('R');
			base.si0Fn3 = System.Convert.ToByte(32);
			base.si0Fn4 = System.Convert.ToByte(32);
			// Default only; WriteObject recomputes the length.
			base.si0Lgd = 2302;
		}

		public override void WriteObject(System.IO.BinaryWriter writer)
		{
			// 48 header bytes, 208 fixed bytes and two per field number: five fields give 266.
			// fieldNumbers holds up to 999 entries.
			base.si0Lgd = (short)(48 + 2 + 2 + 4 + 2 + 1 + 1 + 2 + 64 + 64 + 64 + 2
									+ (this.fieldCount * 2));
			base.WriteObject(writer);
			if (base.si0Lgd > 48) {
				writer.Write(this.requestMode);
				writer.Write(this.requestOption);
				writer.Write(this.recordNumber);
				writer.Write(this.bank);
				writer.Write(this.readFlag1);
				writer.Write(this.readFlag2);
				writer.Write(this.keyNumber);	// 2b
				writer.Write(this.key1);
				writer.Write(this.key2);
				writer.Write(this.key3);
				writer.Write(this.fieldCount);	// 2b
				for (int i = 0; i < this.fieldCount; i++) {
					writer.Write(this.fieldNumbers[i]);
				}
			}
		}

		public override void ReadObject(System.IO.BinaryReader reader)
		{
			int i;
			base.ReadObject(reader);
			// A return code of 112 reads nothing more and leaves the previous result fields in
			// place.
			if (base.si0Ret == 112) return;
			if (base.si0Lgd > 48) 
			{
				this.resultValue	= reader.ReadInt16();
				this.resultStatus	= reader.ReadInt16();
				this.resultRecordNumber	= reader.ReadInt32();
				this.resultKey	= reader.ReadBytes(this.key1.Length);
				this.resultFieldCount	= reader.ReadInt16();
				// Replaced on each read and sized from the reply's field count.
				this.resultFields	= new AlriTec.tabReadDataSourceFieldPackage[this.resultFieldCount];
				for (i = 0; i < this.resultFieldCount; i++) 
				{
					this.resultFields[i] = new AlriTec.tabReadDataSourceFieldPackage();
					this.resultFields[i].sunFl1	= reader.ReadByte();   
					this.resultFields[i].sunFl2	= reader.ReadByte();   
					this.resultFields[i].sunFnr	= reader.ReadInt16();  
					this.resultFields[i].sunLgd	= reader.ReadInt16();  
					// Each field is two flag bytes, a 2-byte number, a 2-byte length and that many
					// data bytes, so the reply sets the data size and replaces the 512-byte
					// default.
					this.resultFields[i].sunFlt	= reader.ReadBytes(this.resultFields[i].sunLgd);
				}
			}
		}

		public void SetBank(string value) 
		{
			FillBlankRight(value, this.bank);
		}

		public void SetRecordNumber(int value) 
		{
			this.recordNumber = value;
		}

		public string ToText(byte[] arr)
		{
			int len = arr.Length;
			// The spare last slot stays '\0' and is part of the string before Replace.
			char[] charBuffer = new char[(len + 1)];
			Encoding ansi = Utils.Cp850Encoding;
			ansi.GetDecoder().GetChars(arr, 0, len, charBuffer, 0);
			string str = new string(charBuffer);
			return str.Replace(a.ho.쟄잯(), a.ho.잿());
		}
	}
}
