namespace AlriTec
{
	/// <summary>
	/// Holds a single 2-byte field number.
	/// </summary>
	public class tabReadDataSourcePackage
	{	
		public tabReadDataSourcePackage() {}
		public short sinFnr;			// 2b
	}
}
