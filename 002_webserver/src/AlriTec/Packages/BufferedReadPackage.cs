/*
 * Three messages share this file: a buffered read ('D','B') that returns several records, a
 * data-source write ('D','W') and a login verify ('L','V'). Each WriteObject recomputes si0Lgd
 * from its body layout before the base header is written, so the lengths set in the constructors
 * are only defaults. The buffered read's ReadObject reads one header and result block. For each
 * record after the first it searches the stream for a repeated header and skips it before reading
 * that record's fields, which needs a seekable stream.
 */
using System;
using System.Text;
using AlriTec;

namespace AlriTec.Packages
{
	internal class BufferedReadPackage : AlriTec.HeaderPackage {
		public short requestMode;
		public short requestOption;
		public int recordNumber;
		public short keyNumber;
		public short fieldCount;
		public short recordCount;
		public short resultStatus;
		public int resultRecordNumber;
		public short resultFieldCount;
		public byte[] bank = new byte[2];
		public byte readFlag1 = System.Convert.ToByte('0');
		public byte readFlag2 = System.Convert.ToByte(32);
		public byte[] key1 = new byte[64];
		public byte[] key2 = new byte[64];
		public byte[] key3 = new byte[64];
		public short[] fieldNumbers = new short[99];
		public byte[] resultKey = new byte[64];
		public AlriTec.tabBufferedReadDataSourceFieldPackage[] records = new AlriTec.tabBufferedReadDataSourceFieldPackage[0];

		public BufferedReadPackage() {
			base.si0Fn1 = System.Convert.ToByte('D');
			base.si0Fn2 = System.Convert.ToByte('B');
			base.si0Fn3 = System.Convert.ToByte(32);
			base.si0Fn4 = System.Convert.ToByte(32);
			base.si0Lgd = 454;
		}

		public override void WriteObject(System.IO.BinaryWriter writer)
		{
			// 48 header bytes, 208 fixed body bytes and two per field number: fieldCount 3 gives
			// 262. A fieldCount above 99 makes the loop below run past fieldNumbers and throw.
			base.si0Lgd = (short)(48 + 2 + 2 + 4 + 2 + 1 + 1 + 2 + 64 + 64 + 64 + 2 + (this.fieldCount * 2));
			base.WriteObject(writer);
			if (base.si0Lgd > 48) {
				writer.Write(this.requestMode);
				writer.Write(this.requestOption);
				writer.Write(this.recordNumber);
				writer.Write(this.bank);
				writer.Write(this.readFlag1);
				writer.Write(this.readFlag2);
				writer.Write(this.keyNumber);
				writer.Write(this.key1);
				writer.Write(this.key2);
				writer.Write(this.key3);
				writer.Write(this.fieldCount);
				// Only the first fieldCount entries go out, matching the length above.
				for (int i = 0; i < this.fieldCount; i++) {
					writer.Write(this.fieldNumbers[i]);
				}
			}
		}

		public override void ReadObject(System.IO.BinaryReader reader)
		{
			int dataReceived = -1;
			bool firstFound = false;


			// dataReceived reaches 0 once every record announced in the block has been read, and a
			// header with no body breaks out at once.
			while (dataReceived != 0) {
				base.ReadObject(reader);
            
                if (base.si0Lgd > 48) {
                    this.recordCount = reader.ReadInt16();
                    this.resultStatus = reader.ReadInt16();
                    this.resultRecordNumber = reader.ReadInt32();
                    // key1.Length is 64, the size of the result key on the wire.
                    this.resultKey = reader.ReadBytes(this.key1.Length);
                    this.resultFieldCount = reader.ReadInt16();

                    int n = this.recordCount;
                    dataReceived = n;
                    // records is replaced on each pass, so results from a previous call are
                    // dropped.
                    this.records = new AlriTec.tabBufferedReadDataSourceFieldPackage[n];
                    for (int i = 0; i < n; i ++) {
						// Om det inte är första NRC igen, läs falska keyMa
						if (firstFound) {
							// Scans one byte at a time while at least eight bytes remain, looking
							// for four 0x20 bytes followed by four 0x00 bytes. A hit rewinds to
							// its first byte, which is taken as the start of the repeated header.
							// Position and Length throw NotSupportedException on a stream that
							// cannot seek.
							while (reader.BaseStream.Position < reader.BaseStream.Length - 7) {
								long pos = reader.BaseStream.Position;
								byte[] chk = reader.ReadBytes(8);
								if (chk.Length == 8 && chk[0] == 0x20 && chk[1] == 0x20 && chk[2] == 0x20 && chk[3] == 0x20 && chk[4] == 0x00 && chk[5] == 0x00 && chk[6] == 0x00 && chk[7] == 0x00) {
									reader.BaseStream.Position = pos;
									break;
								}
								reader.BaseStream.Position = pos + 1;
							}
							// Skip over the 48-byte fake header
							reader.BaseStream.Position += 48;
							// Skip over repeated Bol fields (2+2+4+64+2 = 74 bytes)
							reader.ReadInt16();
							reader.ReadInt16();
							reader.ReadInt32();
							// These values are read and discarded; resultFieldCount from the first
							// block still governs every record.
							reader.ReadBytes(this.key1.Length);
							reader.ReadInt16();
						}
						// Set after the first record so that only later records go through the
						// search.
						firstFound = true;

                        this.records[i] = new AlriTec.tabBufferedReadDataSourceFieldPackage();
                        // Every record is sized by the field count from the first block.
                        this.records[i].sunTab = new AlriTec.tabReadDataSourceFieldPackage[this.resultFieldCount];
                        for (int j = 0; j < this.resultFieldCount; j++) {
                            this.records[i].sunTab[j] = new AlriTec.tabReadDataSourceFieldPackage();
                            this.records[i].sunTab[j].sunFl1 = reader.ReadByte();
                            this.records[i].sunTab[j].sunFl2 = reader.ReadByte();
                            this.records[i].sunTab[j].sunFnr = reader.ReadInt16();
                            this.records[i].sunTab[j].sunLgd = reader.ReadInt16();
                            // Each field is two flag bytes, a 2-byte number, a 2-byte length and
                            // that many data bytes; ReadBytes throws on a negative length.
                            this.records[i].sunTab[j].sunFlt = reader.ReadBytes(this.records[i].sunTab[j].sunLgd);
                        }
                        dataReceived--;
                    }
                }
                else break;
            }
		}

		public void SetBank(string value) {FillBlankRight(value, bank);}
		public void SetKey1(string value) {FillBlankRight(value, key1);}
		public void SetKey2(string value) {FillBlankRight(value, key2);}
		public void SetKey3(string value) {FillBlankRight(value, key3);}
		public void SetRecordNumber(int value) {this.recordNumber = value;}
	}
}

namespace AlriTec.Packages
{
	internal class DataSourceWritePackage : AlriTec.HeaderPackage {
		public short requestMode;
		public short requestOption;
		public int recordNumber;
		public byte writeFlag1;
		public byte writeFlag2;
		public short bufferMode;
		public short dataLength;
		public short resultValue;
		public short resultStatus;
		public int resultRecordNumber;
		public byte spare1;
		public byte spare2;
		public byte[] key = new byte[64];
		public short[] fieldNumbers = new short[999];
		public byte[] data = new byte[1499];
		public byte[] resultKey = new byte[64];
		public byte[] resultData = new byte[1300];
		public short resultLength;

		public DataSourceWritePackage() {
			base.si0Fn1 = System.Convert.ToByte('D');
			base.si0Fn2 = System.Convert.ToByte('W');
			base.si0Fn3 = System.Convert.ToByte(32);
			base.si0Fn4 = System.Convert.ToByte(32);
			// The base's default length plus 454; WriteObject recomputes it before anything is
			// sent.
			base.si0Lgd = (short)(base.si0Lgd + 256 + 198);
		}

		public override void WriteObject(System.IO.BinaryWriter writer)
		{
			// 48 header bytes plus 76 fixed body bytes plus dataLength: a dataLength of 100 gives
			// 224. A dataLength above 1499 makes the data write throw.
			base.si0Lgd = (short)(48 + 2 + 2 + 4 + 1 + 1 + 64 + 2 + this.dataLength);
			base.WriteObject(writer);
			if (base.si0Lgd > 48) {
				writer.Write(this.requestMode);
				writer.Write(this.requestOption);
				writer.Write(this.recordNumber);
				writer.Write(this.writeFlag1);
				writer.Write(this.writeFlag2);
				// On the wire the key comes before bufferMode, unlike the declaration order.
				writer.Write(this.key);
				writer.Write(this.bufferMode);
				writer.Write(this.data, 0, this.dataLength);
			}
		}

		public override void ReadObject(System.IO.BinaryReader reader)
		{
			base.ReadObject(reader);
			// When the header carries return code 112, no body is read and the result fields keep
			// their previous values.
			if (base.si0Ret == 112) return;
			if (base.si0Lgd > 48) {
				this.resultValue = reader.ReadInt16();
				this.resultStatus = reader.ReadInt16();
				this.resultRecordNumber = reader.ReadInt32();
				this.resultKey = reader.ReadBytes(this.key.Length);
				// resultLength is stored, but the size of resultData comes from whatever remains
				// in the stream.
				this.resultLength = reader.ReadInt16();
				// Read all remaining bytes
				this.resultData = AlriTec.GarpUtilities.readAllAvailableBytes(reader);
			}
		}
	}
}

namespace AlriTec.Packages
{
	internal class LoginVerifyPackage : AlriTec.HeaderPackage {
		public byte[] uid = new byte[4];
		public byte[] pwd = new byte[10];
		public byte[] unm = new byte[20];
		public byte[] pwc = new byte[16];
		public byte[] bol = new byte[3];
		public byte[] pat = new byte[70];
		public byte[] trm = new byte[2];
		public byte[] mid = new byte[35];
		public LoginVerifyPackage() {
			base.si0Fn1 = System.Convert.ToByte('L');
			base.si0Fn2 = System.Convert.ToByte('V');
			base.si0Fn3 = System.Convert.ToByte(32);
			base.si0Fn4 = System.Convert.ToByte(32);
		}

		public override void WriteObject(System.IO.BinaryWriter writer)
		{
			// Sends only the header; the login fields are filled only by ReadObject.
			base.WriteObject(writer);
			
		}

		public override void ReadObject(System.IO.BinaryReader reader)
		{
			base.ReadObject(reader);
			// Reads 160 bytes, the same leading layout as LoginPackage up to the machine id,
			// without its trailing fields.
			this.uid = reader.ReadBytes(this.uid.Length);
			this.pwd = reader.ReadBytes(this.pwd.Length);
			this.unm = reader.ReadBytes(this.unm.Length);
			this.pwc = reader.ReadBytes(this.pwc.Length);
			this.bol = reader.ReadBytes(this.bol.Length);
			this.pat = reader.ReadBytes(this.pat.Length);
			this.trm = reader.ReadBytes(this.trm.Length);
			this.mid = reader.ReadBytes(this.mid.Length);
		}

		/// <summary>
		/// Both getters decode the whole fixed field, padding included.
		/// </summary>
		public string GetPWC() {return Utils.Cp850Encoding.GetString(this.pwc);}
		public string GetMID() {return Utils.Cp850Encoding.GetString(this.mid);}
	}
}
