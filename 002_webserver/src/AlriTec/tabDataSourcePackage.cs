/*
 * One 4-byte data source code, as listed by DataSourceListPackage.
 */
namespace AlriTec
{
	public class tabDataSourcePackage
	{	
		public tabDataSourcePackage() {}
		public byte[] sunDsc = new byte[4];
	}; // 4b
}
