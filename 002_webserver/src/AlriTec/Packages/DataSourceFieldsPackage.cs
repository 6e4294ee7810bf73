/*
 * Asks for the fields of one data source ('D','F') by sending its 4-byte name after the header. It
 * reads back the data source, a 4-byte key and a counted list of 4-byte field ids. GetFieldList
 * and GetFields both turn those ids into strings through ToText; the first trims them and the
 * second does not.
 */
using System;
using System.Text;
using AlriTec;
using System.Collections.Generic;

namespace AlriTec.Packages
{
	internal class DataSourceFieldsPackage : AlriTec.HeaderPackage {
		private short fieldCount;
		private byte[] dataSource = new byte[4];
		private byte[] key = new byte[4];
		private AlriTec.tabFieldsInDataSourcePackage[] fields = new AlriTec.tabFieldsInDataSourcePackage[999];
		public DataSourceFieldsPackage() {
			base.si0Fn1 = System.Convert.ToByte('D');
			base.si0Fn2 = System.Convert.ToByte('F');
			base.si0Fn3 = System.Convert.ToByte(32);
			base.si0Fn4 = System.Convert.ToByte(32);
			// Adds the four bytes of dataSource to the length the base constructor set.
			base.si0Lgd += 4;
		}

		public override void WriteObject(System.IO.BinaryWriter writer)
		{
			base.WriteObject(writer);
			if (base.si0Lgd > 48) {
				writer.Write(this.dataSource);
			}
		}

		public override void ReadObject(System.IO.BinaryReader reader)
		{
			base.ReadObject(reader);
			if (base.si0Lgd > 48) 
			{
				//Bol
				this.dataSource = reader.ReadBytes(4);
				this.key = reader.ReadBytes(4);
				// The count goes through ConvertShort and sizes fields, so the getters see only
				// what this read returned.
				this.fieldCount = ConvertShort(reader.ReadInt16());
				this.fields = new AlriTec.tabFieldsInDataSourcePackage[this.fieldCount];
				for (int i = 0; i < this.fieldCount; i++) 
				{
					this.fields[i] = new AlriTec.tabFieldsInDataSourcePackage();
					this.fields[i].sunFid = reader.ReadBytes(4);
				}
			} 
		}
		public void SetDataSource(string value) 
		{
			FillBlankRight(value, this.dataSource);
		}

		public string GetDataSource() 
		{
			return this.ToText(this.dataSource);
		}

		public List<string> GetFieldList() 
		{
			List<string> lst = new List<string>();
			// Before any ReadObject, fieldCount is 0 and the list is empty.
			for (int i = 0; i < this.fieldCount; i++) 
			{
				lst.Add(this.ToText(this.fields[i].sunFid).Trim());
			}

			return lst;
		}

		public string[] GetFields() 
		{
			string[] arr = new string[this.fieldCount];
			for (int i = 0; i < this.fieldCount; i++) 
			{
				arr[i] = this.ToText(this.fields[i].sunFid);
			}

			return arr;
		}

		public string ToText(byte[] arr)
		{
			int len = arr.Length;
			// The buffer is one char longer than the bytes, so the unused last slot stays '\0' and
			// ends up in the string before the Replace runs.
			char[] charBuffer = new char[(len + 1)];
			Encoding ansi = Utils.Cp850Encoding;

			ansi.GetDecoder().GetChars(arr, 0, len, charBuffer, 0);
			string str = new string(charBuffer);
			return str.Replace(a.ho.쟄잯(), a.ho.잿());
		}
	}
}
