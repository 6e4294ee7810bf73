/*
 * One buffered-read record: the field entries BufferedReadPackage.ReadObject reads for it.
 */
namespace AlriTec
{
	public class tabBufferedReadDataSourceFieldPackage
	{	
		public tabBufferedReadDataSourceFieldPackage() {}
		public tabReadDataSourceFieldPackage[] sunTab = new tabReadDataSourceFieldPackage[0];
	}
}
