/*
 * McCrypto changes a byte array in place into its XOR with a keystream from a linear congruential
 * generator. LoginPackage lays out the 'L','I' login request: eleven fixed-size fields written in
 * declaration order after the header. Its string setters copy values into those fields through
 * FillBlankRight.
 */
using System;
using System.Text;

namespace AlriTec
{
	public class McCrypto
	{
		private int seed;
		private int multiplier;
		
		public McCrypto()
		{
			this.seed = 2535;
			this.multiplier = 134775813;
		}
		
		private byte cmpRandom()
		{
			// Int arithmetic wraps silently, so the state stays 32 bits wide.
			seed = seed * multiplier + 1;
			// The arithmetic shift keeps the sign, giving -128..127, and adding 256 to negatives
			// yields the top byte as 0..255. First call: seed becomes 2354269572 unsigned, which
			// is -1940697724 signed; that shifts to -116, and the method returns 140.
			int tmp = seed >> 24;
			if (tmp < 0)
				tmp = 256 + tmp;
			return ((byte)tmp);
		}

		public static void main(string [] args)
		{
			new McCrypto();
		}

		public void decrypt(byte[] data)
		{
			// Resetting the seed makes every call start the same keystream, so XOR-ing twice
			// restores the data and encrypt can reuse decrypt.
			this.seed = 2535;
			
			for(int i = 0; i < data.Length; i++) {
				int n = data[i];
				int rand = cmpRandom();
				n ^= rand;
				data[i] = (byte)n;
			}
		}
		
		public void encrypt(byte[] data)
		{
			decrypt(data);
		}
	}

	public class LoginPackage : HeaderPackage
	{	
		public byte[]	sinUID	=	new byte[4];    // User identification
		public byte[]	sinPWD	=	new byte[10];
		public byte[]	sinUNM	=	new byte[20];	// User name
		public byte[]	sinPWC	=	new byte[16];	// Password of user
		public byte[]	sinBOL	=	new byte[3];    // Bank of login
		public byte[]	sinPAT	=	new byte[70];   // Application path
		public byte[]	sinTRM	=	new byte[2];	// Terminalno for licensing
		public byte[]	sinMID	=	new byte[35];   // MachineID for licensing
		public short	sinMXU	=	99;
		public byte[]	sinDAT	=	new byte[6];	// implementation-date-Y.M.D
		public byte sinMOD = 1; 	// Kommando/Fenster/Org

		//default constructor
		public LoginPackage()
		{
			si0Fn1 = Convert.ToByte('L');
			si0Fn2 = Convert.ToByte('I');
			si0Fn3 = Convert.ToByte(32);		// Terminal Session behöver vara ' '
			si0Fn4 = Convert.ToByte(32);
			// 48 header bytes plus 4+10+20+16+3+70+2+35+2+6+1 = 169 body bytes.
			si0Lgd = 217;
		}

		public override void WriteObject(System.IO.BinaryWriter writer)
		{
			base.WriteObject(writer);
			writer.Write(sinUID);
			writer.Write(sinPWD);
			writer.Write(sinUNM);
			writer.Write(sinPWC);
			writer.Write(sinBOL);
			writer.Write(sinPAT);
			writer.Write(sinTRM);
			writer.Write(sinMID);
			writer.Write(sinMXU);
			writer.Write(sinDAT);
			writer.Write(sinMOD);
		}

		public override void ReadObject(System.IO.BinaryReader reader)
		{
			base.ReadObject(reader);
			sinUID = reader.ReadBytes(sinUID.Length);  
			sinPWD = reader.ReadBytes(sinPWD.Length);  
			sinUNM = reader.ReadBytes(sinUNM.Length);  
			sinPWC = reader.ReadBytes(sinPWC.Length);
			sinBOL = reader.ReadBytes(sinBOL.Length); 
			sinPAT = reader.ReadBytes(sinPAT.Length); 
			sinTRM = reader.ReadBytes(sinTRM.Length);
			sinMID = reader.ReadBytes(sinMID.Length); 
			sinMXU = reader.ReadInt16();
			sinDAT = reader.ReadBytes(sinDAT.Length); 
		}
		
		public void setFN2(char value)
		{
			this.si0Fn2 = Convert.ToByte(value);
		}

		public void setUID(string value)
		{
			this.FillBlankRight(value, this.sinUID);
		}

		public void setPWD(string value)
		{
			this.FillBlankRight(value, this.sinPWD);
		}

		public void setUNM(string value)
		{
			this.FillBlankRight(value, this.sinUNM);
		}

		public void setMID(string value)
		{
			this.FillBlankRight(value, this.sinMID);
		}

		public void setTRM(string value)
		{
			this.FillBlankRight(value, this.sinTRM);
		}

		public void setMXU(string value)
		{
			// short.Parse throws on non-numeric or out-of-range text; "10" stores 13, and "32767"
			// wraps to -32766 in the cast.
			int tmp = short.Parse(value);
			tmp += 3;
			this.sinMXU = (short)tmp;
		}

		public string getPWC()
		{
			// Decodes all 16 bytes, so any padding stays in the string.
			return Utils.Cp850Encoding.GetString(this.sinPWC);
		}
	}
}
