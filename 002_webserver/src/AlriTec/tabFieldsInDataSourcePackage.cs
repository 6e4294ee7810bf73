/*
 * One 4-byte field id, sent by DataSourceInfoPackage and read by DataSourceFieldsPackage.
 */
namespace AlriTec
{
	public class tabFieldsInDataSourcePackage
	{	
		public tabFieldsInDataSourcePackage() {}
		public byte[] sunFid = new byte[4];
	}	//4b
}
