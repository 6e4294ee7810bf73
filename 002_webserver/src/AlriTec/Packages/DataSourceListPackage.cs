/*
 * Lists data sources with a header-only 'D','S' request. The reply carries 4-byte bol and dsc
 * codes, a count and that many 4-byte data source codes, which GetDataSources decodes.
 */
using System;
using System.Text;
using AlriTec;

namespace AlriTec.Packages
{
	internal class DataSourceListPackage : AlriTec.HeaderPackage {
		private short dataSourceCount;
		private byte[] bol = new byte[4];
		private byte[] dsc = new byte[4];
		private AlriTec.tabDataSourcePackage[] dataSources = new AlriTec.tabDataSourcePackage[999];

		public DataSourceListPackage()
		{
			base.si0Fn1 = System.Convert.ToByte('D');
			base.si0Fn2 = System.Convert.ToByte('S');
			base.si0Fn3 = System.Convert.ToByte(32);
			base.si0Fn4 = System.Convert.ToByte(32);
			base.si0Lgd = base.si0Lgd;
		}

		public override void WriteObject(System.IO.BinaryWriter writer)
		{
			// Sends only the header; no body fields are written.
			base.WriteObject(writer);
			
		}

		public override void ReadObject(System.IO.BinaryReader reader)
		{
			base.ReadObject(reader);
			if (base.si0Lgd > 48) 
			{
				//Bol
				this.bol = reader.ReadBytes(4);
				this.dsc = reader.ReadBytes(4);
				// Goes through ConvertShort and replaces the 999-slot default array with one of
				// exactly this size.
				this.dataSourceCount = ConvertShort(reader.ReadInt16());
				this.dataSources = new AlriTec.tabDataSourcePackage[this.dataSourceCount];
				for (int i1 = 0; i1 < this.dataSourceCount; i1++) 
				{
					this.dataSources[i1] = new AlriTec.tabDataSourcePackage();
					this.dataSources[i1].sunDsc = reader.ReadBytes(4);
				}
			} 
		}

		public string[] GetDataSources() 
		{
			// Returns an empty array before a reply has been read; names keep their padding.
			string[] arr = new string[this.dataSourceCount];
			for (int i = 0; i < this.dataSourceCount; i++) 
			{
				arr[i] = this.ToText(this.dataSources[i].sunDsc);
			}

			return arr;
		}

		public string ToText(byte[] arr)
		{
			int len = arr.Length;
			// One char longer than the input, so the last slot stays '\0' in the string.
			char[] charBuffer = new char[(len + 1)];
			Encoding ansi = Utils.Cp850Encoding;
			ansi.GetDecoder().GetChars(arr, 0, len, charBuffer, 0);
			string str = new string(charBuffer);
			return str.Replace(a.ho.쟄잯(), a.ho.잿());
		}
	}
}
