/*
 * Plain holder for one field's description; DataSourceInfoPackage.GetDataFields fills every member
 * except data.
 */
namespace AlriTec
{
	public class dataFields
	{	
		public string name;
		public short number;
		public short length;
		public string type;
		public string attribute;
		public string decimals;
		public string init;
		public string data;
	}
}
