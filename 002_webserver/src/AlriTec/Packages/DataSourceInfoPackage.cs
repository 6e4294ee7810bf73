/*
 * Requests field details for a data source ('D','I','X'): the request carries the bol and dsc
 * codes and a list of 4-byte field ids set through SetFields. The reply holds two info shorts, two
 * five-entry key tables of byte pairs and one property entry per field. GetDataFields joins names
 * from the request with properties from the reply by index. SetFields must run before WriteObject,
 * and ReadObject before GetDataFields.
 */
using System;
using System.Text;
using AlriTec;
using System.Collections.Generic;

namespace AlriTec.Packages
{
	internal class DataSourceInfoPackage : AlriTec.HeaderPackage {
		public short requestedFieldCount;
		public short infoValue1;
		public short infoValue2;
		public short propertyCount;
		public byte[] bol = new byte[4];     // DRW BOL
		public byte[] dsc = new byte[4];     // DRW DSC
		public AlriTec.tabFieldsInDataSourcePackage[] requestedFields = new AlriTec.tabFieldsInDataSourcePackage[999];
		public byte[,] keyTable1 = new byte[5,2];
		public byte[,] keyTable2 = new byte[5,2];
		public AlriTec.tabPropertiesOfFieldsInDataSourcePackage[] fieldProperties = new AlriTec.tabPropertiesOfFieldsInDataSourcePackage[999];
		public DataSourceInfoPackage() {
			base.si0Fn1 = System.Convert.ToByte('D');
			base.si0Fn2 = System.Convert.ToByte('I');
			base.si0Fn3 = System.Convert.ToByte('X');
			base.si0Fn4 = System.Convert.ToByte(32);
			// Constructor default only; WriteObject recomputes the length from the requested field
			// count.
			base.si0Lgd = (short)(base.si0Lgd + 10 + 198);
		}

		public override void WriteObject(System.IO.BinaryWriter writer)
		{
			// 48 header bytes, 4+4+2 fixed body bytes and four per field id: three fields give 70.
			base.si0Lgd = (short)(48 + 4 + 4 + 2 + (this.requestedFieldCount * 4));
			base.WriteObject(writer);
			if (base.si0Lgd > 48) {
				writer.Write(this.bol); //BOL
				writer.Write(this.dsc);//DSC
				writer.Write(this.requestedFieldCount); //NFD
				for(int i = 0; i < this.requestedFieldCount; i++) {
					// Entries come from SetFields; the initial 999-slot array holds nulls, so
					// writing a nonzero count without SetFields throws.
					writer.Write(this.requestedFields[i].sunFid);
				}
			}
		}

		public override void ReadObject(System.IO.BinaryReader reader)
		{
			int i;

			base.ReadObject(reader);
			if (base.si0Lgd > 48) 
			{
				this.infoValue1 = reader.ReadInt16();
				this.infoValue2 = reader.ReadInt16();
				// Two tables of five byte pairs, 20 bytes in all, read row by row.
				for (i=0; i<5; i++) 
				{
					byte[] help = new byte[2];
					help = reader.ReadBytes(2);
					this.keyTable1[i, 0] = help[0];
					this.keyTable1[i, 1] = help[1];
				}
				for (i=0; i<5; i++) 
				{
					byte[] help = new byte[2];
					help = reader.ReadBytes(2);
					this.keyTable2[i, 0] = help[0];
					this.keyTable2[i, 1] = help[1];
				}
				// The count goes through ConvertShort and sizes fieldProperties, replacing the
				// 999-slot default.
				this.propertyCount = ConvertShort(reader.ReadInt16());
				this.fieldProperties = new AlriTec.tabPropertiesOfFieldsInDataSourcePackage[this.propertyCount];
				for (i = 0; i < this.propertyCount; i++) 
				{
					this.fieldProperties[i] = new AlriTec.tabPropertiesOfFieldsInDataSourcePackage();
					this.fieldProperties[i].sunFnr = reader.ReadInt16();
					this.fieldProperties[i].sunLgd = reader.ReadInt16();
					this.fieldProperties[i].sunTyp = reader.ReadByte();
					this.fieldProperties[i].sunAtt = reader.ReadByte();
					this.fieldProperties[i].sunDec = reader.ReadByte();
					// Each property entry is 2+2+1+1+1+5 = 12 bytes, and the single decimals byte
					// is widened into the short sunDec.
					this.fieldProperties[i].sunIni = reader.ReadBytes(this.fieldProperties[i].sunIni.Length);
				}
			}
		}
		public void SetBol(string value) 
		{
			FillBlankRight(value, this.bol);
		}

		private void SetFieldCount(short value) 
		{
			this.requestedFieldCount = value;
		}

		public void SetFields(List<string> lst) 
		{
			// The cast to short wraps for lists longer than 32767 entries.
			this.SetFieldCount((short)lst.Count);
			this.requestedFields = new AlriTec.tabFieldsInDataSourcePackage[this.requestedFieldCount];
			for (int i = 0; i < lst.Count; i++) 
			{
				this.requestedFields[i] = new AlriTec.tabFieldsInDataSourcePackage();
				// Names are trimmed before FillBlankRight copies them into the 4-byte id.
				FillBlankRight(lst[i].Trim(), this.requestedFields[i].sunFid);
			}
		}

		public short GetInfoValue1() 
		{
			return this.infoValue1;
		}

		public short GetInfoValue2() 
		{
			return this.infoValue2;
		}

		public byte[,] GetKeyTable1() {
			// Returns the package's own array, so changes made by callers show up here.
			return this.keyTable1;
		}

		public byte[,] GetKeyTable2() {
			return this.keyTable2;
		}

		public AlriTec.tabPropertiesOfFieldsInDataSourcePackage[] GetFieldProperties() {
			return this.fieldProperties;
		}

		public List<dataFields> GetDataFields() {
			List<dataFields> fields = new List<dataFields>();

			dataFields field = new dataFields();
			for (int i=0; i<this.propertyCount; i++) {
				field = new dataFields();
				// Property i is paired with requested field i, so the reply must list properties
				// in request order, and a propertyCount above the requested count throws.
				field.name = this.ToText(this.requestedFields[i].sunFid);
				field.number = this.fieldProperties[i].sunFnr;
				field.length = this.fieldProperties[i].sunLgd;
				field.type = Utils.Cp850Encoding.GetString(new byte[] {this.fieldProperties[i].sunTyp});
				field.attribute = Utils.Cp850Encoding.GetString(new byte[] {this.fieldProperties[i].sunAtt});
				field.decimals = a.ho.잿();
				field.init = this.ToText(this.fieldProperties[i].sunIni);
				fields.Add(field);
			}

			return fields;
		}

		public string ToText(byte[] arr)
		{
			int len = arr.Length;
			// Same decoding as the other packages: the spare '\0' slot ends up in the string.
			char[] charBuffer = new char[(len + 1)];
			Encoding ansi = Utils.Cp850Encoding;
			ansi.GetDecoder().GetChars(arr, 0, len, charBuffer, 0);
			string str = new string(charBuffer);
			return str.Replace(a.ho.쟄잯(), a.ho.잿());
		}
	}
}
