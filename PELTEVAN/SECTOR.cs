using SQLite;
namespace PELTEVAN
{
	/// <summary>
	/// Row type; SEC_ID is the primary key that InsertOrReplace matches on.
	/// </summary>
	public class SECTOR
	{
		public SECTOR()
		{
			
		}

		[PrimaryKey]
		public short SEC_ID { get; set; }
		public string SEC_NOM { get; set; }
	} 
}
