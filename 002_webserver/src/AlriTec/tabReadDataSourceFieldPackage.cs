/*
 * One returned field with two flags, number, length and data; readers replace the 512-byte default
 * with exactly the length read.
 */
namespace AlriTec
{
	public class tabReadDataSourceFieldPackage
	{	
		public tabReadDataSourceFieldPackage() {}
		public byte sunFl1;
		public byte sunFl2;
		public short sunFnr;
		public short sunLgd;
		public byte[] sunFlt = new byte[512];
	}
}
