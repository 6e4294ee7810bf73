/*
 * One field's properties as read by DataSourceInfoPackage: twelve bytes on the wire, with the
 * one-byte decimals widened into sunDec.
 */
namespace AlriTec
{
	public class tabPropertiesOfFieldsInDataSourcePackage
	{	
		public tabPropertiesOfFieldsInDataSourcePackage() {}
		public short sunFnr;
		public short sunLgd;
		public byte sunTyp;
		public byte sunAtt;
		public short sunDec;
		public byte[] sunIni = new byte[5];
	}
}
